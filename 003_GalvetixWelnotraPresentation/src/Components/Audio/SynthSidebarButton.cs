/*
 * Removes this sidebar button's object on Android as soon as it wakes.
 */
using Galvetix.Welnotra.App;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Audio {
	public class SynthSidebarButton : MonoBehaviour {
		private void Awake() {
			if (Platform.Android) {
				Destroy(gameObject);
			}
		}
	}
}
