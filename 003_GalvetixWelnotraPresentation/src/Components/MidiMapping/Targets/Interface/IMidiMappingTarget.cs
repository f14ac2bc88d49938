namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface {
    /// <summary>
    /// Marks a component that MIDI mappings can trigger.
    /// </summary>
    public interface IMidiMappingTarget {
    }
}
