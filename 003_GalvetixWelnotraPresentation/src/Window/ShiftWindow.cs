/*
 * Adds FriendsPanelManager animations to a fullscreen window. Close plays the out animation and
 * calls the base Close 0.25 seconds later. Open cancels any pending delayed close, calls the base
 * Open and plays the in animation. _visible starts true, so Open does nothing until a Close has
 * run.
 */
using System.Collections;
using Galvetix.Welnotra.Utils.Assertions;
using Michsky.UI.Shift;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Window {
    [RequireComponent(typeof(FriendsPanelManager))]
    public class ShiftWindow : FullscreenWindow
    {
        private bool _visible = true;
        private FriendsPanelManager _friendsPanelManager;
        private Coroutine _hideAfterDelay;

        protected void Awake() {
            if (_friendsPanelManager == null) {
                _friendsPanelManager = GetComponent<FriendsPanelManager>();
            }

            _friendsPanelManager.ShouldNotBeNull();
        }

        public override void Close() {
            if (_visible) {
                _visible = false;
                if (_hideAfterDelay is not null) {
                    StopCoroutine(_hideAfterDelay);
                }

                // A coroutine cannot start on an inactive object, so here only the flag changes
                // and the base Close is not called.
                if (isActiveAndEnabled) {
                    _friendsPanelManager.WindowOut();
                    _hideAfterDelay = StartCoroutine(BaseHideAfterDelay());
                }
            }
        }

        public override void Open() {
            if (!_visible) {
                _visible = true;
                base.Open();
                StopAllCoroutines();
                _friendsPanelManager.WindowIn();
            }
        } 
        
        IEnumerator BaseHideAfterDelay() {
            yield return new WaitForSeconds(0.25f);
            base.Close();
        }
    }
}
