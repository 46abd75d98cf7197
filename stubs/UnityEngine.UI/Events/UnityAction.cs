// Stand-in for the engine's UnityEngine.Events: the callback delegates that UI events take.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
