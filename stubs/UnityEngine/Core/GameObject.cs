// Stands in for UnityEngine.GameObject: holds components and children, runs their Awake and
// OnEnable when added to an active object, and their OnDisable/OnDestroy when deactivated or destroyed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform)) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            AttachRaw(transformType);
            EngineLoop.gameObjects.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>The active scene; objects kept with DontDestroyOnLoad are in their own scene.</summary>
        public SceneManagement.Scene scene => transform.root.gameObject.dontDestroyOnLoad
            ? new SceneManagement.Scene("DontDestroyOnLoad")
            : SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            var before = SnapshotActive();
            activeSelfValue = value;
            ApplyActiveChanges(before);
        }

        // Active state of every object under this one, to find which ones change with an edit.
        internal Dictionary<GameObject, bool> SnapshotActive()
        {
            var map = new Dictionary<GameObject, bool>();
            foreach (var go in Tree()) map[go] = go.activeInHierarchy;
            return map;
        }

        internal void ApplyActiveChanges(Dictionary<GameObject, bool> before)
        {
            foreach (var pair in before)
            {
                var go = pair.Key;
                if (go.destroyed || go.activeInHierarchy == pair.Value) continue;
                if (go.activeInHierarchy) go.ActivateSelf();
                else
                    foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (b.awoken && b.enabledValue) LifeCycle.Call(b, "OnDisable");
                        b.StopAllCoroutines();
                    }
            }
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToArray())
            foreach (var go in child.gameObject.Tree())
                yield return go;
        }

        /// <summary>Runs Awake and OnEnable on every object of this tree that is active.</summary>
        internal void ActivateTree()
        {
            foreach (var go in Tree().ToArray())
                if (go.activeInHierarchy) go.ActivateSelf();
        }

        private void ActivateSelf()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) b.Activate();
        }

        internal Component AttachRaw(Type type)
        {
            var c = LifeCycle.Create<Component>(type);
            c.gameObjectValue = this;
            SerializedFields.Fill(c);
            if (c is Transform t)
            {
                // In this stub, adding a plain Transform where one already exists replaces it.
                // Unity keeps a single Transform and swaps it only for a RectTransform.
                if (transform != null)
                {
                    t.TakeOver(transform);
                    components[components.IndexOf(transform)] = t;
                }
                else components.Insert(0, t);
                transform = t;
            }
            else components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var c = AttachRaw(componentType);
            if (c is MonoBehaviour b && activeInHierarchy) b.Activate();
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.awoken && b.enabledValue && activeInHierarchy) LifeCycle.Call(b, "OnDisable");
                if (b.awoken) LifeCycle.Call(b, "OnDestroy");
                b.StopAllCoroutines();
                EngineLoop.behaviours.Remove(b);
            }
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyGameObject()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyGameObject();
            var wasActive = activeInHierarchy;
            foreach (var c in components.ToArray())
            {
                if (c is not MonoBehaviour b) continue;
                if (b.awoken && b.enabledValue && wasActive) LifeCycle.Call(b, "OnDisable");
            }
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour b && b.awoken) LifeCycle.Call(b, "OnDestroy");
            }
            foreach (var c in components.ToArray())
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
                if (c is MonoBehaviour mb) EngineLoop.behaviours.Remove(mb);
                c.destroyed = true;
            }
            transform.SetParentSilently(null);
            destroyed = true;
            EngineLoop.gameObjects.Remove(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }
    }
}
