using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract {
    /// <summary>
    /// The Toggle dashboard item is a menu dashboard item where the "menu" is the toggle itself.
    /// It when you click on it, the value updates.
    /// </summary>
    public class ToggleDashboardItem : MenuDashboardItem {
        protected new void Awake() {
            base.Awake();
            button.onClick.AddListener(ToggleEntry);
        }

        protected new void OnDestroy() {
            button.onClick.RemoveListener(ToggleEntry);
            base.OnDestroy();
        }

        /// <summary>
        /// The button is dimmed gray when the value is off and disabled when the setting is
        /// unavailable for this entry.
        /// </summary>
        protected override void HandleSelectedEntryChanged(SettingEntry entry) {
            var isOn = available.BoolValue(entry);

            button.interactable = available.Available(entry);
            button.image.color = 
                isOn ? Color.white : Color.gray;
        }

        /// <summary>
        /// Virtual so subclasses can change what a click does; the default flips the value through
        /// the availability check.
        /// </summary>
        protected virtual void PerformToggle() {
            UpdateSelectedEntry(
                (selected) => {
                    available.ToggleValue(selected);
                }
            );
        }

        private void ToggleEntry() {
            PerformToggle();
        }
    }
}
