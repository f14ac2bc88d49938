namespace Galvetix.Welnotra.FunctionalExtensions
{
    public static class F
    {
        /// <summary>
        /// The identity, for use as a method group (OrderBy(Id), ToDictionary(key, Id)).
        /// </summary>
        public static T Id<T>(T value) => value;
    }
}
