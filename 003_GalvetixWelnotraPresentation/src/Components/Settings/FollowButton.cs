/*
 * Toggles whether the selected entry's setting follows the layer above, through the availability
 * check set in the inspector, and tints the button to show that state. The tint is recomputed each
 * time the selected entry changes, and the toggle runs inside a database update.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks;
using UnityEngine;
using UnityEngine.UI;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Settings {
    /// <summary>
    /// Switches whether the selected entry's setting follows the layer above it. Shown white while
    /// it follows and gray while the entry overrides it.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class FollowButton : MonoBehaviour {
        [SerializeField] public SettingAvailable available;

        private Button _button;

        /// <summary>
        /// Reads and writes the Button found in Awake, so it can only be used after Awake has run.
        /// </summary>
        public bool Interactable {
            get => _button.interactable;
            set => _button.interactable = value;
        }

        private void Awake() {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(ToggleFollowing);
            Cells.PDb.Cells.SelectedEntry.Subscribe(OnSelectedEntryChanged, true);
        }

        private void OnDestroy() {
            Cells.PDb.Cells.SelectedEntry.Unsubscribe(OnSelectedEntryChanged);
        }

        private void OnSelectedEntryChanged() {
            var entry = Cells.PDb.Cells.SelectedEntry.Value;
            // With no entry selected, the button keeps its last tint.
            if (entry is null) return;
            _button.image.color = available.Following(entry) ? Color.white : Color.gray;
        }

        private void ToggleFollowing() {
            DbUtils.UpdateDb(rep => {
                // The entry is looked up again in the repository handed to the update, so the
                // toggle changes that repository's entry; if it finds none, nothing changes.
                var selected = Cells.PDb.GetDbSelectedEntry(rep);
                if (!ReferenceEquals(selected, null)) {
                    available.ToggleFollowing(selected);
                }
            });
        }
    }
}
