// Stand-in for the Graph Maker package (global namespace): one series of an axis graph and the
// nodes of its points. Plain holders of what is set on them; nothing is drawn.
using UnityEngine;

public class WMG_Series : MonoBehaviour
{
    public string seriesName;
    public WMG_List<Vector2> pointValues = new WMG_List<Vector2>();
    public Color pointColor = Color.white;
    public Color lineColor = Color.white;
    public float lineScale = 1f;
    public float pointWidthHeight;

    /// <summary>Index of the point symbol to draw.</summary>
    public int pointPrefab;

    /// <summary>The value of the point the node stands for (zero for a node outside the series).</summary>
    public Vector2 getNodeValue(WMG_Node node)
    {
        if (node == null || node.pointIndex < 0 || node.pointIndex >= pointValues.Count)
        {
            return Vector2.zero;
        }
        return pointValues[node.pointIndex];
    }
}

public class WMG_Node : MonoBehaviour
{
    /// <summary>Which point of its series the node stands for.</summary>
    public int pointIndex;
}
