/*
 * Swaps a degree icon between its inspector-assigned cymatic sprite and a simple sprite as the
 * interface display type changes. An outline is shown for every type except Cymatic.
 */
using static Galvetix.Welnotra.App.Cells.PDb;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Degrees
{
    public class DegreeIcon : MonoBehaviour
    {
        [SerializeField] public Image icon;
        [SerializeField] public Image outline;
        [SerializeField] private Sprite simpleSprite;

        private Sprite _cymaticSprite;

        private void Awake()
        {
            icon.ShouldNotBeNull();
            outline.ShouldNotBeNull();

            // Must run before the subscription: the handler overwrites icon.sprite, and the
            // cymatic sprite would otherwise be lost.
            _cymaticSprite = icon.sprite;

            Cells.InterfaceDisplayType.Subscribe(OnInterfaceTypeChanged, true);
        }

        private void OnDestroy()
        {
            // Unsubscribing prevents the shared cell from calling into a destroyed component.
            Cells.InterfaceDisplayType.Unsubscribe(OnInterfaceTypeChanged);
        }

        private void OnInterfaceTypeChanged()
        {
            var displayType = Cells.InterfaceDisplayType.Value;

            outline.gameObject.SetActive(displayType != InterfaceDisplayType.Cymatic);
            icon.sprite = displayType == InterfaceDisplayType.Cymatic ? _cymaticSprite : simpleSprite;
        }
    }
}
