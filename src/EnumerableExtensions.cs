using System;
using System.Collections.Generic;

public static class EnumerableExtensions
{
    /// <summary>
    /// ForEach for sets and arrays; lists keep their own List.ForEach.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
    {
        set.UnionWith(items);
    }

    /// <summary>
    /// Cuts the list to length, or pads it with default values up to it.
    /// </summary>
    public static void SetLength<T>(this List<T> list, int length)
    {
        if (list.Count > length) list.RemoveRange(length, list.Count - length);
        while (list.Count < length) list.Add(default);
    }
}
