/*
 * Base behaviour for a dashboard widget driven by two shared app cells: the selected setting entry
 * and the pro flag. Awake checks the serialized references and subscribes to both cells, and
 * OnDestroy unsubscribes the same handlers. A non-null entry is forwarded to
 * HandleSelectedEntryChanged, and the pro flag shows or hides the follow button. Subclasses write
 * changes back through UpdateSelectedEntry and push the shared fields onto companion items with
 * CopyFields.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Presentation.Components.Settings;
using Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks;
using TMPro;
using UnityEngine;
using Galvetix.Welnotra.Utils.Assertions;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract {
    public abstract class DashboardItem : Animated {
        [SerializeField] public SettingAvailable available;
        [SerializeField] public FollowButton followButton;
        [SerializeField] public TMP_Text title;
        [SerializeField] public TMP_Text value;
        
        protected void Awake() {
            available.ShouldNotBeNull();
            followButton.ShouldNotBeNull();
            title.ShouldNotBeNull();
            value.ShouldNotBeNull();

            // Each subscription is removed in OnDestroy by the same method reference, so renaming
            // a handler means changing both places.
            Cells.PDb.Cells.SelectedEntry.Subscribe(OnSelectedEntryChanged, true);
            Cells.Db.Cells.Pro.Subscribe(OnProChanged, true);
        }
        
        private void OnProChanged() {
            var pro = Cells.Db.Cells.Pro.Value;
            followButton.gameObject.SetActive(pro);
        }

        private void OnSelectedEntryChanged() {
            var entry = Cells.PDb.Cells.SelectedEntry.Value;
            // A null selection is ignored, so subclasses never receive null and keep showing the
            // last entry they handled.
            if (entry is null) return;
            HandleSelectedEntryChanged(entry);
        }

        protected abstract void HandleSelectedEntryChanged(SettingEntry entry);
        
        protected void OnDestroy() {
            Cells.PDb.Cells.SelectedEntry.Unsubscribe(OnSelectedEntryChanged);
            Cells.Db.Cells.Pro.Unsubscribe(OnProChanged);
            base.OnDestroy();
        }

        /// <summary>
        /// Editor hook: missing references are looked up on this object (availability) or its
        /// children (follow button) before the null warnings are raised.
        /// </summary>
        protected void OnValidate() {
            if (available == null) {
                available = GetComponent<SettingAvailable>();
            }

            if (followButton == null) {
                followButton = GetComponentInChildren<FollowButton>();
            }
            
            // The follow button gets the same availability component, so both read one source.
            if (followButton != null) {
                followButton.available = available;
            }
            
            available.WarnIfNull( gameObject);
            followButton.WarnIfNull( gameObject);
            title.WarnIfNull( gameObject);
            value.WarnIfNull( gameObject);
        }
        
        protected void CopyFields(DashboardItem to) {
            to.available = available;
            to.followButton = followButton;
            to.title = title;
            to.value = value;
        }
        
        /// <summary>
        /// Runs the callback inside a database update on the repository's selected entry; when no
        /// entry is selected the callback is skipped. The false flag is passed straight through to
        /// DbUtils.UpdateDb.
        /// </summary>
        protected static void UpdateSelectedEntry(Action<SettingEntry> update) {
            DbUtils.UpdateDb(
                (Repository rep) => {
                    var selected = Cells.PDb.GetDbSelectedEntry(rep);
                    // ReferenceEquals compares against null directly, ignoring any overloaded
                    // equality operator on the entry type.
                    if (!ReferenceEquals(selected, null)) {
                        update(selected);
                    }
                },
                false
            );
        }
    }

}
