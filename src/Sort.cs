using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-place quicksorts of the part of a list from lo to hi (both inclusive), by x ascending.
/// </summary>
public static class Sort
{
    /// <summary>
    /// Transforms, covers or other components, by their object's x.
    /// </summary>
    public static void Components<T>(List<T> list, int lo, int hi) where T : Component
    {
        QuickSort(list, lo, hi, component => component.transform.position.x);
    }

    /// <summary>
    /// SquadEngineer's traps, by their xPos.
    /// </summary>
    public static void TrapsToDisable(List<TrapToDisable> list, int lo, int hi)
    {
        QuickSort(list, lo, hi, trap => trap.xPos);
    }

    private static void QuickSort<T>(List<T> list, int lo, int hi, Func<T, float> key)
    {
        while (lo < hi)
        {
            int p = Partition(list, lo, hi, key);
            // The smaller side recurses, the larger one loops, so the stack stays shallow.
            if (p - lo < hi - p)
            {
                QuickSort(list, lo, p - 1, key);
                lo = p + 1;
            }
            else
            {
                QuickSort(list, p + 1, hi, key);
                hi = p - 1;
            }
        }
    }

    private static int Partition<T>(List<T> list, int lo, int hi, Func<T, float> key)
    {
        int middle = lo + (hi - lo) / 2;
        (list[middle], list[hi]) = (list[hi], list[middle]);
        float pivot = key(list[hi]);
        int i = lo;
        for (int j = lo; j < hi; j++)
        {
            if (key(list[j]) < pivot)
            {
                (list[i], list[j]) = (list[j], list[i]);
                i++;
            }
        }
        (list[i], list[hi]) = (list[hi], list[i]);
        return i;
    }
}
