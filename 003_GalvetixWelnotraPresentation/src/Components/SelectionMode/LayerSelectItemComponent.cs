/*
 * One button per Layer: a click makes its layer the active one, and every change of the active
 * layer restyles all such buttons. The active layer shows a white background with a black icon,
 * others a dark background with a light gray icon.
 */
using System;
using Michsky.UI.Shift;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SelectionMode {
    public class LayerSelectItemComponent : MonoBehaviour {
        [SerializeField] private Image background;
        [SerializeField] private Image icon;
        [SerializeField] private Layer layer;

        private void Awake() {
            App.Cells.PDb.Cells.ActiveLayer.Subscribe(ActiveLayerChanged, true);
        }

        private void OnDestroy() {
            App.Cells.PDb.Cells.ActiveLayer.Unsubscribe(ActiveLayerChanged);
        }

        public void OnClick() {
            // Only the layer is changed through SetLayer; the Locked flag of the active layer is
            // passed through the same update call.
            App.Cells.PDb.UpdateActiveLayer(l => l.SetLayer(layer));
        }

        private void ActiveLayerChanged() {
            if (App.Cells.PDb.Cells.ActiveLayer.Value.Layer == layer) {
                background.color = Color.white;
                icon.color = Color.black;
            }
            else {
                // Dark gray background (0.21) and light gray icon (0.7) for inactive layers.
                background.color = new Color(0.21f, 0.21f, 0.21f);
                icon.color = new Color(0.7f, 0.7f, 0.7f);
            }
        }
    }
}
