using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Models;
using UnityEngine;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    /// <summary>
    /// Editable name field for the active theme.
    /// </summary>
    public class ThemeTitle : MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_InputField input;
        
        // INITIALIZATION

        void Start()
        {
            // Bound to onValueChanged despite the handler's name, so every keystroke saves.
            input.onValueChanged.AddListener(OnEndEdit);
            Cells.Db.Cells.ActiveTheme.Subscribe(ActiveThemeChanged, true);
        }
        
        private void OnDestroy()
        {
            input.onValueChanged.RemoveListener(OnEndEdit);
            Cells.Db.Cells.ActiveTheme.Unsubscribe(ActiveThemeChanged);
        }
        
        // UI UPDATES

        private void ActiveThemeChanged()
        {
            var theme = Cells.Db.Cells.ActiveTheme.Value;
            // Default themes show their name read-only.
            input.readOnly = theme.Default;
            input.text = theme.Name;
        }

        private void OnEndEdit(string text)
        {
            var value = Cells.Db.Cells.ActiveTheme.Value.Name;
            // Setting input.text from the database raises onValueChanged; this comparison keeps
            // that echo from writing the same name back.
            if (value != text)
            {
                DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.ActiveTheme.Name = text);
            }
        }
    }
}
