/*
 * The full-screen theme menu. It subscribes to the active AP setting, the Pro flag and the display
 * type before running the base window's Start. It reflects whether the theme follows the account.
 * It shows the custom theme list only when Pro is true. It pads the swatch area for the Rectangle
 * display type. ToAccount and ToPalette write the theme's Follow flag.
 */
using System.Collections;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Models;
using UnityEngine;
using Galvetix.Welnotra.Presentation.Layout;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.Domain.Repository.Values;
using UnityEngine.UI;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.ThemeMenu
{
    public class ThemeMenu : FullscreenWindow
    {
        [SerializeField] private APLayerSelect layerSelect;
        [SerializeField] private GameObject customThemesList;
        [SerializeField] private FlexibleLayout cymaticsArea;
        
        // INITIALIZATION

        protected new IEnumerator Start()
        {
            layerSelect.ShouldNotBeNull();
            customThemesList.ShouldNotBeNull();
            
            Cells.Db.Cells.ActiveAPSetting.Subscribe(OnActiveAPSettingChanged, true);
            Cells.Db.Cells.Pro.Subscribe(OnProChanged, true);
            Cells.PDb.Cells.InterfaceDisplayType.Subscribe(OnDisplayTypeChanged, true);
            yield return base.Start();
        }

        private void OnDestroy()
        {
            Cells.Db.Cells.ActiveAPSetting.Unsubscribe(OnActiveAPSettingChanged);
            Cells.Db.Cells.Pro.Unsubscribe(OnProChanged);
            Cells.PDb.Cells.InterfaceDisplayType.Unsubscribe(OnDisplayTypeChanged);
        }
        
        // INPUT HANDLING
        
        public void ToAccount()
        {
            UpdateFollow(true);
        }
        
        public void ToPalette()
        {
            UpdateFollow(false);
        }
        
        // UI UPDATES

        private void OnActiveAPSettingChanged()
        {
            // The layer selector shows whether the active setting's ThemeId follows or uses its
            // own value.
            layerSelect.SetFollowing(Cells.Db.Cells.ActiveAPSetting.Value.ThemeId.Follow);
        }

        private void OnDisplayTypeChanged()
        {
            var type = Cells.PDb.Cells.InterfaceDisplayType.Value;
            Debug.Log(type.ToString());
            
            switch (type)
            {
                case InterfaceDisplayType.Cymatic:
                case InterfaceDisplayType.Square:
                    // Cymatic and Square use no padding; Rectangle adds 15 at top and bottom.
                    cymaticsArea.padding = new RectOffset();
                    break;
                case InterfaceDisplayType.Rectangle:
                    cymaticsArea.padding = new RectOffset(0, 0, 15, 15);
                    break;
            }
            Debug.Log(cymaticsArea.padding);
        }
        
        private void OnProChanged()
        {
            var isFollowing = Cells.Db.Cells.Pro.Value;
            customThemesList.SetActive(isFollowing);
        }

        private void UpdateFollow(bool follow)
        {
            // true makes the active palette's theme follow (ToAccount); false makes it use its own
            // value (ToPalette).
            DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.ThemeId.Follow = follow);
        }
    }
}
