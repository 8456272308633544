using System;
using System.Collections.Generic;

/// <summary>
/// Random picks, shuffles and sorted adds on arrays and lists. Without a System.Random argument they
/// draw from UnityEngine.Random.
/// </summary>
public static class CollectionExtentions
{
    public static T RandomItem<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static T RandomItem<T>(this List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static void Shuffle<T>(this T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            (array[i], array[j]) = (array[j], array[i]);
        }
    }

    public static void Shuffle<T>(this T[] array, Random random)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            (array[i], array[j]) = (array[j], array[i]);
        }
    }

    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    /// <summary>
    /// Inserts item after every element not greater than it, so a list kept with AddSorted stays
    /// in ascending order.
    /// </summary>
    public static void AddSorted<T>(this List<T> list, T item) where T : IComparable<T>
    {
        int lo = 0;
        int hi = list.Count;
        while (lo < hi)
        {
            int middle = (lo + hi) / 2;
            if (list[middle].CompareTo(item) <= 0)
                lo = middle + 1;
            else
                hi = middle;
        }
        list.Insert(lo, item);
    }

    public static bool HasElements<T>(this T[] array)
    {
        return array != null && array.Length > 0;
    }
}
