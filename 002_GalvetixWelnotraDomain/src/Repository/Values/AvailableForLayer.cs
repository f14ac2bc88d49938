using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// The dashboards offered on each layer. It is not stored; a loaded repository gets the
    /// default.
    /// </summary>
    public class AvailableForLayer : IEquatable<AvailableForLayer>
    {
        public IReadOnlyDictionary<Layer, AvailableDashboardName[]> Dashboards { get; }

        private AvailableForLayer(IReadOnlyDictionary<Layer, AvailableDashboardName[]> dashboards)
        {
            Dashboards = dashboards;
        }

        public AvailableForLayer(AvailableForLayer other)
            : this(other.Dashboards.ToDictionary(kv => kv.Key, kv => kv.Value.ToArray())) { }

        /// <summary>
        /// Every dashboard on every layer.
        /// </summary>
        public static AvailableForLayer Default() =>
            new AvailableForLayer(new[] { Layer.Account, Layer.Palette, Layer.Bank, Layer.Cymatic }.ToDictionary(
                l => l, _ => (AvailableDashboardName[])Enum.GetValues(typeof(AvailableDashboardName))));

        public bool Equals(AvailableForLayer other) =>
            other != null && Dashboards.Count == other.Dashboards.Count &&
            Dashboards.All(kv => other.Dashboards.TryGetValue(kv.Key, out var names) && names.SequenceEqual(kv.Value));

        public override bool Equals(object obj) => obj is AvailableForLayer other && Equals(other);
        public override int GetHashCode() => Dashboards.Count;
    }
}
