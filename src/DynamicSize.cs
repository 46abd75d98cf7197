using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

/// <summary>
/// A set-position array that has double the items it's current length for when new items are added.
/// Removing items may lead to the array shrinking its size by half of it's current array size.
/// </summary>
public class DynamicArray<T> where T : IComparable<T>
{
    public T[] array;
    public int Length;
    private readonly bool autoShrink;

    public DynamicArray(int startSize = 32, bool autoShrink = true)
    {
        // The backing array always has at least one slot, so TryExpand only grows when index is 1
        // or more and index * 2 is never zero.
        array = new T[Utils.ClampMin(startSize, 1)];
        Length = 0;
        this.autoShrink = autoShrink;
    }

    /// <summary>
    /// Returns the index of the added item
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int Add(T item)
    {
        // Grows before writing so that slot Length exists. For example, with a 32-slot array,
        // adding the 33rd item asks for index 32 and the array grows to 64.
        TryExpand(Length);
        array[Length] = item;
        Length++;
        return Length - 1;
    }

    /// <summary>
    /// NOTE: Auto increments Length
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddByIndex(int index, T item)
    {
        // Length goes up by one on every call, whatever index is given. Writing twice to the same
        // index still counts as two items.
        TryExpand(index);
        array[index] = item;
        Length++;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void TryExpand(int index)
    {
        // Grows to twice the requested index, not twice the current size. This keeps a far index
        // reachable in one step.
        if (index > array.Length - 1)
        {
            var newArray = new T[index * 2];
            array.CopyTo(newArray, 0);
            array = newArray;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddRange(DynamicArray<T> newItems)
    {
        for (int i = 0; i < newItems.Length; i++)
        {
            Add(newItems.array[i]);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddRange(T[] newItems)
    {
        for (int i = 0; i < newItems.Length; i++)
        {
            Add(newItems[i]);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Insert(int index, T item)
    {
        // Shifts items up one slot from the end, growing as needed, so the item at index and those
        // after it move right by one.
        TryExpand(Length);
        for (int i = Length; i > index; i--)
        {
            TryExpand(i);
            array[i] = array[i - 1];
        }
        array[index] = item;
        Length++;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Remove(T item)
    {
        if (Length == 0)
        {
            return;
        }

        // Uses CompareTo for equality, so only the first item comparing equal is removed. Null
        // slots are skipped.
        int index = -1;
        for (int i = 0; i < Length; i++)
        {
            if (array[i] != null && array[i].CompareTo(item) == 0)
            {
                index = i;
                break;
            }
        }
        if (index == -1)
        {
            return;
        }
        // The last item is moved into the removed slot, so item order is not kept. Any stored
        // index for the last item now points elsewhere.
        T temp = array[Length - 1];
        array[index] = temp;
        array[Length - 1] = default(T);
        Length--;

        if (autoShrink)
        {
            AttemptShrinkArray();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void RemoveAt(int index)
    {
        if (index >= Length)
            return;

        // Removes by value, so if an earlier item compares equal to this one, that earlier item is
        // removed instead.
        Remove(array[index]);
    }

    /// <summary>
    /// Does not care about sorted array order
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Remove(int index, bool overrideLength = false, int currentLength = 0)
    {
        if (Length == 0)
        {
            return;
        }

        // Clears the slot in place.
        array[index] = default(T);

        if (overrideLength)
        {
            // With overrideLength, the caller sets Length directly instead of decrementing it.
            Length = currentLength;
        }
        else
        {
            // The last item fills the cleared slot, so no gap stays below Length.
            array[index] = array[Length - 1];
            array[Length - 1] = default(T);
            Length--;
        }

        if (autoShrink)
        {
            AttemptShrinkArray();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T[] ToArray()
    {
        T[] newArray = new T[Length];
        Array.Copy(array, 0, newArray, 0, Length);
        return newArray;
    }

    public List<T> ToList()
    {
        var myList = new List<T>(Length);
        for (int i = 0; i < Length; i++)
        {
            myList.Add(array[i]);
        }
        return myList;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void AttemptShrinkArray()
    {
        // Halves only when well under half full. For example, a 32-slot array shrinks to 16 once
        // Length drops below 15. Only the first half of the slots is kept.
        if (Length < (array.Length / 2) - 1)
        {
            var smallerArray = new T[array.Length / 2];
            for (int i = 0; i < smallerArray.Length; i++)
            {
                smallerArray[i] = array[i];
            }
            array = smallerArray;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Contains(T other)
    {
        for (int i = 0; i < Length; i++)
        {
            if (array[i].CompareTo(other) == 0)
            {
                return true;
            }
        }
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T GetRandomItem()
    {
        // Picks from 0 to Length - 1. With Length 0, this reads slot 0 of the backing array.
        return array[Utils.RandomRangeI(0f, Length - 1)];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetRandomIndex()
    {
        // Returns 0 for an empty array instead of a negative index.
        if (Length <= 0)
        {
            return 0;
        }
        return Utils.RandomRangeI(0f, Length - 1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Clear()
    {
        // Old items stay in the backing array and are overwritten by later adds.
        Length = 0;
    }
}


/// <summary>
/// A set-position array that has double the items it's current length for when new items are added.
/// Only use when nothing will be removed from this array!
/// </summary>
public class DynamicNoRemoveArray<T>
{
    public T[] array;
    public int Length;

    public DynamicNoRemoveArray(int startSize)
    {
        // A start size of 0 is allowed. The first Add then creates a one-slot array.
        array = new T[startSize];
        Length = 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int Add(T arrayObject)
    {
        try
        {
            //If size is too small
            if (Length > array.Length - 1)
            {
                //If our current array size is 0
                if (array.Length == 0)
                {
                    array = new T[1];
                }
                else
                {
                    //Double our size and copy to a new array
                    var newArray = new T[array.Length * 2];
                    array.CopyTo(newArray, 0);
                    array = newArray;
                }
            }

            //Add our new object to the array
            array[Length] = arrayObject;

            //Then return the index so we can store it separately
            return Length;
        }
        finally
        {
            // Runs after the return value is taken, so the returned index is the slot just written
            // and Length ends one higher.
            Length++;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddRange(DynamicNoRemoveArray<T> arrayObjects)
    {
        for (int i = 0; i < arrayObjects.Length; i++)
        {
            Add(arrayObjects.array[i]);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddRange(T[] arrayObjects)
    {
        for (int i = 0; i < arrayObjects.Length; i++)
        {
            Add(arrayObjects[i]);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddRange(List<T> arrayObjects)
    {
        for (int i = 0; i < arrayObjects.Count; i++)
        {
            Add(arrayObjects[i]);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T[] ToArray()
    {
        T[] newArray = new T[Length];
        for (int i = 0; i < newArray.Length; i++)
        {
            newArray[i] = array[i];
        }
        return newArray;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T GetRandomItem()
    {
        // With Length 0, this reads slot 0 of the backing array.
        return array[Utils.RandomRangeI(0f, Length - 1)];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetRandomIndex()
    {
        return Utils.RandomRangeI(0f, Length - 1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Clear()
    {
        Length = 0;
    }
}


/// <summary>
/// CAN ONLY BE USED WITH CLASS TYPES THAT FOLLOW THE IINDEXABLE INTERFACE
/// </summary>
public class DynamicSimpleArray<T> where T : IIndexable
{
    public T[] array;
    public int Length;
    private readonly Guid arrayID;

    public DynamicSimpleArray(int startSize)
    {
        array = new T[startSize];
        // Each array gets its own id, so wrappers can be matched to the array that issued them.
        arrayID = System.Guid.NewGuid();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IndexWrapper Add(T item)
    {
        //If size is too small
        if (Length >= array.Length - 1)
        {
            //Double our size and copy to a new array
            var newArray = new T[array.Length * 2];
            array.CopyTo(newArray, 0);
            array = newArray;
        }

        //Add our new item to the array
        array[Length] = item;

        try
        {
            // The wrapper holds the slot index before Length is incremented in the finally block.
            return new IndexWrapper() { Index = Length, ArrayID = arrayID }; 
        }
        finally
        {
            Length++;
        }    
    }

    /// <summary>
    /// An item is considered invalid if it's index is -1
    /// Note will not remove anything if it's index is out of bounds
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Remove(IndexWrapper indexWrapper)
    {
        if (indexWrapper.Index == -1)
        {
            return;
        }

        // Index 0 with an empty id is what a default wrapper holds, so it is treated as never
        // added.
        if (indexWrapper.Index == 0 && indexWrapper.ArrayID == Guid.Empty)
        {
            return;
        }

        if (indexWrapper.Index >= Length)
        {
            return;
        }

        if (Length > 0)
        {
            //Move the last index object to the position of the one we want to remove
            var lastObject = array[Length - 1];
            // The last item fills the freed slot. SwapIndex tells it its new position in this
            // array.
            array[indexWrapper.Index] = lastObject;
            lastObject.SwapIndex(arrayID, indexWrapper.Index);

            //Then we reverse to remove the object
            array[Length - 1] = default;
            Length--;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T[] ToArray()
    {
        T[] newArray = new T[Length];
        Array.Copy(array, 0, newArray, 0, Length);
        return newArray;
    }

    /// <summary>
    /// Shrinks the array if it's length goes bellow half of it's current size
    /// </summary>
    void AttemptShrinkArray()
    {
        if (Length < (array.Length / 2) - 1)
        {
            var smallerArray = new T[array.Length / 2];
            for (int i = 0; i < smallerArray.Length; i++)
            {
                smallerArray[i] = array[i];
            }
            array = smallerArray;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Clear()
    {
        Length = 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T GetRandomItem()
    {
        return array[Utils.RandomRangeI(0f, Length - 1)];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetRandomIndex()
    {
        if (Length <= 0)
        {
            return 0;
        }
        return Utils.RandomRangeI(0f, Length - 1);
    }

    public List<T> ToList()
    {
        return ToArray().ToList();
    }
}
