/*
 * Panel for a selected bank item, using the shared portfolio detail behavior without changes.
 */
using Galvetix.Welnotra.Presentation.Components.Universe.User.Portfolio;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User.Selected
{
    public class SharedBankUI : SelectedPortfolioItemUI
    {
    }
}
