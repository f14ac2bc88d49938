using System;
using System.Reflection;
using System.Threading;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Presentation.Window;
using Juce4Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Welnotra.Server;

namespace Welnotra.Tests.Later
{
    /// <summary>
    /// Builds scene objects as a scene file holds them (serialized fields set before Awake) and
    /// drives them as the engine and the user do.
    /// </summary>
    internal static class Scene
    {
        /// <summary>A new start: engine, main-thread dispatcher, databases and services.</summary>
        public static void Begin()
        {
            App.AppServices.Register();
            EngineLoop.RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, typeof(ThreadManager).Assembly);
        }

        /// <summary>An object holding T under parent (or at the root), its fields set before it wakes.</summary>
        public static T Add<T>(GameObject parent, params object[] fields) where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent.transform);
            var c = go.GetComponent<T>() ?? go.AddComponent<T>();
            for (var i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
            go.SetActive(true);
            return c;
        }

        public static void Set(object target, string name, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static GameObject Go(string name = "Object") => new GameObject(name, typeof(RectTransform));

        public static Button Button(GameObject parent = null) => Add<Button>(parent);

        public static void Click(Selectable s) =>
            ((IPointerClickHandler)s).OnPointerClick(new PointerEventData());

        /// <summary>Frames with small sleeps, for the web requests that finish on other threads, until the condition holds.</summary>
        public static bool Until(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                EngineLoop.RunFrame();
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>The backend stand-in, with the program's server object signed in to a new account.</summary>
        public static BackendServer SignIn(out CymasphereServer cymasphere)
        {
            var backend = new BackendServer().Start();
            UnityWebRequest.BackendUrl = backend.BaseUrl;
            var server = cymasphere = Add<CymasphereServer>(null);
            var done = false;
            server.Register("ada@example.com", "ada", "secret", false)
                .Then(() => server.Login("ada", "secret"))
                .Then(() => done = true);
            Assert(Until(() => done), "signed in");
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

        private static void Assert(bool condition, string what)
        {
            if (!condition) throw new TimeoutException("Not " + what);
        }
    }
}
