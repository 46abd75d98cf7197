// Stand-in for the engine's UnityEngine.EventSystems.PointerEventData: the data of one pointer
// event, filled in by whoever delivers the event.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1
        }

        /// <summary>eventSystem is the system the event belongs to; nothing here keeps it.</summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        /// <summary>The mouse button that raised the event (Left unless the sender sets it).</summary>
        public InputButton button { get; set; }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }
    }
}
