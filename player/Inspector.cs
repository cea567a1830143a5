using System;
using System.Reflection;

/// <summary>
/// Sets a serialized field by name, whatever its access, as a scene or prefab would hold it.
/// </summary>
public static class Inspector
{
    public static T Set<T>(this T target, string field, object value) where T : class
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                info.SetValue(target, value);
                return target;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static object Get(object target, string field)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                return info.GetValue(target);
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
