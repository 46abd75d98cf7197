// Stand-in for the engine's UnityEngine.EventSystems.UIBehaviour: the base of every UI component.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
