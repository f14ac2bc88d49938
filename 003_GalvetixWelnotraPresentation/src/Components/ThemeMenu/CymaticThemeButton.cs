/*
 * Drives one colour swatch in the theme editor. It shows the active theme's colour at its index,
 * with a look that depends on the interface display type. When it is the selected swatch, it keeps
 * a colour picker in step with the stored colour. Picker edits are written to the theme, except on
 * default themes, where the picker is snapped back. A combined subscription to the active theme
 * and the selected index is kept as a stream and disposed on destroy.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Galvetix.Welnotra.App.Cells;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    public class CymaticThemeButton : MonoBehaviour
    {
        public int index;
        
        [SerializeField]
        private FlexibleColorPicker colorPicker;
        [SerializeField]
        private Image image, glow;
        [SerializeField]
        private Sprite simplified;
        
        /// <summary>
        /// The sprite assigned in the scene, cached in Start so Cymatic mode can restore it after
        /// the simplified sprite was shown.
        /// </summary>
        private Sprite _cymaticImage;
        /// <summary>
        /// Stays false until ThemeOrSelectedCymaticChanged has run once; until then, picker events
        /// are ignored.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// One handle for the combined subscription to ActiveTheme and SelectedThemeCymaticIndex;
        /// disposing it ends both.
        /// </summary>
        private Stream ThemeOrCymaticIndexChanged { get; set; }
        
        // INITIALIZATION

        void Start()
        {
            _cymaticImage = image.sprite;
            colorPicker.onColorChange.AddListener(ColorPickerChanged);
            ThemeOrCymaticIndexChanged = Cells.Db.Cells.ActiveTheme.SubscribeAll(ThemeOrSelectedCymaticChanged, true,
                Cells.PDb.Cells.SelectedThemeCymaticIndex);
            Cells.PDb.Cells.InterfaceDisplayType.Subscribe(DisplayTypeChanged, true);
        }
        
        void OnDestroy()
        {
            ThemeOrCymaticIndexChanged.Dispose();
            colorPicker.onColorChange.RemoveListener(ColorPickerChanged);
            Cells.PDb.Cells.InterfaceDisplayType.Unsubscribe(DisplayTypeChanged);
        }
        
        // INPUT HANDLING

        public void OnClick()
        {
            Cells.PDb.Cells.SelectedThemeCymaticIndex.Update(index);
        }

        private void ColorPickerChanged(Color color)
        {
            if (!_initialized) return;

            // set color
            var selectedIndex = Cells.PDb.Cells.SelectedThemeCymaticIndex.Value;
            var theme = Cells.Db.Cells.ActiveTheme.Value;
            var colorAtCurrentSelected = theme[index].ToColor();
            // Only the selected swatch reacts, so if several swatches share one picker, only one
            // of them writes. A matching colour is skipped, which also covers the echo from the
            // picker being set programmatically.
            if (index == selectedIndex && color != colorAtCurrentSelected)
            {
                // Default themes cannot be edited, so the picker is pushed back to the stored
                // colour instead of saving.
                if (theme.Default)
                {
                    colorPicker.SetColor(colorAtCurrentSelected);
                } 
                else 
                {
                    // The picker colour is stored as hex in the active theme's colour list at this
                    // swatch's index.
                    DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.ActiveTheme.Colors[index] = color.ToHex());
                }
            }
        }
        
        // UI UPDATES
        
        private void DisplayTypeChanged()
        {
            // Cymatic shows the cached sprite with no glow; Square and Rectangle show the
            // simplified sprite with a glow, kept in proportion for Square and stretched for
            // Rectangle. Any other value leaves the sprites as they are, but colours are still
            // refreshed.
            switch (Cells.PDb.Cells.InterfaceDisplayType.Value)
            {
                case InterfaceDisplayType.Cymatic:
                    image.sprite = _cymaticImage;
                    image.preserveAspect = true;
                    glow.gameObject.SetActive(false);
                    break;
                    case InterfaceDisplayType.Square:
                        image.sprite = simplified;
                        image.preserveAspect = true;
                        glow.gameObject.SetActive(true);
                        glow.preserveAspect = true;
                        break;
                    case InterfaceDisplayType.Rectangle:
                        image.sprite = simplified;
                        image.preserveAspect = false;
                        glow.gameObject.SetActive(true);
                        glow.preserveAspect = false;
                        break;
            }
            UpdateColors();
        }
        
        private void ThemeOrSelectedCymaticChanged()
        {
            var selectedIndex = Cells.PDb.Cells.SelectedThemeCymaticIndex.Value;
            UpdateColors();
            // In Square or Rectangle mode, image.color holds the grey fill, so the selected
            // swatch's picker is reset to the theme colour whenever the picker differs from that
            // grey.
            if (index == selectedIndex && colorPicker.color != image.color)
            {
                colorPicker.SetColor(Cells.Db.Cells.ActiveTheme.Value[index].ToColor());
            }
            _initialized = true;
        }

        private void UpdateColors()
        {
            var color = Cells.Db.Cells.ActiveTheme.Value[index].ToColor();
            // The swatch fill in the non-Cymatic modes is a fixed dark grey; the glow always
            // carries the theme colour.
            var simplifiedColor = new Color(0.15f, 0.15f, 0.15f);
            image.color = Cells.PDb.Cells.InterfaceDisplayType.Value switch
            {
                InterfaceDisplayType.Cymatic => color,
                _ => simplifiedColor,
            };
            glow.color = color;
        }
    }
}
