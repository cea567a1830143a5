/*
 * Runs a value through a chain of Func<T,T> transforms, each taking the previous one's output,
 * ordered by descending integer priority. While Invoke is running, Add and Remove calls are queued
 * rather than applied, so the list is not changed during Aggregate's enumeration. After the pass,
 * queued removals are applied first and then queued additions. The + and - operators change the
 * converter they are given and return that same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PriorityConverter<T>
{
    private List<(int, Func<T, T>)> funcList = new List<(int, Func<T, T>)>();
    private List<(int, Func<T, T>)> addList = new List<(int, Func<T, T>)>();
    private List<(int, Func<T, T>)> removeList = new List<(int, Func<T, T>)>();
    private bool locked = false;
    public T Invoke(T value)
    {
        locked = true;

        T currentValue = funcList.Aggregate(value, (current, func) => func.Item2(current));

        locked = false;

        // Removals run before additions, so an entry that is both removed and re-added during one
        // pass ends up in the list.
        foreach ((int, Func<T, T>) item in removeList)
        {
            funcList.Remove(item);
        }
        removeList.Clear();

        foreach ((int, Func<T, T>) item in addList)
        {
            Add(item);
        }
        addList.Clear();

        return currentValue;
    }

    public static PriorityConverter<T> operator +(PriorityConverter<T> a, (int, Func<T, T>) b)
    {
        a.Add(b);
        return a;
    }
    public static PriorityConverter<T> operator +(PriorityConverter<T> a, Func<T, T> b)
    {
        // A function without a priority gets int.MaxValue, so it is placed ahead of every
        // prioritized entry and runs first.
        a.Add((int.MaxValue, b));
        return a;
    }
    public static PriorityConverter<T> operator -(PriorityConverter<T> a, (int, Func<T, T>) b)
    {
        a.Remove(b);
        return a;
    }
    public static PriorityConverter<T> operator -(PriorityConverter<T> a, Func<T, T> b)
    {
        // Removal compares the whole tuple, so a function added with an explicit priority must be
        // removed with that same priority.
        a.Remove((int.MaxValue, b));
        return a;
    }

    private void Add((int, Func<T, T>) entry)
    {
        if (locked == true)
        {
            addList.Add(entry);
            return;
        }

        int index = 0;
        // Skips every entry whose priority is greater than or equal to the new one, so equal
        // priorities keep insertion order: [5,3,3] plus 3 inserts at index 3.
        while (index < funcList.Count)
        {
            if (funcList[index].Item1 < entry.Item1)
            {
                break;
            }
            index += 1;
        }

        funcList.Insert(index, entry);
    }

    private void Remove((int, Func<T, T>) entry)
    {
        if (locked == true)
        {
            removeList.Add(entry);
            return;
        }

        funcList.Remove(entry);
    }
}
