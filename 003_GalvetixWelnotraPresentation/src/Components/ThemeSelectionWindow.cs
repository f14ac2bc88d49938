/*
 * Handles the first-run theme chooser. Each button stores its display type in the persistent
 * repository, with cymatic mapping to Cymatic and simplified to Square. It also clears
 * ShowInitialThemeSelection and then closes the current window.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class ThemeSelectionWindow : ShiftWindow
    {
        [SerializeField] private Button cymaticSelection;
        [SerializeField] private Button simplifiedSelection;

        private void Awake()
        {
            base.Awake();
            cymaticSelection.onClick.AddListener(SelectCymaticTheme);
            simplifiedSelection.onClick.AddListener(SelectSimplifiedTheme);
        }

        private void SelectCymaticTheme()
        {
            DbUtils.UpdatePDb(rep =>
            {
                rep.InterfaceDisplayType = InterfaceDisplayType.Cymatic;
                // Set in the same update as the theme, so choosing a theme also stops the chooser
                // from being requested again.
                rep.ShowInitialThemeSelection = false;
            });
            
            CWindowManager.Instance.CloseWindow();
        }
        
        private void SelectSimplifiedTheme()
        {
            DbUtils.UpdatePDb(rep =>
            {
                rep.InterfaceDisplayType = InterfaceDisplayType.Square;
                rep.ShowInitialThemeSelection = false;
            });
            
            CWindowManager.Instance.CloseWindow();
        }
    }
}
