using System.Collections;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Window {
    /// <summary>
    /// Base of the windows that CWindowManager shows over the main view. A window is left shown in
    /// the scene so its Awake and Start can subscribe, and the base Start then hides it, unless the
    /// manager opened it in the meantime.
    /// </summary>
    public class FullscreenWindow : MonoBehaviour {
        /// <summary>
        /// Subclasses that subscribe in Start do so before yielding to this, so their handlers have
        /// run once before the window hides.
        /// </summary>
        protected virtual IEnumerator Start() {
            var manager = CWindowManager.Instance;
            if (manager == null || manager.ActiveWindow != gameObject) {
                Close();
            }

            yield break;
        }

        public virtual void Open() {
            gameObject.SetActive(true);
        }

        public virtual void Close() {
            gameObject.SetActive(false);
        }
    }
}
