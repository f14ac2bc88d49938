using System;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// The dashboards offered on each layer: every one on every layer. It is not stored; a loaded
    /// repository gets the default.
    /// </summary>
    public class AvailableForLayer : IEquatable<AvailableForLayer>
    {
        private AvailableForLayer() { }

        public AvailableForLayer(AvailableForLayer other) { }

        public static AvailableForLayer Default() => new AvailableForLayer();

        public bool Equals(AvailableForLayer other) => other != null;

        public override bool Equals(object obj) => obj is AvailableForLayer other && Equals(other);
        public override int GetHashCode() => 0;
    }
}
