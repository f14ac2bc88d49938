/*
 * A list entry for one palette snapshot. It shows the snapshot's name and description in editable
 * fields, marks shared snapshots with an icon, and animates its height between collapsed and
 * expanded. Create is the setup path: it instantiates the prefab, joins the local snapshot,
 * subscription and upload cells to resolve the snapshot by id, hooks the input and delete
 * handlers, and subscribes to the joined cell. Field edits are written to the local repository,
 * while cell updates are pushed into the fields with input events suppressed. The add action
 * raises selected with the current snapshot.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.FunctionalExtensions;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Palette {
    public class PaletteSnapshotItem : Animation.Animated {

        [UsedImplicitly] [SerializeField] private TMP_InputField nameEdit;
        [UsedImplicitly] [SerializeField] private TMP_InputField descriptionEdit;
        [UsedImplicitly] [SerializeField] private Button deleteButton;
        [UsedImplicitly] [SerializeField] private Image sharedImage;
        [UsedImplicitly] [SerializeField] private Sprite subscribedIcon;
        [UsedImplicitly] [SerializeField] private Sprite uploadedIcon;

        [UsedImplicitly] [SerializeField] private int shrinkHeight = 100;
        [UsedImplicitly] [SerializeField] private int fullHeight = 250;
        
        /// <summary>
        /// Set once in Create; PaletteTemplateMenu matches items to snapshots by this id.
        /// </summary>
        public SnapshotId SnapshotId { get; private set; }
        private Cell<Snapshot> Snapshot { get; set; }
        
        public UnityEvent<Snapshot> selected = new UnityEvent<Snapshot>();
        
        private bool _listenForInputEvents = true;
        private bool _expanded = false;

        /// <summary>
        /// Relies on Snapshot having been assigned by Create and disposes the joined cell built
        /// there.
        /// </summary>
        protected void OnDestroy() {
            Snapshot.Dispose();
            base.OnDestroy();
        }

        public static PaletteSnapshotItem Create(GameObject prefab, Transform parent, Snapshot snapshot) {
            
            var go = Instantiate(prefab, parent);
            var item = go.GetComponent<PaletteSnapshotItem>();
            item.SnapshotId = snapshot.SnapshotId;
            
            // Lookup order is local snapshots, then subscriptions, then uploads, and the first
            // non-null result wins. A shared entry that is not a Snapshot becomes null and falls
            // through. If no source has the id, the value is null, which SnapshotChanged ignores.
            var cell = Db.Cells.Snapshots.Join(
                PDb.Cells.Subscriptions,
                PDb.Cells.Uploaded, 
                (snaps, subs, uploads) =>
                    snaps.Get(item.SnapshotId) ?? subs.Get(item.SnapshotId) as Snapshot ?? uploads.Get(item.SnapshotId) as Snapshot);
            
            item.nameEdit.onValueChanged.AddListener(item.OnNameChanged);
            item.descriptionEdit.onValueChanged.AddListener(item.OnDescriptionChanged);
            item.deleteButton.onClick.AddListener(item.Delete);

            item.Snapshot = cell;
            // The input listeners are already attached whenever SnapshotChanged fills the fields,
            // so the field updates rely on _listenForInputEvents to stay quiet.
            item.Snapshot.Subscribe(item.SnapshotChanged, true);

            return item;
        }

        public void OnAddClicked() {
            selected.Invoke(Snapshot.Value);
        }
        
        /// <summary>
        /// Toggles the target height, e.g. collapsed at 100 becomes 250 over 0.5 s. The running
        /// tween is stopped first so a click mid-animation does not compete with it.
        /// </summary>
        public void OnExpandCLicked() {
            _expanded = !_expanded;
            
            StopAnimating();
            AnimateHeight(_expanded ? fullHeight : shrinkHeight, 0.5f, DG.Tweening.Ease.OutQuad);
        }

        /// <summary>
        /// Only subscribed snapshots go to the server. Any other snapshot is removed from the local
        /// repository. The item is not destroyed here; PaletteTemplateMenu drops it once the
        /// snapshot is gone from the cells it reads. A failed unsubscribe is only logged.
        /// </summary>
        private void Delete() {
            var snapshot = Snapshot.Value;
            if (!PDb.Cells.Subscriptions.Value.Contains(snapshot.SnapshotId)) {
                DbUtils.UpdateDb(rep => rep.RemoveSnapshot(snapshot.SnapshotId));
                return;
            }
            
            CymasphereServer.Instance.Unsubscribe(snapshot)
                .CatchOnMainThread(e => {
                    Debug.LogWarning(e);
                    CLogger.Instance.LogError("Unable to unsubscribe from the item");
                });
        }

        /// <summary>
        /// Writes into the local repository's entry for this id. The field is non-interactable for
        /// shared snapshots, so user edits reach only local ones.
        /// </summary>
        private void OnDescriptionChanged(string description) {
            if (!_listenForInputEvents)
                return;
            
            DbUtils.UpdateDb(rep => rep.Snapshots[Snapshot.Value.SnapshotId].Palette.Description = description);
        }

        private void OnNameChanged(string newName) {
            if (!_listenForInputEvents)
                return;
            
            DbUtils.UpdateDb(rep => rep.Snapshots[Snapshot.Value.SnapshotId].Palette.Name = newName);
        }
        
        /// <summary>
        /// Subscription takes precedence for the icon. A subscribed snapshot gets the subscribed
        /// icon, locked fields and an enabled delete. An upload gets the upload icon, locked fields
        /// and a disabled delete. Any other snapshot hides the icon and leaves everything editable.
        /// </summary>
        private void SnapshotChanged() {
            var snapshot = Snapshot.Value;
            if (snapshot == null)
                return;
            
            var isSubscribed = PDb.Cells.Subscriptions.Value.Contains(snapshot.SnapshotId);
            var isUploaded = PDb.Cells.Uploaded.Value.Contains(snapshot.SnapshotId);
            
            if (isSubscribed) {
                sharedImage.sprite = subscribedIcon;
            } else if (isUploaded) {
                sharedImage.sprite = uploadedIcon;
            } else {
                sharedImage.sprite = null;
            }
            
            sharedImage.gameObject.SetActive(isSubscribed || isUploaded);
            nameEdit.interactable = !(isSubscribed || isUploaded);
            descriptionEdit.interactable = !(isSubscribed || isUploaded);
            deleteButton.interactable = !isUploaded;

            UpdateNameField(snapshot.Palette.Name);
            UpdateDescriptionField(snapshot.Palette.Description);
        }

        /// <summary>
        /// Assigning text raises onValueChanged. With the flag cleared, the value from the cell is
        /// not written straight back into the repository.
        /// </summary>
        private void UpdateDescriptionField(string value) {
            _listenForInputEvents = false;
            descriptionEdit.text = value;
            _listenForInputEvents = true;
        }
        
        /// <summary>
        /// Same suppression as the description field.
        /// </summary>
        private void UpdateNameField(string value) {
            _listenForInputEvents = false;
            nameEdit.text = value;
            _listenForInputEvents = true;
        }
    }
}
