namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface {
    /// <summary>
    /// Marks a target that sets a value outright when triggered.
    /// </summary>
    public interface ISetterTarget {
    }
}
