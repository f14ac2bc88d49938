/*
 * Button that opens and closes the dashboard and hides itself during bank edit mode. Start wires
 * the click to ToggleDashboard and subscribes to the ShowDashboard and BankEditMode cells, and
 * OnDestroy unsubscribes both. Clicking only flips the flag in the presentation repository; the
 * visual switch happens in ShowDashboardChanged when the cell reports the new value.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    public class ShowDashboardButton : Galvetix.Welnotra.Presentation.Animation.Animated {
        
        public ShowDashboardButton() {}
        [UnityEngine.SerializeField]
        private UnityEngine.UI.GraphicRaycaster dashboardRaycaster;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image arrowIcon;
        [UnityEngine.SerializeField]
        private UnityEngine.Sprite arrowOpen;
        [UnityEngine.SerializeField]
        private UnityEngine.Sprite arrowClose;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button button;
        private void Start () {
            button.onClick.AddListener(ToggleDashboard);
            Galvetix.Welnotra.App.Cells.PDb.Cells.ShowDashboard.Subscribe(ShowDashboardChanged, true);
            Galvetix.Welnotra.App.Cells.PDb.Cells.BankEditMode.Subscribe(BankEditModeChanged, true);
        }
        private void OnDestroy () {
            Galvetix.Welnotra.App.Cells.PDb.Cells.ShowDashboard.Unsubscribe(ShowDashboardChanged);
            Galvetix.Welnotra.App.Cells.PDb.Cells.BankEditMode.Unsubscribe(BankEditModeChanged);
            base.OnDestroy();
        }
        public void ToggleDashboard () {
            Galvetix.Welnotra.App.DbUtils.UpdatePDb((Galvetix.Welnotra.Domain.Repository.Models.PresentationRepository rep) => {
                // Inverts the stored flag instead of setting it from the UI, so the repository
                // value is the single source of which state is next.
                rep.ShowDashboard = !rep.ShowDashboard;
            }, false);
        }
        private void BankEditModeChanged () {
            bool visible = !Galvetix.Welnotra.App.Cells.PDb.Cells.BankEditMode.Value;
            // In bank edit mode the button is deactivated, and any running animations on this
            // component are stopped.
            button.gameObject.SetActive(visible);
            StopAnimating();
        }
        private void ShowDashboardChanged () {
            bool show = Galvetix.Welnotra.App.Cells.PDb.Cells.ShowDashboard.Value;
            arrowIcon.sprite = show ? arrowClose : arrowOpen;
            // The dashboard's raycaster is enabled only while it is shown, so a hidden dashboard
            // takes no clicks. The arrow swaps to the close sprite when open.
            dashboardRaycaster.enabled = show;
        }
    }
    
}
