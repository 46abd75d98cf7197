using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Builds the widget trees the player's panels look up by name, and presses their controls the way
// the player does.
internal static class UiWorld
{
    /// <summary>The object at a '/'-separated path below parent, created (with T) when missing.</summary>
    public static T Child<T>(Transform parent, string path) where T : Component
    {
        Transform current = parent;
        foreach (string name in path.Split('/'))
        {
            Transform next = current.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(current);
            }
            current = next;
        }
        T component = current.GetComponent<T>();
        return component != null ? component : current.gameObject.AddComponent<T>();
    }

    /// <summary>A control (button, input field...) whose tinted graphic is an image on the same object.</summary>
    public static T Control<T>(Transform parent, string path) where T : Selectable
    {
        T control = Child<T>(parent, path);
        control.image = Child<Image>(parent, path);
        return control;
    }

    public static Button Button(Transform parent, string path)
    {
        return Control<Button>(parent, path);
    }

    public static void Click(Selectable control)
    {
        ((IPointerClickHandler)control).OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
    }

    /// <summary>The player focuses the field, types the text and leaves the field.</summary>
    public static void Type(InputField field, string text)
    {
        field.ActivateInputField();
        field.text = text;
        field.DeactivateInputField();
    }

    public static List<string> Texts(Transform list)
    {
        List<string> texts = new List<string>();
        for (int i = 0; i < list.childCount; i++)
        {
            texts.Add(list.GetChild(i).GetComponent<Text>().text);
        }
        return texts;
    }
}
