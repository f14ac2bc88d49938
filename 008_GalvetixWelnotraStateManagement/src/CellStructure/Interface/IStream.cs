using System;

namespace Galvetix.Welnotra.StateManagement.CellStructure.Interface
{
    /// <summary>
    /// Something that can be listened to: subscribers are called once after each transaction in
    /// which it changed.
    /// </summary>
    public interface IStream : IDisposable
    {
        /// <summary>
        /// With callNow set, the action also runs once right away.
        /// </summary>
        void Subscribe(Action action, bool callNow = false);

        void Unsubscribe(Action action);
    }
}
