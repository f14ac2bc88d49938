/*
 * Panel for a selected palette item, using the shared portfolio detail behavior without changes.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.Presentation.Components.Universe.User.Portfolio;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User.Selected
{
    /// <summary>
    /// Having its own type lets a palette panel be set up separately from the other panels.
    /// </summary>
    public class SharedPaletteUI : SelectedPortfolioItemUI
    {
    }
}
