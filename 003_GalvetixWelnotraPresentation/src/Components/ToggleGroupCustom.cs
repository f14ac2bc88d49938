/*
 * Works as a master toggle over a set of toggles: UpdateStatus turns it on only when every listed
 * toggle is on, without firing its own event. A user change to it is forwarded as onToggled,
 * carrying this group.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class ToggleGroupCustom : MonoBehaviour
    {
        [SerializeField] public Toggle toggle;
        [SerializeField] public Toggle[] toggles;

        public UnityEvent<ToggleGroupCustom> onToggled;

        private void Awake()
        {
            toggle = GetComponent<Toggle>();
            // Removing before adding keeps ToggleAll registered only once.
            toggle.onValueChanged.RemoveListener(ToggleAll);
            toggle.onValueChanged.AddListener(ToggleAll);
        }

        public void UpdateStatus()
        {
            // An empty array counts as all on, so the master toggle turns on.
            toggle.SetIsOnWithoutNotify(toggles.All(t => t.isOn));
        }

        private void ToggleAll(bool value)
        {
            // The new value is not passed on; listeners get the group and read its toggle.
            onToggled.Invoke(this);
        }
    }
}
