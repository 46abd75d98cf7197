/*
 * Generic binary min-heap whose items record their own array position in HeapIndex and order
 * themselves through CompareItemTo, with the array doubling as it fills. Besides add,
 * remove-smallest and sift-up updates, it can insert an item at the front and rebuild order, peek
 * at raw slots, pop several items in order and copy its contents. HeapItemWrapper lets any value
 * be queued by a key read through a delegate at each comparison.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class Heap<T> where T : IHeapItem<T> {
    public T[] items;
    public int Count;

    public Heap(int maxHeapSize) {
        items = new T[maxHeapSize];
    }

    [MethodImpl(256)]
    public void Clear() {
        Count = 0;
    }

    [MethodImpl(256)]
    public void Add(T item) {
        item.HeapIndex = Count;
        // The index is bounded by the last slot through Utils.ClampMax; the resize below keeps
        // Count under the array length after every Add.
        items[Utils.ClampMax(Count, items.Length - 1)] = item;
        SortUp(item);
        Count++;

        if (Count >= items.Length) {
            Array.Resize(ref items, items.Length * 2);
        }
    }

    [MethodImpl(256)]
    public void AddFirst(T item) {
        Count++;
        if (Count >= items.Length) {
            Array.Resize(ref items, items.Length * 2);
        }

        var max = items.Length - 1;
        // Shifts each item one slot toward the end, working from the back so nothing is
        // overwritten, and updates HeapIndex to match.
        for (var i = Count - 2; i >= 0; i--) {
            items[Utils.ClampMax(i + 1, max)] = items[i];
            items[i + 1].HeapIndex = i + 1;
        }

        item.HeapIndex = 0;
        items[0] = item;
        SortUp(item);

        // The shift moves items to new parents, so heap order is rebuilt bottom-up.
        for (var i = Count / 2 - 1; i >= 0; i--) {
            SortDown(items[i]);
        }
    }

    [MethodImpl(256)]
    public T RemoveFirst() {
        // Expects a non-empty heap; the last item moves to the root and sinks to its place.
        var firstItem = items[0];
        Count--;
        items[0] = items[Count];
        items[0].HeapIndex = 0;
        SortDown(items[0]);

        return firstItem;
    }


    [MethodImpl(256)]
    public bool TryPeakAtIndex(int index, out T item) {
        // Slots are in heap order, so only index 0 is sure to hold the smallest item.
        if (index < Count) {
            item = items[index];
            return true;
        }

        item = default;
        return false;
    }

    [MethodImpl(256)]
    public void UpdateItem(T item) {
        SortUp(item);
    }

    [MethodImpl(256)]
    public bool Contains(T item) {
        // A removed item keeps its last HeapIndex, so the slot is checked to still hold this exact
        // item.
        if (item.HeapIndex >= Count) {
            return false;
        }

        return Equals(items[item.HeapIndex], item);
    }

    [MethodImpl(256)]
    private void SortDown(T item) {
        while (true) {
            var childIndexLeft = item.HeapIndex * 2 + 1;
            var childIndexRight = childIndexLeft + 1;

            if (childIndexLeft >= Count) {
                break;
            }

            var swapIndex = childIndexLeft;

            // Ties pick the left child.
            if (childIndexRight < Count && items[childIndexLeft].CompareItemTo(items[childIndexRight]) > 0) {
                swapIndex = childIndexRight;
            }

            if (item.CompareItemTo(items[swapIndex]) > 0) {
                Swap(item, items[swapIndex]);
            }
            else {
                break;
            }
        }
    }

    [MethodImpl(256)]
    private void SortUp(T item) {
        while (true) {
            var parentIndex = (item.HeapIndex - 1) / 2;

            if (parentIndex >= items.Length) {
                break;
            }

            var parentItem = items[parentIndex];

            if (item.CompareItemTo(parentItem) < 0) {
                Swap(item, parentItem);
            }
            else {
                break;
            }
        }
    }

    [MethodImpl(256)]
    private void Swap(T itemA, T itemB) {
        // An index outside the array leaves both items untouched.
        if (itemA.HeapIndex >= items.Length || itemB.HeapIndex >= items.Length) return;
        items[itemA.HeapIndex] = itemB;
        items[itemB.HeapIndex] = itemA;
        (itemA.HeapIndex, itemB.HeapIndex) = (itemB.HeapIndex, itemA.HeapIndex);
    }

    [MethodImpl(256)]
    public T[] GetRange(int max) {
        // Destructive: the returned items leave the heap, smallest first, with the count set to
        // max bounded by Count through Utils.ClampMax.
        var newItems = new T[Utils.ClampMax(max, Count)];
        for (var i = 0; i < newItems.Length; i++) {
            newItems[i] = RemoveFirst();
        }

        return newItems;
    }

    [MethodImpl(256)]
    public List<T> ToList() {
        // Copies in heap order without removing anything.
        var collection = new List<T>(Count);

        for (var i = 0; i < Count; i++) {
            collection.Add(items[i]);
        }

        return collection;
    }
}

/// <summary>
/// The key comes from getValue at every comparison, so after it changes the wrapper must be
/// re-sorted, for example with UpdateItem when the value has dropped.
/// </summary>
public class HeapItemWrapper<T> : IHeapItem<HeapItemWrapper<T>> {
    public T item;
    public Func<int> getValue;

    public int HeapIndex { get; set; }

    [MethodImpl(256)]
    public int CompareItemTo(HeapItemWrapper<T> other) {
        return getValue().CompareTo(other.getValue());
    }
}
