using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A FIFO pool of prefab instances. Objects are Initialized once, Launched when taken if asked, and
/// Reset when returned.
/// </summary>
public class PoolHandler<T> where T : IPoolableObject
{
    private readonly Queue<T> pool;

    private readonly GameObject prefab;
    private readonly Transform poolTransform;
    private readonly bool isExpandable;
    private readonly bool shouldDestroyOnMax;
    private readonly int maxSize;
    private readonly Action<T> destroy;

    public int Count => pool.Count;


    public PoolHandler(GameObject prefab, Transform poolTransform, int startCount = 0, bool isExpandable = true, int maxSize = 0, Action<T> destroy = null)
    {
        pool = new Queue<T>();

        this.poolTransform = poolTransform;
        this.prefab = prefab;
        this.isExpandable = isExpandable;
        this.maxSize = maxSize;
        this.destroy = destroy;
        // A maxSize of 0 turns off destroying on return, so the pool can grow without limit.
        shouldDestroyOnMax = maxSize > 0;

        if (prefab == null)
        {
            Debug.LogError("Prefab null! Cannot instantiate pool!");
            // Without a prefab the pool starts empty. If it is expandable, a later get will try to
            // instantiate null.
            return;
        }
        ExpandPool(startCount);
    }

    /// <summary>
    /// Adds new pool objects to the pool.
    /// </summary>
    /// <param name="count"></param>
    private void ExpandPool(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Requires the prefab to carry a T component. If it doesn't, GetComponent returns null
            // and the call below fails.
            T _poolObject = UnityEngine.Object.Instantiate(prefab, poolTransform).GetComponent<T>();
            _poolObject.Initialize();
            pool.Enqueue(_poolObject);
        }
    }

    /// <summary>
    /// This function first checks if the pool is empty. If it is, then it will fail or be expanded (default = expanded)
    /// It then assigns a local reference to the requested object which is then made ready for use, if so requested.
    /// It then returns true or false, if the request was successful for a good handling experience.
    /// </summary>
    public bool TryGetPoolObject(bool launchDirect, out T obj)
    {
        if (pool.Count == 0)
        {
            if (isExpandable)
                ExpandPool(2);
            else
            {
                obj = default;
                return false;
            }
        }

        obj = pool.Dequeue();
        if (launchDirect)
            obj.Launch();

        return true;
    }

    /// <summary>
    /// This functions resets the pool object requested to its inactive state. If we are not dealing with a dynamic pool, ergo the pool has a fixed size and is just of also a special type, then
    /// It will be destroyed.
    /// </summary>
    public void ReturnPoolObject(T poolObject)
    {
        // Reset runs even when the object is then destroyed instead of queued.
        poolObject.Reset();

        // Uses >, so the pool holds up to maxSize+1 objects. With no destroy callback nothing is
        // dropped.
        if (shouldDestroyOnMax && pool.Count > maxSize && destroy != null)
        {
            destroy.Invoke(poolObject);
            return;
        }
        
        pool.Enqueue(poolObject);
    }

    public Transform GetParent() => poolTransform;
}
