/*
 * Shows two selectable icons only while the Pro cell is true, and turns clicks on them into
 * selection events. SetFollowing decides which icon is highlighted. A click raises its event only
 * when that icon is not already highlighted, so clicking the current choice again does nothing.
 * The Pro subscription made in Awake is removed again in OnDestroy.
 */
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class APLayerSelect : MonoBehaviour
    {
        [SerializeField]
        public HighlightableIcon account;

        [SerializeField]
        public HighlightableIcon palette;

        [SerializeField]
        public UnityEvent accountSelected;

        [SerializeField]
        public UnityEvent paletteSelected;

        private void Awake()
        {
            Cells.Pro.Subscribe(ProModeChanged);
            account.GetComponent<Button>().onClick.AddListener(OnAccountClicked);
            palette.GetComponent<Button>().onClick.AddListener(OnPaletteClicked);
        }

        private void OnDestroy()
        {
            Cells.Pro.Unsubscribe(ProModeChanged);
        }

        /// <summary>
        /// Passing true highlights the account icon and dims the palette, and false does the
        /// reverse, so exactly one of the two ends up highlighted.
        /// </summary>
        public void SetFollowing(bool follow)
        {
            account.Highlight(follow);
            palette.Highlight(!follow);
        }

        private void OnAccountClicked()
        {
            if (!account.highlighted)
            {
                accountSelected.Invoke();
            }
        }
        
        private void OnPaletteClicked()
        {
            if (!palette.highlighted)
            {
                paletteSelected.Invoke();
            }
        }

        private void ProModeChanged()
        {
            var pro = Cells.Pro.Value;
            account.gameObject.SetActive(pro);
            palette.gameObject.SetActive(pro);
        }
    }
}
