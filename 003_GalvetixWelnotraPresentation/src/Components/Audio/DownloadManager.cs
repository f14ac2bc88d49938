using Galvetix.Welnotra.App;

namespace Galvetix.Welnotra.Presentation.Components.Audio
{
    /// <summary>
    /// Persistent object that hosts the instrument list and download coroutines, so they outlive the
    /// windows that start them.
    /// </summary>
    public class DownloadManager : PersistentGameObjectSingleton<DownloadManager>
    {
    }
}
