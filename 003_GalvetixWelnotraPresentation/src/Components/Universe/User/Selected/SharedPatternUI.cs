/*
 * Panel for a selected pattern item, using the shared portfolio detail behavior without changes.
 */
using Galvetix.Welnotra.Presentation.Components.Universe.User.Portfolio;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User.Selected
{
    public class SharedPatternUI : SelectedPortfolioItemUI
    {
    }
}
