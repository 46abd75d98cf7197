// Stand-in for the Graph Maker package (global namespace): the axis graph, its axes, series and
// tooltip. Plain holders of what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WMG_Axis_Graph : MonoBehaviour
{
    public WMG_Axis xAxis = new WMG_Axis();
    public WMG_Axis yAxis = new WMG_Axis();

    /// <summary>The objects carrying the graph's series, in order.</summary>
    public List<GameObject> lineSeries = new List<GameObject>();

    /// <summary>Whether the x axis is labelled by groups instead of numbers.</summary>
    public bool useGroups;
    public WMG_List<string> groups = new WMG_List<string>();

    public WMG_Graph_Tooltip theTooltip = new WMG_Graph_Tooltip();

    /// <summary>Adds a series on a new child object and returns it.</summary>
    public WMG_Series addSeries()
    {
        GameObject seriesObject = new GameObject("Series" + (lineSeries.Count + 1));
        seriesObject.transform.SetParent(transform, false);
        WMG_Series series = seriesObject.AddComponent<WMG_Series>();
        lineSeries.Add(seriesObject);
        return series;
    }

    /// <summary>Removes the series at index and destroys its object.</summary>
    public void deleteSeriesAt(int index)
    {
        GameObject seriesObject = lineSeries[index];
        lineSeries.RemoveAt(index);
        Destroy(seriesObject);
    }
}

[Serializable]
public class WMG_Axis
{
    public string AxisTitleString;
    public int AxisNumTicks;
    public float AxisMinValue;
    public float AxisMaxValue;
    public Color AxisLabelColor;
    public WMG_List<string> axisLabels = new WMG_List<string>();
}

/// <summary>A list whose whole content is replaced by SetList.</summary>
[Serializable]
public class WMG_List<T> : List<T>
{
    public void SetList(IEnumerable<T> values)
    {
        Clear();
        AddRange(values);
    }
}

[Serializable]
public class WMG_Graph_Tooltip
{
    /// <summary>Makes the tooltip text of a node of a series.</summary>
    public Func<WMG_Series, WMG_Node, string> tooltipLabeler;
}
