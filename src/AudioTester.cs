/*
 * Starts and stops the sibling AudioSource, in edit mode as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AudioTester : MonoBehaviour
{
    public void TestAudio()
    {
        transform.GetComponent<AudioSource>().Play();
    }

    public void StopAudio()
    {
        transform.GetComponent<AudioSource>().Stop();
    }
}
