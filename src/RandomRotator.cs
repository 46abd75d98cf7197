/*
 * Sets a random quarter-angle Z rotation on Awake, then removes this component.
 */
using UnityEngine;

public class RandomRotator : MonoBehaviour
{

    void Awake()
    {
        int randomQuarterAngle = Utils.GetRandomQuarterAngleValue();
        transform.eulerAngles = new Vector3(0f, 0f, randomQuarterAngle);

        Destroy(this);
    }
}
