/*
 * Gives devices value equality by Name alone, so two instances with the same name compare equal
 * whatever ports they wrap, and the hash follows the same rule.
 */
using System;

namespace Galvetix.Welnotra.Presentation.MidiExtensions
{
    public abstract class Device : IDevice, IEquatable<IDevice>
    {
        public abstract string InputId { get; }
        public abstract string OutputId { get; }
        public abstract string Name { get; }
        public abstract bool IsInput { get; }
        public abstract bool IsOutput { get; }

        public abstract void NoteOn(int note, int velocity, int channel);
        public abstract void NoteOff(int note, int channel);

        public bool Equals(IDevice other)
        {
            return Name == other.Name;
        }

        public override bool Equals(object obj)
        {
            return obj is IDevice instance && Equals(instance);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
