using Galvetix.Welnotra.Store;

namespace Galvetix.Welnotra.App.Stores.Audio.Actions
{
    /// <summary>
    /// Stops the sounding chord and makes the next one start fresh.
    /// </summary>
    public readonly struct StopAndResetVoiceLeadAction : IAction {}
}
