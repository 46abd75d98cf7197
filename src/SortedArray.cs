/**************************************************
* Static Class: SortedArray
* Purpose: sorts the array
*
* Functions:
*	AddSorted		- adds a sorted value
**************************************************/

using System;
using System.Collections.Generic;

public static class SortedArray
{
	/// <summary>
	///		Adds a sorted value of any type
	/// </summary>
	public static void AddSorted<T>(this List<T> list, T item) where T : IComparable<T>
	{
		if (list.Count == 0)
		{
			list.Add(item);
			return;
		}

		// An item equal to the last one is appended after it. An item equal to the first one is
		// placed in front of it.
		if (list[list.Count - 1].CompareTo(item) <= 0)
		{
			list.Add(item);
			return;
		}

		if (list[0].CompareTo(item) >= 0)
		{
			list.Insert(0, item);
			return;
		}

		int index = list.BinarySearch(item);

		if (index < 0)
		{
			// The bitwise complement of a negative result is the index where the item belongs.
			index = ~index;
		}

		list.Insert(index, item);
	}
}
