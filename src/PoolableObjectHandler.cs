using static Enums;
using UnityEngine;

/// <summary>
/// IPoolableObject with no lifecycle hooks, for pools that need only the type tag.
/// </summary>
public class PoolableObjectHandler : MonoBehaviour, IPoolableObject
{
    public ObjectPoolType objectPoolType;

    /// <summary>
    /// Returns type of pool object this reference belongs to.
    /// </summary>
    public ObjectPoolType ObjectPoolType => objectPoolType;

    public void Initialize()
    {
    }

    public void Launch()
    {
    }
    
    public void Reset()
    {

    }
}
