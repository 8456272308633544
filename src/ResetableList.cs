/*
 * Fixed-capacity list over a pool of items created up front. Adding hands out the next pooled item
 * instead of allocating, and removal resets the removed item and keeps it in the array past Count.
 * Count marks how many leading slots are live, and the capacity never grows.
 */
using System;
using System.Collections.Generic;

public class ResetableList<T> where T : IResetable, new()
{
    private int currentSize;
    private T[] items;

    public int Count => currentSize;

    /// <summary>
    /// Every slot is filled with a new T at once, so later adds never allocate.
    /// </summary>
    public ResetableList(int initalSize)
    {
        items = new T[initalSize];
        
        for (int i = 0; i < initalSize; i++)
        {
            items[i] = new T();
        }
    }

    public T this[int index] 
    {
        get
        {
            if (index >= Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return items[index];
        }
    }

    /// <summary>
    /// Returns the pooled item at position Count as it is, without calling Reset; returns false and
    /// default when full.
    /// </summary>
    public bool TryAddNewItem(out T item)
    {
        item = default;

        if (currentSize == items.Length)
        {
            return false;
        }

        item = items[currentSize];
        currentSize++;

        return true;
    }

    /// <summary>
    /// When full, hands back the last live item unchanged, and Count stays the same.
    /// </summary>
    public T AddNewItemOrReplaceLast()
    {
        if (TryAddNewItem(out T item))
        {
            return item;
        }
        else
        {
            item = items[currentSize - 1];
            return item;
        }
    }

    /// <summary>
    /// Shifts later items left, parks the removed item in the freed end slot and resets it.
    /// Example: removing index 0 from [a,b,c] gives [b,c,a] with Count 2, and a is reset.
    /// </summary>
    public void RemoveAt(int index)
    {
        if ((uint)index >= (uint)currentSize)
        {
            throw new ArgumentOutOfRangeException();
        }

        T item = items[index];
        currentSize--;

        if (index < currentSize)
        {
            Array.Copy(items, index + 1, items, index, currentSize - index);
        }

        items[currentSize] = item;
        item.Reset();
    }

    /// <summary>
    /// Takes the first unused item, or the last live one when full, moves it to index and resets
    /// it. Full example [a,b,c], insert at 1: the item is c, the shift gives [a,b,b], then [a,c,b];
    /// Count stays 3 and the old last entry leaves the list. Inserting at Count when full replaces
    /// the last item.
    /// </summary>
    public void Insert(int index, out T item)
    {
        if ((uint)index > (uint)currentSize)
        {
            throw new ArgumentOutOfRangeException();
        }

        int numberForSwap = 0;
        
        if (currentSize == items.Length)
        {
            numberForSwap = -1;

            if (index == currentSize)
            {
                index--;
            }
        }

        item = items[currentSize + numberForSwap];

        if (index < currentSize)
        {
            Array.Copy(items, index, items, index + 1, currentSize - index + numberForSwap);
        }

        items[index] = item;

        if (currentSize != items.Length)
        {
            currentSize++;
        }

        item.Reset();
    }

    /// <summary>
    /// Searches only within the live Count, and the live items must already be sorted for the
    /// comparer.
    /// </summary>
    public int BinarySearch(int index, int count, T item, IComparer<T> comparer)
    {
        if (index < 0 || count < 0 || currentSize - index < count)
        {
            throw new ArgumentOutOfRangeException();
        }
        return Array.BinarySearch(items, index, count, item, comparer);
    }

    public int BinarySearch(T item)
    {
        return BinarySearch(0, currentSize, item, null);
    }

    public int BinarySearch(T item, IComparer<T> comparer)
    {
        return BinarySearch(0, currentSize, item, comparer);
    }
}
