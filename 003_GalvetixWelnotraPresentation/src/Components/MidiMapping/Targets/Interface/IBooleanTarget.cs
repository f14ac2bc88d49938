namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface {
    /// <summary>
    /// Marks a target that switches a setting on and off.
    /// </summary>
    public interface IBooleanTarget {
    }
}
