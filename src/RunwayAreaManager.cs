/*
 * Shows and hides the four PAPI area sprites under a runway. They are found by child name in Awake
 * and hidden in Start, so they stay invisible until ShowPAPIAreas is called.
 */
using UnityEngine;

public class RunwayAreaManager : MonoBehaviour
{
    private SpriteRenderer PAPI1;
    private SpriteRenderer PAPI2;
    private SpriteRenderer PAPI3;
    private SpriteRenderer PAPI4;

    void Awake()
    {
        // Children PAPIArea1 to PAPIArea4 must each exist and carry a SpriteRenderer.
        PAPI1 = transform.Find("PAPIArea1").GetComponent<SpriteRenderer>();
        PAPI2 = transform.Find("PAPIArea2").GetComponent<SpriteRenderer>();
        PAPI3 = transform.Find("PAPIArea3").GetComponent<SpriteRenderer>();
        PAPI4 = transform.Find("PAPIArea4").GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        HidePAPIAreas();
    }

    public void HidePAPIAreas()
    {
        PAPI1.enabled = false;
        PAPI2.enabled = false;
        PAPI3.enabled = false;
        PAPI4.enabled = false;
    }

    public void ShowPAPIAreas()
    {
        PAPI1.enabled = true;
        PAPI2.enabled = true;
        PAPI3.enabled = true;
        PAPI4.enabled = true;
    }

}
