/*
 * Keeps a list of theme rows in sync with the repository's themes. It shows either the default
 * themes or the custom ones, depending on the defaultThemes flag, sorted by name. It rebuilds
 * whenever the theme collection or the active theme changes, so the active highlight moves, and
 * again each time the list is enabled. Rows are created through ThemeName.Create.
 */
using System.Linq;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.EntryGameObjectList;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    public class ThemeNameList : EntryGameObjectList.EntryGameObjectList
    {
        [SerializeField] private GameObject themeNameListItemPrefab;
        /// <summary>
        /// true lists only default themes and false only custom ones; each theme appears in exactly
        /// one of the two lists.
        /// </summary>
        [SerializeField] private bool defaultThemes;
        private Stream ThemesChanged { get; set; }
        
        // INITIALIZATION
        
        private void Awake()
        {
            themeNameListItemPrefab.ShouldNotBeNull();
            list.ShouldNotBeNull();
            
            // The factory has to be set before any SetData call, so Initialize comes before the
            // subscription.
            Initialize(Factory);
            ThemesChanged = Cells.Db.Cells.ActiveTheme.SubscribeAll(OnThemesChanged, true, Cells.Db.Cells.Themes);
        }
        
        private void OnEnable()
        {
            OnThemesChanged();
        }
        
        /// <summary>
        /// Hides the base OnDestroy so the stream is disposed before the base cleanup runs.
        /// </summary>
        protected new void OnDestroy()
        {
            ThemesChanged.Dispose();
            base.OnDestroy();
        }

        // ENTRY CREATOR
        EntryGameObject Factory(IEntry entry)
        {
            var theme = entry.ShouldBeA<Theme>();
            return ThemeName.Create(themeNameListItemPrefab, list, theme);
        }

        private void OnThemesChanged()
        {
            var themes = Cells.Db.Cells.Themes.Value;
            // Filtering and ordering happen here, so for example custom themes "B" and "A" come
            // out as A, B.
            SetData(themes.Where(theme => theme.Default == defaultThemes).OrderBy(theme => theme.Name));
        }
    }
}
