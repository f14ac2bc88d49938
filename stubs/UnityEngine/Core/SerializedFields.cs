// Stands in for what the engine's deserializer leaves in a component's serialized fields (public
// or [SerializeField]): events, strings, arrays and lists are never null, but empty.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Fill replaces each null serialized field, in the type and its bases below MonoBehaviour,
    /// with an empty string, an empty one-dimensional array, or a new event or generic list.
    /// </summary>
    internal static class SerializedFields
    {
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        internal static void Fill(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    var type = f.FieldType;
                    if (type == typeof(string)) f.SetValue(target, "");
                    else if (type.IsArray && type.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    else if ((typeof(Events.UnityEventBase).IsAssignableFrom(type) || typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
                             && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(target, Activator.CreateInstance(type));
                }
        }
    }
}
