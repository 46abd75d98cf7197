/*
 * Checks whether a cached path over nodes of type T is still valid.
 */
using Nodes;

public interface IPathValidate<T> where T : Node
{
    bool ValidateCachedPath(CachedPath<T> pathToValidate);
}
