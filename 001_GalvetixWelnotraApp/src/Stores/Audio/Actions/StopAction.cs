using Galvetix.Welnotra.Store;

namespace Galvetix.Welnotra.App.Stores.Audio.Actions
{
    /// <summary>
    /// Stops the sounding chord; it stays as the one to lead the next from.
    /// </summary>
    public readonly struct StopAction : IAction {}
}
