/*
 * Keeps one persistent instance per component type across scene loads.
 */
using UnityEngine;

namespace Galvetix.Welnotra.App
{
    public class PersistentGameObjectSingleton<T> : MonoBehaviour
        where T : PersistentGameObjectSingleton<T>
    {
        public static T Instance { get; private set; }

        protected void Awake()
        {
            if (Instance != null)
            {
                // A later duplicate destroys its own GameObject at once and leaves the first
                // instance in place.
                DestroyImmediate(gameObject);

                return;
            }

            Instance = (T)this;

            DontDestroyOnLoad(gameObject);
        }
    }
}
