/*
 * Arrow control that steps through the last selected cymatic's expressions, showing the active one
 * as a 1-based number. Index, Min, Max and Step give the range, and Increment writes the chosen
 * index to the ActiveExpression cell. Selection changes switch between the available and
 * greyed-out displays.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.ExpressionAvailable))]
    public class ExpressionArrowDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.ArrowDashboardItem {
        
        public ExpressionArrowDashboardItem() {}
        public override void Increment (int newIndex) {
            Galvetix.Welnotra.App.Cells.PDb.Cells.ActiveExpression.Update(newIndex);
        }
        public override int Index () {
            // Falls back to 0 when no cymatic is selected, so the label then reads "1".
            return Galvetix.Welnotra.App.Cells.PDb.Cells.LastSelectedCymatic.Value?.ActiveExpression ?? Min();
        }
        public override int Max () {
            Galvetix.Welnotra.Domain.Repository.Models.Cymatic cymatic = Galvetix.Welnotra.App.Cells.PDb.Cells.LastSelectedCymatic.Value;
            if (cymatic == null) {
                return Min();
            }
            // With 3 expressions, Max is 2 and the valid indices are 0 to 2, displayed as "1" to
            // "3".
            return cymatic.Expressions.Count - 1;
        }
        public override int Min () {
            return 0;
        }
        public override int Step () {
            return 1;
        }
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {
            if (entry is Galvetix.Welnotra.Domain.Repository.Models.Cymatic) {
                DisplayAvailable();
                return;
            }
            // Non-cymatic entries hide both arrows but still show the index, in light grey.
            DisplayNotAvailable();
        }
        private void DisplayAvailable () {
            // The arrows show only when Max exceeds Min, that is, with 2 or more expressions. With
            // a single expression they stay hidden.
            bool arrowsAvailable = Max() > Min();
            LeftAvailable.Value = arrowsAvailable;
            RightAvailable.Value = arrowsAvailable;
            value.text = (Index() + 1).ToString();
            value.color = UnityEngine.Color.white;
        }
        private void DisplayNotAvailable () {
            LeftAvailable.Value = false;
            RightAvailable.Value = false;
            value.text = (Index() + 1).ToString();
            value.color = new UnityEngine.Color(0.85f, 0.85f, 0.85f);
        }
    }
    
}
