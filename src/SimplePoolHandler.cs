using System.Collections.Generic;

// Look towards to object pool controller for more help on how this works

// Simpler pooling system
public class SimplePoolHandler<T> where T : IPoolableObject, new()
{
    // Stores all available objects
    Queue<T> pool;

    // Expand
    readonly int numberOfItemsToExpand;

    // Prevents the pool from expanding
    readonly bool isExpandable;

    // returns the current amount of instanciated objects in the pool
    public int Count
    {
        // Counts only objects waiting in the queue, not those handed out.
        get
        {
            return pool.Count;
        }
    }

    public SimplePoolHandler(int startCount, int numberOfItemsToExpand, bool isExpandable = true)
    {
        pool = new Queue<T>();

        this.numberOfItemsToExpand = numberOfItemsToExpand;
        this.isExpandable = isExpandable;

        // Pools all objects
        ExpandPool(startCount);
    }

    void ExpandPool(int count)
    {
        for (int i = 0; i < count; i++)
        {
            T iPO = new T();
            iPO.Initialize();
            pool.Enqueue(iPO);
        }
    }


    // This version accounts for an expandable pool
    public bool TryGetPoolObject(bool launchDirect, out T obj)
    {
        // Check if the pool is empty and expanded if it can
        if (pool.Count == 0)
        {
            if (isExpandable)
                ExpandPool(10);
            else
            {
                // A non-expandable empty pool returns default and false.
                obj = default(T);
                return false;
            }
        }

        obj = pool.Dequeue();

        // right away, if launchDirect, then it will trigger the Launch function
        if (launchDirect)
            obj.Launch();

        return true;
    }

    // This version always expands an empty pool
    public T GetPoolObject()
    {
        // Check if the pool is empty and expand it
        if (pool.Count == 0)
        {
            // numberOfItemsToExpand must be at least 1, otherwise the queue stays empty and
            // Dequeue throws InvalidOperationException.
            ExpandPool(numberOfItemsToExpand);
        }

        return pool.Dequeue();
    }

    // Returns an object to the pool to be reset and to be used again
    public void ReturnPoolObject(T poolObject)
    {
        poolObject.Reset();
        pool.Enqueue(poolObject);
    }

}
