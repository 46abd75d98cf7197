/*
 * Heap element that compares itself to peers and stores its own index in the heap.
 */
using UnityEngine;

public interface IHeapItem<T>
{
    int CompareItemTo(T other);
    int HeapIndex { get; set; }
}
