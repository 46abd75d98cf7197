using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line on an x/y graph: its points, colours and point symbol.
/// </summary>
public class AxisGraphData : GraphData
{
    public List<Vector2> serie;
    public Color pointColor;
    public Color lineColor;
    public byte symbol;

    public AxisGraphData(string dataName, Enums.StatisticDataType statisticDataType, Enums.StatisticType statisticType, List<Vector2> serie, Color pointColor, Color lineColor, byte symbol)
        : base(dataName, statisticDataType, statisticType)
    {
        this.serie = serie;
        this.pointColor = pointColor;
        this.lineColor = lineColor;
        this.symbol = symbol;
    }
}
