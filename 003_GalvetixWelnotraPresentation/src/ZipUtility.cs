using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using RSG;

namespace Galvetix.Welnotra.Presentation
{
    /// <summary>
    /// Extracts zip archives off the main thread; callbacks on the returned promise run on the
    /// extracting thread.
    /// </summary>
    public static class ZipUtility
    {
        /// <summary>
        /// Extracts every entry into the folder, creating it and any sub-folders, and overwriting
        /// files of the same name.
        /// </summary>
        public static IPromise Unzip(string zipPath, string destinationFolder)
        {
            var promise = new Promise();
            Task.Run(() =>
            {
                try
                {
                    new FastZip().ExtractZip(zipPath, destinationFolder, null);
                }
                catch (System.Exception e)
                {
                    promise.Reject(e);
                    return;
                }

                promise.Resolve();
            });
            return promise;
        }
    }
}
