/*
 * Arrow control for the selected entry's octave, ranging from -1 to 9 in steps of 1. Both arrows
 * are enabled in Awake. Increment writes the new octave into the selected entry, and the label
 * shows the entry's stored octave on each selection change.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.OctaveAvailable))]
    public class OctaveDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.ArrowDashboardItem {
        
        public OctaveDashboardItem() {}
        protected void Awake () {
            base.Awake();
            LeftAvailable.Value = true;
            RightAvailable.Value = true;
        }
        public override void Increment (int newIndex) {
            // Follow is cleared before storing newIndex, so the entry keeps this explicit octave.
            UpdateSelectedEntry((Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) => {
                Galvetix.Welnotra.Domain.Repository.Values.FollowValue<int> octave = entry.Setting.Octave;
                octave.Follow = false;
                octave.Value = newIndex;
            });
        }
        public override int Index () {
            // Without a selected octave, stepping starts from 0.
            return Galvetix.Welnotra.App.Cells.PDb.Cells.SelectedOctave.Value?.Value ?? 0;
        }
        public override int Max () {
            return 9;
        }
        public override int Min () {
            return -1;
        }
        public override int Step () {
            return 1;
        }
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {
            int octave = entry.Setting.Octave.Value;
            value.text = octave.ToString();
        }
    }
    
}
