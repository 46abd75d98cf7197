/*
 * Shows or hides its own GameObject. The reversed flag inverts the result, and state keeps the
 * last requested value.
 */
using UnityEngine;

public class GameobjectToggler : MonoBehaviour, IToggleable
{
    public bool reversed;
    public bool state = false;

    public void Toggle(bool value)
    {
        Utils.AttemptEnableDisableGameObject(gameObject, reversed ? !value : value);
        state = value;
    }

    //toggles state
    public void Toggle()
    {
        state = !state;
        Toggle(state);
    }
}
