/*
 * Manages one table row with three value labels (current, previous, average) and routes text or
 * colour to the label that DataType selects. Each label is found by child name on first use and
 * then cached.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EstimateRowHandler: MonoBehaviour
{    
    /// <summary>
    /// Selects which of the row's three labels a call writes to; the panel passes one value per
    /// column.
    /// </summary>
    public enum DataType
    {
        current = 0,
        previous = 1,
        average = 2
    }

    TextMeshProUGUI current;
    TextMeshProUGUI previous;
    TextMeshProUGUI average;

    /// <summary>
    /// Lazily finds and caches the label. Unity's == null is also true for destroyed objects, so a
    /// destroyed label is looked up again. A missing child makes Find return null and GetComponent
    /// throw.
    /// </summary>
    TextMeshProUGUI Current
    {
        get
        {
            if (current == null)
            {
                current = transform.Find("ValueTextCurrent").GetComponent<TextMeshProUGUI>();
            }
            return current;
        }
    }
    TextMeshProUGUI Previous
    {
        get
        {
            if (previous == null)
            {
                previous = transform.Find("ValueTextPrevious").GetComponent<TextMeshProUGUI>();
            }
            return previous;
        }
    }
    TextMeshProUGUI Average
    {
        get
        {
            if (average == null)
            {
                average = transform.Find("ValueTextAverage").GetComponent<TextMeshProUGUI>();
            }
            return average;
        }
    }

    /// <summary>
    /// A value outside the three members matches no case and is ignored without error; SetColor
    /// behaves the same way.
    /// </summary>
    public void SetText(string text, DataType dataType)
    {
        switch (dataType)
        {
            case DataType.current:
                Current.text = text;
                break;
            case DataType.previous:
                Previous.text = text;
                break;
            case DataType.average:
                Average.text = text;
                break;
        }
    }

    public void SetColor(Color color, DataType dataType)
    {
        switch (dataType)
        {
            case DataType.current:
                Current.color = color;
                break;
            case DataType.previous:
                Previous.color = color;
                break;
            case DataType.average:
                Average.color = color;
                break;
        }
    }
}
