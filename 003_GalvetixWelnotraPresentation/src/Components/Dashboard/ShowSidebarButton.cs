/*
 * Button that slides the sidebar open or closed by tweening its preferred width, and hides itself
 * in bank edit mode. Clicks flip ShowSidebar in the presentation repository, and
 * ShowSidebarChanged reacts to the cell. While the width changes, move animations on every
 * AnimateToLayout under the banks and header objects are switched off, and a coroutine turns them
 * back on 0.25 seconds later. Subscriptions made in Start are removed in OnDestroy.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    public class ShowSidebarButton : Galvetix.Welnotra.Presentation.Animation.Animated {
        
        public ShowSidebarButton() {}
        [UnityEngine.SerializeField]
        private UnityEngine.UI.LayoutElement showSidebarLayout;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.LayoutElement sidebar;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.GraphicRaycaster sidebarRaycaster;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image arrowIcon;
        [UnityEngine.SerializeField]
        private UnityEngine.Sprite arrowOpen;
        [UnityEngine.SerializeField]
        private UnityEngine.Sprite arrowClose;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button button;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject banks;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject header;
        private void Start () {
            button.onClick.AddListener(ToggleSidebar);
            Galvetix.Welnotra.App.Cells.PDb.Cells.ShowSidebar.Subscribe(ShowSidebarChanged, true);
            Galvetix.Welnotra.App.Cells.PDb.Cells.BankEditMode.Subscribe(BankEditModeChanged, true);
        }
        private void OnDestroy () {
            Galvetix.Welnotra.App.Cells.PDb.Cells.ShowSidebar.Unsubscribe(ShowSidebarChanged);
            Galvetix.Welnotra.App.Cells.PDb.Cells.BankEditMode.Unsubscribe(BankEditModeChanged);
            base.OnDestroy();
        }
        public void ToggleSidebar () {
            Galvetix.Welnotra.App.DbUtils.UpdatePDb((Galvetix.Welnotra.Domain.Repository.Models.PresentationRepository rep) => {
                rep.ShowSidebar = !rep.ShowSidebar;
            }, false);
        }
        private void BankEditModeChanged () {
            bool visible = !Galvetix.Welnotra.App.Cells.PDb.Cells.BankEditMode.Value;
            button.gameObject.SetActive(visible);
            // Stopping the pending coroutine before disabling means an earlier delayed re-enable
            // cannot turn move animations back on during this change.
            StopAllCoroutines();
            SetCymaticAnimationsEnabled(banks, false);
            SetCymaticAnimationsEnabled(header, false);
            StartCoroutine(EnableCymaticAnimationAfterDelay());
        }
        /// <summary>
        /// The 0.25 second wait matches the width tween's duration, so layouts resume animating
        /// moves once the sidebar has settled.
        /// </summary>
        private System.Collections.IEnumerator EnableCymaticAnimationAfterDelay () {
            yield return new UnityEngine.WaitForSeconds(0.25f);
            SetCymaticAnimationsEnabled(banks, true);
            SetCymaticAnimationsEnabled(header, true);
        }
        private void SetCymaticAnimationsEnabled (UnityEngine.GameObject obj, bool animEnabled) {
            // Searches the whole hierarchy under obj. Because GetComponentsInChildren is called
            // without includeInactive, only active children are reached.
            foreach (Galvetix.Welnotra.Presentation.Animation.AnimatedLayout.AnimateToLayout layout in obj.GetComponentsInChildren<Galvetix.Welnotra.Presentation.Animation.AnimatedLayout.AnimateToLayout>()) {
                layout.AnimateMove = animEnabled;
            }
        }
        private void ShowSidebarChanged () {
            bool show = Galvetix.Welnotra.App.Cells.PDb.Cells.ShowSidebar.Value;
            // Open width is 115 and closed width is 0.01.
            float targetWidth = show ? 115f : 0.01f;
            arrowIcon.sprite = show ? arrowClose : arrowOpen;
            sidebarRaycaster.enabled = show;
            // Each toggle restarts the delay. Two toggles 0.1 seconds apart re-enable animations
            // 0.25 seconds after the second, not the first.
            StopAllCoroutines();
            SetCymaticAnimationsEnabled(banks, false);
            SetCymaticAnimationsEnabled(header, false);
            Animate(DG.Tweening.DOTween.To(() => sidebar.preferredWidth, x => sidebar.preferredWidth = x, targetWidth, 0.25f), null);
            StartCoroutine(EnableCymaticAnimationAfterDelay());
        }
    }
    
}
