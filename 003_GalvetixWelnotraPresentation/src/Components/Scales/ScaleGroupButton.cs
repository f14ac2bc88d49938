/*
 * One button per ScaleGroup. A click raises clicked with the button itself, so a listener can
 * decide which group is chosen and set Selected, which restyles the title. Separately,
 * selectedSubItem marks the group that contains the last selected cymatic's scale, whichever group
 * is chosen.
 */
using System;
using Galvetix.Welnotra.App;
using Michsky.UI.Shift;
using Galvetix.Welnotra.Domain.DataStructs;
using static Galvetix.Welnotra.Domain.DataStructs.Data;
using Galvetix.Welnotra.Domain.Repository.Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Scales {
    public class ScaleGroupButton : MonoBehaviour {
        public ScaleGroup ScaleGroup => scaleGroup;
        [SerializeField] private ScaleGroup scaleGroup;
        [SerializeField] private GameObject selectedSubItem;
        [SerializeField] private UIManagerText title;
        public UnityEvent<ScaleGroupButton> clicked;
        private bool _selected;

        /// <summary>
        /// The setter restyles on every assignment, even when the value is unchanged.
        /// </summary>
        public bool Selected {
            get => _selected;
            set {
                _selected = value;
                UpdateUI();
            }
        }

        private void Start() {
            GetComponent<Button>().onClick.AddListener(OnClicked);
            App.Cells.PDb.Cells.LastSelectedCymatic.Subscribe(LastSelectedCymaticChanged, true);
        }

        private void OnDestroy() {
            App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(LastSelectedCymaticChanged);
        }

        private void LastSelectedCymaticChanged() {
            if (App.Cells.PDb.Cells.LastSelectedCymatic.Value is not { } cymatic) {
                return;
            }

            // The marker shows only when the cymatic's scale belongs to this group; with no
            // cymatic it keeps its last state.
            var newValue = Data.ScaleGroupContaining(cymatic.Scale) == scaleGroup;

            selectedSubItem.SetActive(newValue);
        }

        private void OnClicked() {
            clicked.Invoke(this);
        }

        private void UpdateUI() {
            // Selected titles use the wildWatermelon color and Medium font; others use white and
            // Light.
            title.colorType = _selected ? UIManagerText.ColorType.wildWatermelon : UIManagerText.ColorType.white;
            title.fontType = _selected ? UIManagerText.FontType.Medium : UIManagerText.FontType.Light;
        }
    }
}
