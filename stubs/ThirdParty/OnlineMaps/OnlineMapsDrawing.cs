// Stand-in for the Online Maps package (global namespace): lines drawn over the map and the
// manager that holds them. Lines are plain records of what is set on them.
using System.Collections.Generic;
using UnityEngine;

public class OnlineMapsDrawingLine
{
    /// <summary>The line's points as longitude (x) and latitude (y), in degrees.</summary>
    public List<Vector2> points;
    public Color color;
    public float width;

    public OnlineMapsDrawingLine(List<Vector2> points, Color color, float width)
    {
        this.points = points;
        this.color = color;
        this.width = width;
    }
}

public static class OnlineMapsDrawingElementManager
{
    private static readonly List<OnlineMapsDrawingLine> items = new List<OnlineMapsDrawingLine>();

    public static void AddItem(OnlineMapsDrawingLine line)
    {
        items.Add(line);
    }

    public static void RemoveAllItems()
    {
        items.Clear();
    }
}
