/*
 * Panel for a selected theme item, using the shared portfolio detail behavior without changes.
 */
using Galvetix.Welnotra.Presentation.Components.Universe.User.Portfolio;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User.Selected
{
    public class SharedThemeUI : SelectedPortfolioItemUI
    {
    }
}
