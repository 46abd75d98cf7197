// Stand-in for the engine's UnityEngine.EventSystems.RaycastResult: one hit of an event-system
// raycast. Nothing here reads its contents.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
    }
}
