// Stands in for UnityEngine.Object: the base of every engine object. A destroyed object compares
// equal to null and is false as a bool, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Equality treats a destroyed object as null, Destroy defers through EngineLoop, and
    /// DestroyNow acts on the kind of object it is given. Instantiate clones a whole GameObject
    /// tree in two passes: CloneTree first builds every copy and records original-to-copy pairs,
    /// and only then CopyFields copies values through Remap, so a reference to any object in the
    /// tree lands on its copy. LifeCycle finds message methods by reflection and caches each lookup
    /// per type and name, misses included.
    /// </summary>
    public class Object
    {
        private static int _nextId;
        private readonly int _id = System.Threading.Interlocked.Increment(ref _nextId);
        internal bool destroyed;
        private string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        public override string ToString() => $"{name} ({GetType().FullName})";

        public override int GetHashCode() => _id;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            var an = IsNull(a);
            var bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Destroys at the end of the current (or next) frame, or after t seconds.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go: go.DestroyGameObject(); break;
                // Destroying a Transform throws here, while Unity instead logs this message as an
                // error and leaves the Transform in place.
                case Transform tr: throw new InvalidOperationException("Can't destroy Transform component of '" + tr.name + "'");
                case Component c: c.gameObject.RemoveComponent(c); break;
                default:
                    if (obj is ScriptableObject so) LifeCycle.Call(so, "OnDisable");
                    if (obj is ScriptableObject so2) LifeCycle.Call(so2, "OnDestroy");
                    obj.destroyed = true;
                    break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>Components on active objects (or any object when includeInactive) of type T.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (var go in EngineLoop.gameObjects.ToArray())
            {
                if (go.destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go.components)
                    if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        // Copies an object: a GameObject with its children and components, or a component's whole
        // GameObject. Fields are copied shallowly; references into the copied hierarchy point at
        // the copies, and events get their own listener lists.
        private static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = LifeCycle.Create<ScriptableObject>(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                LifeCycle.Call(copy, "Awake");
                LifeCycle.Call(copy, "OnEnable");
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            root.transform.SetParentSilently(parent);
            root.ActivateTree();
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.activeSelfValue = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var cc = copy.AttachRaw(c.GetType());
                map[c] = cc;
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.SetParentSilently(copy.transform);
            return copy;
        }

        private static readonly HashSet<Type> EngineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).enabledValue = fb.enabledValue;
            if (from is Transform ft) ((Transform)to).CopyLocal(ft);
            for (var t = from.GetType(); t != null && !EngineBases.Contains(t); t = t.BaseType)
            {
                if (t == typeof(ScriptableObject)) break;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!IsProjectType(t) || SerializedFields.IsSerialized(f))
                        f.SetValue(to, Remap(f.GetValue(from), map));
            }
        }

        // The engine copies the serialized fields of the project's components (the rest keep the
        // values their constructor gave); the engine's and packages' own components are copied whole.
        private static bool IsProjectType(Type t)
        {
            var assembly = t.Assembly.GetName().Name;
            return assembly.StartsWith("GalvetixWelnotra") || assembly == "Juce4Unity" || assembly == "Part";
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return !ReferenceEquals(o, null) && map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e: return e.Copy();
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    var arr = (Array)a.Clone();
                    for (var i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>)
                                  && typeof(Object).IsAssignableFrom(l.GetType().GetGenericArguments()[0]):
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(Remap(item, map));
                    return list;
                // Any other reference value, such as a serializable plain class or a List of
                // non-Object items, is shared between original and clone in this stub, while
                // Unity's Instantiate serializes it and gives the clone its own copy.
                default: return value;
            }
        }
    }

    // Finds and calls the engine's message methods (Awake, Start, Update...) by name.
    internal static class LifeCycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            lock (Methods)
            {
                if (Methods.TryGetValue((type, name), out var found)) return found;
                MethodInfo m = null;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return Methods[(type, name)] = m;
            }
        }

        /// <summary>
        /// Makes an object as the engine does, without constructor arguments: uninitialized, then the
        /// parameterless constructor of the type, or of its nearest base that has one.
        /// </summary>
        internal static T Create<T>(Type type)
        {
            var obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            ConstructorInfo constructor = null;
            for (var t = type; constructor == null; t = t.BaseType)
                constructor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            constructor.Invoke(obj, null);
            return (T)obj;
        }

        /// <summary>Calls the method if the type has it; an exception is logged, as the engine does.</summary>
        internal static object Call(object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
