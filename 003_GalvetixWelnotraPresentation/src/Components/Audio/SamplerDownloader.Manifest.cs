/*
 * Wraps the coroutine GET of the instrument catalogue in a promise that resolves with the parsed
 * catalogue.
 */
using System;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Presentation.Components.Audio
{
    public partial class SamplerDownloader
    {
        /// <summary>
        /// Downloads and parses the instrument catalogue; a failed request or unreadable text
        /// rejects.
        /// </summary>
        private RSG.IPromise<InstrumentsDTO> FetchManifest()
        {
            var promise = new RSG.Promise<InstrumentsDTO>();
            // A failed request goes straight to Reject through the error callback.
            StartCoroutine(GetRequest(INSTRUMENTS_URL, text =>
            {
                try
                {
                    promise.Resolve(Serializer.ReadJson<InstrumentsDTO>(text));
                }
                catch (Exception e)
                {
                    // A parse failure rejects the promise instead of escaping the coroutine's
                    // callback.
                    promise.Reject(e);
                }
            }, promise.Reject));
            return promise;
        }
    }
}
