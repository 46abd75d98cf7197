/*
 * Holds a TrailRenderer reference and a layer name as Inspector fields, with ShowTrail and
 * HideTrail entry points.
 */
using UnityEngine;

public class Trail : MonoBehaviour
{
    public TrailRenderer trail;

    public string layerName;

    private void Awake()
    {
    }

    void Start()
    {
    }

    public void ShowTrail()
    {
    }

    public void HideTrail()
    {
    }
}
