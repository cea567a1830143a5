/*
 * Builds components and assets the way loading a scene would leave them. Set and Get reach a field
 * by name through Field, which walks from the runtime type up its base types. Deserialize hands
 * the target to Fill, which asks Empty for a value for each serialized field still null. Empty
 * calls Fill again on each plain serializable object it creates, one depth deeper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Inspector data as a scene or prefab holds it: serialized fields set by name whatever their access, and the empty
/// lists, arrays, strings and plain serializable objects that Unity's deserializer leaves where nothing was set.
/// </summary>
public static class Inspector
{
    /// <summary>
    /// DeclaredOnly limits each lookup to one type, so Field and Fill walk BaseType themselves.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// Returns the target so several Set calls can chain; an unknown name throws
    /// MissingFieldException from Field.
    /// </summary>
    public static T Set<T>(this T target, string field, object value) where T : class
    {
        Field(target.GetType(), field).SetValue(target, value);
        return target;
    }

    public static object Get(object target, string field) => Field(target.GetType(), field).GetValue(target);

    /// <summary>
    /// Fills the serialized fields still null on a component or asset, as deserializing a scene would.
    /// </summary>
    public static T Deserialize<T>(T target) where T : Object
    {
        // Odin-serialized types also get empty instances of any creatable collection, not only
        // List<T>.
        Fill(target, target is SerializedMonoBehaviour || target is SerializedScriptableObject, 0);
        return target;
    }

    private static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo info = t.GetField(name, Fields);
            if (info != null)
            {
                return info;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }

    private static void Fill(object target, bool odin, int depth)
    {
        // Stops at the first type from the UnityEngine assembly, so fields of MonoBehaviour,
        // ScriptableObject and their bases are left alone.
        for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                // A field must be public or [SerializeField], must not be [NonSerialized], and
                // must not be readonly; a field already holding a value keeps it.
                bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly;
                if (!serialized || f.GetValue(target) != null)
                {
                    continue;
                }
                object value = Empty(f.FieldType, odin, depth);
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }
    }

    private static object Empty(Type type, bool odin, int depth)
    {
        if (type == typeof(string))
        {
            return "";
        }
        if (type.IsArray)
        {
            return Array.CreateInstance(type.GetElementType(), 0);
        }
        // Strings and arrays are returned at any depth; past depth 6 other types get null, which
        // ends recursion through nested serializable classes.
        if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || depth > 6)
        {
            return null;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || odin && typeof(IEnumerable).IsAssignableFrom(type))
        {
            return Activator.CreateInstance(type);
        }
        if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
        {
            object value = Activator.CreateInstance(type);
            Fill(value, odin, depth + 1);
            return value;
        }
        return null;
    }
}
