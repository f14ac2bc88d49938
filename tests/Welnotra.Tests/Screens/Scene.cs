using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Presentation.Window;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Welnotra.Server;
using static Welnotra.Tests.SceneHelpers;

namespace Welnotra.Tests.Screens
{
    /// <summary>The objects that these scenes share, built as a scene file holds them.</summary>
    internal static class Scene
    {
        public static GameObject Go(string name = "Object") => new GameObject(name, typeof(RectTransform));

        public static Button Button(GameObject parent = null) => Add<Button>(parent);

        /// <summary>The backend stand-in, with the program's server object signed in to a new account.</summary>
        public static BackendServer SignIn()
        {
            var backend = new BackendServer().Start();
            UnityWebRequest.BackendUrl = backend.BaseUrl;
            Add<CymasphereServer>(null);
            SceneHelpers.SignIn(backend, "ada", "secret");
            return backend;
        }

        /// <summary>CLogger with its toast logger, as the scene holds them.</summary>
        public static TMP_Text Toasts(out GameObject count, out TMP_Text countText)
        {
            var text = Add<TextMeshProUGUI>(null);
            countText = Add<TextMeshProUGUI>(null);
            count = countText.gameObject;
            var toasts = Add<ToastLogger>(null, "toastObject", text.gameObject, "toastValue", text,
                "toastCountObject", count, "toastCountText", countText);
            Add<CLogger>(null, "toastLogger", toasts);
            EngineLoop.RunFrame();
            return text;
        }

        /// <summary>The window manager with its background button.</summary>
        public static CWindowManager Windows()
        {
            var go = Go("Background");
            go.SetActive(false);
            go.AddComponent<Image>();
            var background = go.AddComponent<WindowBackground>();
            Set(background, "button", go.GetComponent<Button>());
            go.SetActive(true);
            return Add<CWindowManager>(null, "background", background);
        }
    }
}
