/*
 * Contract exposing an integer Min and Max range for a target.
 */
namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface {
    public interface IContinuousTarget {
        public int Min { get; }

        public int Max { get; }
    }
}
