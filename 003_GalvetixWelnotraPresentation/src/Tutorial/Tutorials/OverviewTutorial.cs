/*
 * Runs the base tutorial flow unchanged, with no setup of its own.
 */
namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class OverviewTutorial : Tutorial {}
}
