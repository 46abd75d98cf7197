using System;
using UnityEngine;

/// <summary>
/// Carries an array through JsonUtility, which cannot read or write a bare array: the JSON is an
/// object whose "array" field holds the elements.
/// </summary>
[Serializable]
public class Wrapper<T>
{
    public T[] array;

    public int Length { get => array.Length; }

    public T this[int index] { get => array[index]; }

    public static Wrapper<T> CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<Wrapper<T>>(jsonString);
    }
}
