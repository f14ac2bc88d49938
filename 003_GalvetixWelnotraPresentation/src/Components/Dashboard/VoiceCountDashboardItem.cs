/*
 * Arrow control for the selected entry's voice count, ranging from 0 to 12 in steps of 1, with
 * both arrows enabled in Awake. Increment casts the new index to a VoiceCount and stores it on the
 * selected entry with Follow cleared. The label shows the count, or the any icon with no text when
 * the count is 0.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.VoiceCountAvailable))]
    public class VoiceCountDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.ArrowDashboardItem {
        
        public VoiceCountDashboardItem() {}
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image icon;
        [UnityEngine.SerializeField]
        private UnityEngine.Sprite valueSprite;
        [UnityEngine.SerializeField]
        private UnityEngine.Sprite anySprite;
        protected void Awake () {
            base.Awake();
            LeftAvailable.Value = true;
            RightAvailable.Value = true;
        }
        public override void Increment (int newIndex) {
            UpdateSelectedEntry((Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) => {
                Galvetix.Welnotra.Domain.Repository.Values.FollowValue<Galvetix.Welnotra.Domain.Repository.Values.Immutable.VoiceCount> voiceCount = entry.Setting.VoiceCount;
                voiceCount.Follow = false;
                // newIndex is cast directly, so index 5 stores a VoiceCount of 5 and index 0
                // stores the any count.
                voiceCount.Value = (Galvetix.Welnotra.Domain.Repository.Values.Immutable.VoiceCount)newIndex;
            });
        }
        public override int Index () {
            // Without a selected setting the index falls back to 0, the any count.
            return (int)(Galvetix.Welnotra.App.Cells.PDb.Cells.SelectedSetting.Value?.VoiceCount.Value ?? (Galvetix.Welnotra.Domain.Repository.Values.Immutable.VoiceCount)0);
        }
        public override int Max () {
            return 12;
        }
        public override int Min () {
            return 0;
        }
        public override int Step () {
            return 1;
        }
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {
            int count = entry.Setting.VoiceCount.Value.Value;
            // A count of 0 shows empty text with anySprite. A count of 4 shows "4" with
            // valueSprite.
            value.text = count == 0 ? string.Empty : count.ToString();
            icon.sprite = count == 0 ? anySprite : valueSprite;
        }
    }
    
}
