// Stands in for UnityEngine.Resources: the build's Resources folders. Nothing ships in them here, so the
// player or a test registers the assets that a path should give; an unknown path gives null, as in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) => this.asset = asset;

        public Object asset { get; }

        internal void Finish() => Complete();
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: makes Load(path) give this asset.</summary>
        public static void Register(string path, Object asset)
        {
            lock (Assets) Assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            lock (Assets) return Assets.TryGetValue(path, out var asset) ? asset as T : null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest(Load<T>(path));
            request.Finish();
            return request;
        }
    }
}
