namespace Galvetix.Welnotra.Domain.DataStructs
{
    /// <summary>
    /// A scale interval and whether it is an avoid note in the chord being built.
    /// </summary>
    public readonly struct AvoidInterval
    {
        public bool Avoid { get; }
        public Interval Interval { get; }

        public AvoidInterval(bool avoid, Interval interval)
        {
            Avoid = avoid;
            Interval = interval;
        }
    }
}
