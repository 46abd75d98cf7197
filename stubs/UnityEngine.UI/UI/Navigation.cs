// Stand-in for the engine's UnityEngine.UI.Navigation: how keyboard/controller focus moves off a
// Selectable. Only the mode is held.
namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0
        }

        public Mode mode { get; set; }
    }
}
