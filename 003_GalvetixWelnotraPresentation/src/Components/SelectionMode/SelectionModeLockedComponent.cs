/*
 * Toggles the Locked flag of the active layer on click and shows the locked or unlocked sprite to
 * match, updating whenever the active layer changes.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.Utils.Assertions;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SelectionMode {
    public class SelectionModeLockedComponent : MonoBehaviour {
        [SerializeField] private Image icon;
        [SerializeField] private Sprite locked;
        [SerializeField] private Sprite unlocked;

        private void Awake() {
            App.Cells.PDb.Cells.ActiveLayer.Subscribe(ActiveLayerChanged, true);
        }

        private void OnDestroy() {
            App.Cells.PDb.Cells.ActiveLayer.Unsubscribe(ActiveLayerChanged);
        }

        public void OnClick() {
            // The new value is computed from the layer passed to the update lambda, not from the
            // icon's state.
            App.Cells.PDb.UpdateActiveLayer(l => l.SetLocked(!l.Locked));
        }

        private void ActiveLayerChanged() {
            icon.sprite = App.Cells.PDb.Cells.ActiveLayer.Value.Locked ? locked : unlocked;
        }
    }
}
