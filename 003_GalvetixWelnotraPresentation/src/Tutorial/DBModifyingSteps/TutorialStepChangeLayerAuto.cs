using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.DBModifyingSteps
{
    /// <summary>
    /// Represents a step where it will automatically set the layer to layer.
    /// </summary>
    public class TutorialStepChangeLayerAuto : TutorialStep
    {
        [SerializeField]
        private Layer layer;

        protected override void StepStarted()
        {
            base.StepStarted();

            // Runs in StepStarted so the layer change happens after the step's UI is set up.
            PDb.UpdateActiveLayer(x => x.SetLayer(layer));
            // Completes in the same call, so the step is never visible to the user waiting for
            // input.
            StepComplete();
        }
    }
}
