// Stands in for UnityEngine.SceneManagement: there are no scenes to build, so loading a scene records and
// prints its name and makes it the active scene. The objects already made stay.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) => this.name = name;

        public string name { get; }
    }

    public static class SceneManager
    {
        private static readonly List<string> Loaded = new List<string>();
        private static Scene _active = new Scene(string.Empty);

        /// <summary>Stand-in only: the names of the scenes loaded so far, in order.</summary>
        public static IReadOnlyList<string> LoadedSceneNames
        {
            get
            {
                lock (Loaded) return Loaded.ToArray();
            }
        }

        public static Scene GetActiveScene() => _active;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            lock (Loaded) Loaded.Add(sceneName);
            Debug.Log($"Loading scene {sceneName}");
            _active = new Scene(sceneName);
            operation.Complete();
            return operation;
        }

        /// <summary>Stand-in only: forgets the scenes loaded (for tests).</summary>
        public static void ResetLoaded()
        {
            lock (Loaded) Loaded.Clear();
            _active = new Scene(string.Empty);
        }
    }
}
