/*
 * Overlay that covers a feature with a background and icon when the user is not pro, or when trial
 * mode is on and this feature is unavailable in trial; clicking it dispatches
 * ProCoverClickedEvent.
 */
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Events;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils.Assertions;

using UnityEngine;
using UnityEngine.UI;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Pro {
    public class ProCover : MonoBehaviour {
        [SerializeField]
        private bool availableInTrial = true;

        [SerializeField]
        private GameObject proBackground;

        [SerializeField]
        private GameObject proIcon;

        [SerializeField]
        private Button button;

        private Stream _proOrTrialModeChanged;

        private void Start() {
            proBackground.ShouldNotBeNull();
            proIcon.ShouldNotBeNull();
            
            button.onClick.AddListener(ProCoverClickedEvent.Dispatch);
            
            // One Stream covers changes to both Pro and TrialMode and is disposed in OnDestroy.
            _proOrTrialModeChanged =
                Cells.Db.Cells.Pro.SubscribeAll(OnProOrTrialChanged, true, Cells.Db.Cells.TrialMode);
        }

        private void OnDestroy() {
            StopAllCoroutines();
            _proOrTrialModeChanged.Dispose();
        }

        private void OnProOrTrialChanged() {
            var pro = Cells.Db.Cells.Pro.Value;
            var trial = Cells.Db.Cells.TrialMode.Value && !availableInTrial;

            // Example: pro true, trial mode on, availableInTrial false gives trial true, so the
            // cover still shows; with availableInTrial true it hides.
            var show = !pro || trial;
            
            proBackground.SetActive(show);
            proIcon.SetActive(show);
        }
    }
}
