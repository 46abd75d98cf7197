/*
 * Pooled object with initialize, launch and reset steps and its pool type.
 */
using static Enums;

public interface IPoolableObject
{
    void Initialize();

    void Launch();

    void Reset();

    ObjectPoolType ObjectPoolType { get; }
}
