using System;

namespace Galvetix.Welnotra.Utils.Serialization
{
    /// <summary>
    /// Thrown by a reader that meets a stored version it does not know.
    /// </summary>
    public class UnsupportedVersionException : Exception
    {
        public UnsupportedVersionException() : base("Unsupported serialization version") {}
    }
}
