// Stands in for UnityEngine.SceneManagement: there are no scenes to build, so loading a scene records and
// prints its name, makes it the active scene and raises sceneLoaded. The objects already made stay.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        private static readonly List<string> Loaded = new List<string>();
        private static Scene _active = new Scene(string.Empty, 0);

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in only: the names of the scenes loaded so far, in order.</summary>
        public static IReadOnlyList<string> LoadedSceneNames
        {
            get
            {
                lock (Loaded) return Loaded.ToArray();
            }
        }

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index;
            lock (Loaded)
            {
                Loaded.Add(sceneName);
                index = Loaded.Count;
            }

            Debug.Log($"Loading scene {sceneName}");
            var scene = new Scene(sceneName, index);
            if (mode == LoadSceneMode.Single) _active = scene;
            sceneLoaded?.Invoke(scene, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) =>
            LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            LoadScene(sceneName, mode);
            operation.Complete();
            return operation;
        }

        /// <summary>Stand-in only: forgets the scenes loaded (for tests).</summary>
        public static void ResetLoaded()
        {
            lock (Loaded) Loaded.Clear();
            _active = new Scene(string.Empty, 0);
        }
    }
}
