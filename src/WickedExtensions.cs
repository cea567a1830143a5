/*
 * Collects independent extension helpers: random and clamped picks from sequences, list pop and
 * last, component lookup with a parent and child fallback, delay coroutines, lenient integer
 * parsing, alpha setting, and Json.NET helpers. The Json.NET helpers include a converter that
 * writes public fields under names with a lowercase first letter. IsEmpty and SafeIndex are reused
 * by the other helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sirenix.OdinInspector;


using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public static class WickedExtensions
{
    /// <summary>
    /// Throws on null and returns default on empty input. A List is used directly while other
    /// sequences are copied, and the exclusive upper bound of the integer Range keeps the index
    /// valid.
    /// </summary>
    public static T Random<T>(this IEnumerable<T> enumerable)
    {
        if (enumerable == null) throw new ArgumentNullException("enumerable");

        var list = enumerable as List<T> ?? enumerable.ToList();
        return list.IsEmpty() ? default :  list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Returns the last element through the clamped overload.
    /// </summary>
    public static T SafeIndex<T>(this IEnumerable<T> enumerable)
    {
        return enumerable.SafeIndex(enumerable.Count() - 1);
    }

    /// <summary>
    /// Empty input also throws ArgumentNullException. The index is clamped: with 3 items, 5 reads
    /// index 2 and -1 reads index 0.
    /// </summary>
    public static T SafeIndex<T>(this IEnumerable<T> enumerable, int index)
    {
        if (enumerable == null || enumerable.IsEmpty())
            throw new ArgumentNullException("enumerable");

        var list = enumerable.ToList();
        var safeindex = Mathf.Min(enumerable.Count() - 1, (index > 0 ? index : 0));
        
        return list[safeindex];
    }

    public static bool IsEmpty<T>(this IEnumerable<T> enumerable) => enumerable.Count() == 0;

    /// <summary>
    /// Removes and returns the final element; an empty list yields default instead of throwing.
    /// </summary>
    public static T Pop<T>(this List<T> list)
    {
        if (list == null) throw new ArgumentNullException("list");
        if (list.IsEmpty()) return default;

        var result = list[list.Count() - 1];
        list.RemoveAt(list.Count() - 1);
        
        return result;
    }
        

    public static T Last<T>(this List<T> list)
    {
        return list.IsEmpty() ? default : list.ToList()[list.Count() - 1];
    }

    public static T GetComponentPlugged<T>(this GameObject gameObject) where T : Component
    {
        var component = gameObject.GetComponent<T>();
        
        // Unity's bool conversion treats a destroyed component as missing, which triggers the
        // parent and child search.
        if (!component || component.Equals(null))
        {
            component = gameObject.GetComponentInParent<T>() ?? gameObject.GetComponentInChildren<T>();
        }

        return component;
    }
    
    /// <summary>
    /// Must be run with StartCoroutine. With frames set to 0, the action runs on the first step
    /// without waiting.
    /// </summary>
    public static IEnumerator Wait1Frame(System.Action action, int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        
        action.Invoke();
    }
    
    public static IEnumerator WaitEndFrame(System.Action action)
    {
        yield return new WaitForEndOfFrame();
        
        action.Invoke();
    }
    
    public static IEnumerator WaitXSeconds(System.Action action, float time = 1f)
    {
        yield return new WaitForSeconds(time);
        
        action.Invoke();
    }
    
    /// <summary>
    /// Yields every frame while the function returns true and finishes on its first false.
    /// </summary>
    public static IEnumerator WaitBool(System.Func<bool> WaitingBoolFunc)
    {
        while (WaitingBoolFunc.Invoke())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Treats null, JSON null, undefined, empty arrays, empty objects and empty strings as empty.
    /// </summary>
    public static bool IsNullOrEmpty(this JToken token)
    {
        return (token == null) ||
               (token.Type == JTokenType.Array && !token.HasValues) ||
               (token.Type == JTokenType.Object && !token.HasValues) ||
               (token.Type == JTokenType.String && token.ToString() == String.Empty) ||
               (token.Type == JTokenType.Null) ||
               (token.Type == JTokenType.Undefined);
    }

    /// <summary>
    /// Returns the default when parsing fails, so "abc" or null gives 0 unless another default is
    /// passed.
    /// </summary>
    public static int ParseDeafult(this string toParse, int deafultResult = 0)
    {
        if(Int32.TryParse(toParse, out var result))
            return result;
        else
            return deafultResult;
    }

    public static long ParseDeafultLong(this string toParse, long deafultResult = 0)
    {
        if (Int64.TryParse(toParse, out var result))
            return result;
        else
            return deafultResult;
    }

    public static IEnumerable<T> GetEnumValues<T>()
    {
        return (T[]) Enum.GetValues(typeof(T));
    }

    /// <summary>
    /// Color is a struct, so it is copied, changed and assigned back so the renderer sees the
    /// change.
    /// </summary>
    public static void SetAlpha(this SpriteRenderer spriteRenderer, float alpha)
    {
        var color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }

    public static void SetAlpha(this Image image, float alpha)
    {
        var color = image.color;
        color.a = alpha;
        image.color = color;
    }

    public class CamelCaseFieldsOnlyConverter<T> : JsonConverter<T>
    {
        public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
        {
            JObject jsonObject = new JObject();

            // Only public instance fields are written, each under a name with a lowercase first
            // letter, so MaxHealth becomes maxHealth; null fields become JSON null.
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                string camelCaseFieldName = char.ToLowerInvariant(field.Name[0]) + field.Name.Substring(1);
                object fieldValue = field.GetValue(value);
                jsonObject[camelCaseFieldName] = fieldValue != null ? JToken.FromObject(fieldValue, serializer) : JValue.CreateNull();
            }

            jsonObject.WriteTo(writer);
        }

        public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<T>(reader);
        }
    }

    /// <summary>
    /// A missing key or JSON null returns the default; any other value is converted with ToObject.
    /// </summary>
    public static T GetValueOrDefault<T>(this JObject obj, string key, T defaultValue = default)
    {
        if (!obj.TryGetValue(key, out var token) || token.Type == JTokenType.Null)
        {
            return defaultValue;
        }
        return token.ToObject<T>();
    }
}
