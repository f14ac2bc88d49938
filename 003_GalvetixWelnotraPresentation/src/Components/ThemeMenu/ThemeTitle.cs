/*
 * Binds a text field to the active theme's name. The field shows the name and is read-only for
 * default themes. Edits are written back to the active theme.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Models;
using UnityEngine;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    public class ThemeTitle : MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_InputField input;
        
        // INITIALIZATION

        void Start()
        {
            // Bound to onValueChanged, so every keystroke saves.
            input.onValueChanged.AddListener(OnTextChanged);
            Cells.Db.Cells.ActiveTheme.Subscribe(ActiveThemeChanged, true);
        }
        
        private void OnDestroy()
        {
            input.onValueChanged.RemoveListener(OnTextChanged);
            Cells.Db.Cells.ActiveTheme.Unsubscribe(ActiveThemeChanged);
        }
        
        // UI UPDATES

        private void ActiveThemeChanged()
        {
            var theme = Cells.Db.Cells.ActiveTheme.Value;
            input.readOnly = theme.Default;
            // Setting text here fires onValueChanged; OnTextChanged then sees the name unchanged
            // and does not write.
            input.text = theme.Name;
        }

        private void OnTextChanged(string text)
        {
            var value = Cells.Db.Cells.ActiveTheme.Value.Name;
            // Only a real difference triggers a database update, which blocks the loop between
            // this write and ActiveThemeChanged.
            if (value != text)
            {
                DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.ActiveTheme.Name = text);
            }
        }
    }
}
