/*
 * Copies the active theme into a new theme, adds it to the repository and makes it the active
 * palette's theme. The button is only interactable while the Pro cell is true.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    public class DuplicateTheme : MonoBehaviour
    {
        [SerializeField]
        private Button duplicateButton;

        // INITIALIZATION

        private void Awake()
        {
            duplicateButton.ShouldNotBeNull();
            duplicateButton.onClick.AddListener(OnClick);
            Cells.Db.Cells.Pro.Subscribe(OnProChanged, true);
        }

        private void OnDestroy()
        {
            Cells.Db.Cells.Pro.Unsubscribe(OnProChanged);
        }
        
        // INPUT HANDLING
        
        public void OnClick()
        {
            DbUtils.UpdateDb(
                rep =>
            {
                // Theme.Duplicate builds the copy from the active theme; its ThemeId is then used
                // to select it, so the copy becomes active at once.
                var newTheme = Theme.Duplicate(rep.ActivePalette.APSetting.ActiveTheme);
                rep.Themes.Add(newTheme);
                rep.ActivePalette.APSetting.ThemeId.Value = newTheme.ThemeId;
            });
        }
        
        // UI UPDATES
        
        private void OnProChanged()
        {
            var isFollowing = Cells.Db.Cells.Pro.Value;
            // The Pro value decides interactability directly: false disables duplicating.
            duplicateButton.interactable = isFollowing;
        }
    }
}
