/*
 * Marker base with no members; ChordTarget derives from it.
 */
namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface
{
    public abstract class SetterTarget : MidiMappingTarget, ISetterTarget
    {
    }
}
