/*
 * Wires a Unity UI Button so each click runs every given action in array order.
 */
using System;
using UnityEngine.UI;

public class GenericButton
{
    public GenericButton(Button saveButton, Action[] actions)
    {
        saveButton.onClick.AddListener(() =>
        {
            for (int i = 0; i < actions.Length; i++)
            {
                actions[i]();
            }
        });
    }
}
