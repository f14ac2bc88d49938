/*
 * One row in a theme list, bound to a Theme entry. Clicking it makes that theme active for the
 * active palette. The row is drawn highlighted when its theme is the active one.
 */
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Presentation.EntryGameObjectList;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    public class ThemeName : EntryGameObject
    {
        [SerializeField] private TMPro.TMP_Text text;
        [SerializeField] private Image image;
        
        // STATIC CREATOR
        public static ThemeName Create(GameObject prefab, Transform parent, Theme theme)
        {
            // The prefab must carry a ThemeName component, because the returned component comes
            // from GetComponent on the new instance.
            var themeObject = Instantiate(prefab, parent);
            var component = themeObject.GetComponent<ThemeName>();
            component.Entry = theme;
            
            return component;
        }

        // INPUT HANDLING
        public void OnClick()
        {
            var themeId = Entry.ShouldBeA<Theme>().ThemeId;
            // Clicking the already active theme writes nothing.
            if (!themeId.Equals(Cells.Db.Cells.ActiveTheme.Value.ThemeId))
            {
                DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.ThemeId.Value = themeId);
            }
        }
        
        // UI UPDATES

        protected override void UpdateUI()
        {
            var theme = Entry.ShouldBeA<Theme>();
            var isSelected = theme.ThemeId.Equals(Cells.Db.Cells.ActiveTheme.Value.ThemeId);
            text.text = theme.Name;
            if (isSelected)
            {
                text.color = Color.white;
                // The active row gets white text on a dark-grey fill; other rows get grey text on
                // a fully transparent fill.
                image.color = new Color(0.3f, 0.3f, 0.3f);
            }
            else
            {
                text.color = Color.gray;
                image.color = new Color(0, 0, 0, 0);
            }
        }
    }
}
