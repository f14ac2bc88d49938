using Galvetix.Welnotra.Store;

namespace Galvetix.Welnotra.App.Stores.Audio.Actions
{
    /// <summary>
    /// Makes the next chord start fresh instead of leading from the last one.
    /// </summary>
    public readonly struct ResetVoiceLeadAction : IAction {}
}
