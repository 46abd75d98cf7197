/*
 * Binary min-heap over reference-type search nodes that keeps each item's array position in a
 * NodeData entry from a dictionary supplied by the caller, ordering by fCost and then hCost. Add
 * and UpdateItem sift toward the root. RemoveFirst returns the smallest item and sifts the moved
 * last item down, and Swap keeps array slots and stored indices in step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CustomHeap<T> where T : class {
    public int Count;
    private T[] items;
    /// <summary>
    /// Every item added must already have an entry here; the heap writes index into it but never
    /// creates or removes entries.
    /// </summary>
    private readonly Dictionary<T, NodeData<T>> nodeDatas;

    public CustomHeap(int maxHeapSize, Dictionary<T, NodeData<T>> nodeDatas) {
        items = new T[maxHeapSize];
        this.nodeDatas = nodeDatas;
    }

    [MethodImpl(256)]
    public void ResetHeap() {
        // Only the count resets; old array slots and stored indices stay until they are
        // overwritten.
        Count = 0;
    }

    [MethodImpl(256)]
    public void Add(T item) {
        nodeDatas[item].index = Count;
        items[Count] = item;
        SortUp(item);
        Count++;

        // Growth happens as soon as the array is full, so the next Add always has a free slot.
        if (Count >= items.Length) {
            Array.Resize(ref items, items.Length * 2);
        }
    }

    [MethodImpl(256)]
    public T RemoveFirst() {
        // Expects a non-empty heap; the last item takes the root before sifting down.
        var firstItem = items[0];
        Count--;
        items[0] = items[Count];
        nodeDatas[items[0]].index = 0;
        SortDown(items[0]);

        return firstItem;
    }

    [MethodImpl(256)]
    public void UpdateItem(T item) {
        // Only sifts up, so it suits a cost that has dropped, not one that has risen.
        SortUp(item);
    }

    [MethodImpl(256)]
    private void SortDown(T item) {
        while (true) {
            var childIndexLeft = nodeDatas[item].index * 2 + 1;
            var childIndexRight = childIndexLeft + 1;

            if (childIndexLeft >= Count) break; // It's at the bottom already

            var swapIndex = childIndexLeft;

            //Check if the item has a second child
            if (childIndexRight < Count) {
                if (CompareItemTo(items[childIndexLeft], items[childIndexRight]) > 0) {
                    swapIndex = childIndexRight;
                }
            }

            if (CompareItemTo(item, items[swapIndex]) > 0) {
                Swap(item, items[swapIndex]);
            }
            else {
                break; // Its in the right place already
            }
        }
    }

    [MethodImpl(256)]
    public int CompareItemTo(T current, T other) {
        int compare;
        try {
            var currentNodeData = nodeDatas[current];
            var otherNodeData = nodeDatas[other];
            compare = currentNodeData.fCost;
            compare = compare.CompareTo(otherNodeData.fCost);
            // Ties on fCost go to the lower hCost: fCost 30 and 30 with hCost 10 and 14 gives -1,
            // so the first ranks first. A failed lookup is logged and treated as equal.
            if (compare == 0) {
                compare = currentNodeData.hCost.CompareTo(otherNodeData.hCost);
            }
        }
        catch (Exception e) {
            Debug.LogError("Exception in compare to: " + e.StackTrace);

            compare = 0;
        }

        return compare;
    }

    [MethodImpl(256)]
    private void SortUp(T item) {
        while (true) {
            // At the root, (0 - 1) / 2 is 0 in C# integer division, so the item compares to
            // itself, gets 0 and the loop ends.
            var parentItem = items[(nodeDatas[item].index - 1) / 2];

            if (CompareItemTo(item, parentItem) < 0) {
                Swap(item, parentItem);
            }
            else {
                break;
            }
        }
    }

    [MethodImpl(256)]
    private void Swap(T itemA, T itemB) {
        var aNodeData = nodeDatas[itemA];
        var bNodeData = nodeDatas[itemB];

        items[aNodeData.index] = itemB;
        items[bNodeData.index] = itemA;
        (aNodeData.index, bNodeData.index) = (bNodeData.index, aNodeData.index);
    }
}
