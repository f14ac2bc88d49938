/*
 * Extensions that set and read an object's own active flag. Visible ignores parents, so it can be
 * true while a hidden parent keeps the object out of view.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation
{
    /// <summary>
    /// Shows, hides and empties scene objects.
    /// </summary>
    public static class GameObjectExtensions
    {
        public static void Show(this GameObject gameObject) => gameObject.SetActive(true);

        public static void Hide(this GameObject gameObject) => gameObject.SetActive(false);

        public static bool Visible(this GameObject gameObject) => gameObject.activeSelf;

        public static void DestroyAllChildren(this Transform transform)
        {
            for (var i = transform.childCount - 1; i >= 0; i--)
            {
                // Destroy takes effect at the end of the frame, so childCount and GetChild stay
                // stable while this loop runs.
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
