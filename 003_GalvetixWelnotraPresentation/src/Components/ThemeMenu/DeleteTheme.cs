/*
 * A button that deletes the active theme in two clicks. The first click arms it: red colours, and
 * a two-second coroutine that disarms it. A second click while armed removes the theme. It then
 * repoints the active palette, and every AP setting that used the deleted theme, at the first
 * remaining theme. The button is disabled whenever there is no active theme or that theme is a
 * default one.
 */
using System.Collections;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Models;
using UnityEngine;
using UnityEngine.UI;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    public class DeleteTheme : MonoBehaviour
    {
        [SerializeField] private Button button;

        private ColorBlock _initialBlock, _selectedBlock;
        private bool _selected;

        private void Awake()
        {
            // Uses the Button on this GameObject in place of any serialized one; the listener is
            // removed before it is added so only one runtime registration exists.
            button = GetComponent<Button>();
            button.onClick.RemoveListener(OnClick);
            button.onClick.AddListener(OnClick);
            _initialBlock = button.colors;
            // The armed look is red in every state; multiplier, fade time and pressed colour are
            // kept from the original block.
            _selectedBlock = new ColorBlock
            {
                normalColor = Color.red,
                disabledColor = new Color(1, 0, 0, 0.8f),
                highlightedColor = new Color(1, 0, 0.2f),
                selectedColor = Color.red,
                colorMultiplier = _initialBlock.colorMultiplier,
                fadeDuration = _initialBlock.fadeDuration,
                pressedColor = _initialBlock.pressedColor,
            };
            Cells.Db.Cells.ActiveTheme.Subscribe(UpdateUI, true);
        }
        
        private void OnDestroy()
        {
            Cells.Db.Cells.ActiveTheme.Unsubscribe(UpdateUI);
            button.onClick.RemoveListener(OnClick);
        }
        
        // input handling
        
        public void OnClick()
        {
            if (!_selected)
            {
                _selected = true;
                UpdateUI();
                StartCoroutine(ResetSelected());
            }
            else
            {
                _selected = false;
                UpdateUI();
                DbUtils.UpdateDb(rep =>
                {
                    var themeId = rep.ActivePalette.APSetting.ThemeId.Value;
                    // The ID is read before removal so it can be matched against every AP setting
                    // afterwards.
                    rep.RemoveTheme(themeId);
                    // After removal, the first remaining theme ID becomes the active palette's
                    // theme. First() throws if no theme is left.
                    rep.ActivePalette.APSetting.ThemeId.Value = rep.Themes.Ids.First();
                    foreach (var setting in rep.APSettings.Values)
                    {
                        // Only local values are compared, so settings whose LocalValue named the
                        // deleted theme are repointed.
                        if (setting.ThemeId.LocalValue.Equals(themeId))
                        {
                            setting.ThemeId.LocalValue = rep.Themes.Ids.First();
                        }
                    }
                });
            }
        }
        private IEnumerator ResetSelected()
        {
            // The armed state lasts two seconds; the second click must come within that window to
            // delete.
            yield return new WaitForSeconds(2);
            _selected = false;
            UpdateUI();
        }
        
        // ui updates
        
        private void UpdateUI()
        {
            var theme = Cells.Db.Cells.ActiveTheme.Value;
            button.interactable = theme != null && !theme.Default;
            
            button.colors = _selected ? _selectedBlock : _initialBlock;
        }
    }
}
