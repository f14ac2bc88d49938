/*
 * Sidebar button that toggles bank edit mode through BankEditModeSink and reflects the
 * BankEditMode cell. When the mode is on, the icon is white and the dashboard toggle area is
 * collapsed. When it is off, the icon is gray and the area is 20 units tall. It subscribes in
 * Awake and unsubscribes in OnDestroy.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components.Sidebar.Abstract;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Sidebar
{
    public class BankEditModeSidebarButton : SidebarButton
    {
        [SerializeField] private LayoutElement dashboardToggleArea;

        protected void Awake()
        {
            base.Awake();
            App.Cells.PDb.Cells.BankEditMode.Subscribe(OnBankEditModeChanged);
        }

        protected void OnDestroy()
        {
            App.Cells.PDb.Cells.BankEditMode.Unsubscribe(OnBankEditModeChanged);
            base.OnDestroy();
        }

        protected override void OnClick()
        {
            App.Cells.PDb.Cells.BankEditModeSink.Toggle();
        }

        private void OnBankEditModeChanged()
        {
            iconButton.iconImage.color = App.Cells.PDb.Cells.BankEditMode.Value ? Color.white : Color.gray;
            // When on, the preferred height is 0.001, which hides the area in layout; when off, it
            // is 20.
            dashboardToggleArea.preferredHeight = App.Cells.PDb.Cells.BankEditMode.Value ? .001f : 20;
        }
    }
}
