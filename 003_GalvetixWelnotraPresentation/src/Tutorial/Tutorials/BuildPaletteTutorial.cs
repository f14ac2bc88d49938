/*
 * Turns the scale listen button off for the tutorial. The button's previous selected state is
 * saved in Initialize and written back in Cleanup.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Components;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class BuildPaletteTutorial : Tutorial {
    [SerializeField]
    private ListenButton scaleListenButton;

    private bool _initialListenValue;

    protected override void Cleanup() {
      base.Cleanup();
      scaleListenButton.Selected = _initialListenValue;
    }

    protected override void Initialize() {
      base.Initialize();
      // This must be read before the button is switched off, or Cleanup would restore false.
      _initialListenValue = scaleListenButton.Selected;
      scaleListenButton.Selected = false;
    }
  }
}
