// Stands in for UnityEngine.Resources: the build's Resources folders. Nothing ships in them here, so every
// path gives null, as an unknown path does in the engine.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset => null;
    }

    public static class Resources
    {
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest();
            request.Complete();
            return request;
        }
    }
}
