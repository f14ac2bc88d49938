/*
 * Shows how the last selected cymatic's prefix is spelled in the current key, and flips that
 * spelling when pressed. Awake subscribes OnCymaticOrKeyChanged to the key and
 * last-selected-cymatic cells, and OnDestroy disposes the subscription. The text depends on the
 * cymatic's ChordPrefix mode. PerformToggle writes the change through the repository update.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.EnharmonicSpellingAvailable))]
    public class EnharmonicSpellingDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.ToggleDashboardItem {
        
        public EnharmonicSpellingDashboardItem() {}
        private Galvetix.Welnotra.StateManagement.CellStructure.Abstract.Stream _cymaticOrKeyChanged;
        protected void Awake () {
            base.Awake();
            _cymaticOrKeyChanged = Galvetix.Welnotra.StateManagement.CellStructure.CellExtensions.SubscribeAll(OnCymaticOrKeyChanged, true, new Galvetix.Welnotra.StateManagement.CellStructure.Interface.IStream[] {
                Galvetix.Welnotra.App.Cells.Db.Cells.Key,
                Galvetix.Welnotra.App.Cells.PDb.Cells.LastSelectedCymatic
            });
        }
        protected void OnDestroy () {
            _cymaticOrKeyChanged.Dispose();
            base.OnDestroy();
        }
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {}
        /// <summary>
        /// With no cymatic the text is cleared and the button's interactable state and the color
        /// are left as they were.
        /// </summary>
        private void OnCymaticOrKeyChanged () {
            Galvetix.Welnotra.Domain.Repository.Models.Cymatic cymatic = Galvetix.Welnotra.App.Cells.PDb.Cells.LastSelectedCymatic.Value;
            Galvetix.Welnotra.Domain.DataStructs.Letter key = Galvetix.Welnotra.App.Cells.Db.Cells.Key.Value;
            if (cymatic == null) {
                value.text = string.Empty;
                return;
            }
            button.interactable = available.Available(cymatic);
            string text;
            // Letter mode names the enharmonic prefix letter, Numeral names the degree, and
            // Solfege names the syllable, each for the current key. Any other mode shows an empty
            // string.
            switch (cymatic.Setting.ChordPrefix.Value) {
            case Galvetix.Welnotra.Domain.DataStructs.ChordPrefix.Letter:
                text = Galvetix.Welnotra.Domain.DataStructs.LetterExtensions.Name(cymatic.EnharmonicPrefix(key));
                break;
            case Galvetix.Welnotra.Domain.DataStructs.ChordPrefix.Numeral:
                text = Galvetix.Welnotra.Domain.DataStructs.DegreeExtensions.Name(cymatic.EnharmonicDegree(key));
                break;
            case Galvetix.Welnotra.Domain.DataStructs.ChordPrefix.Solfege:
                text = Galvetix.Welnotra.Domain.DataStructs.SolfegeExtensions.Name(cymatic.EnharmonicSolfege(key));
                break;
            default:
                text = string.Empty;
                break;
            }
            value.text = text;
            // Gray marks a cymatic for which the availability check fails and the button is
            // disabled.
            value.color = button.interactable ? UnityEngine.Color.white : UnityEngine.Color.gray;
        }
        protected override void PerformToggle () {
            Galvetix.Welnotra.Domain.Repository.Models.Cymatic cymatic = Galvetix.Welnotra.App.Cells.PDb.Cells.LastSelectedCymatic.Value;
            if (cymatic != null) {
                // The toggle is applied to the repository's own cymatic, found by CymaticId,
                // inside UpdateDb, not to the cell's instance.
                Galvetix.Welnotra.App.DbUtils.UpdateDb((Galvetix.Welnotra.Domain.Repository.Models.Repository rep) => {
                    available.ToggleValue(rep.Cymatics[cymatic.CymaticId]);
                }, false);
            }
        }
    }
    
}
