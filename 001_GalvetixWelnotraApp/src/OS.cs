namespace Galvetix.Welnotra.App {
    /// <summary>
    /// Enum values representing supported operating systems.
    /// </summary>
    public enum OS {
        /// <summary>
        /// Values follow declaration order from zero, so reordering changes any stored numbers.
        /// </summary>
        Windows,
        OSX,
        Linux,
        iOS,
        Android,
    }
}
