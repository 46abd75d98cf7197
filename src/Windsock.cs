/*
 * Turns the windsock every frame to face the world wind direction, and on request sends a
 * wind-driven wave speed to its flag's material.
 */
using UnityEngine;

public class Windsock : MonoBehaviour
{
    //component references
    private MeshRenderer meshRenderer;

    public void Awake()
    {
        meshRenderer = transform.Find("Flag").GetComponent<MeshRenderer>();
    }

    private void Update()
    {
        //set wind direction
        transform.eulerAngles = new Vector3(0, 0, WeatherController.Instance.WorldWindDirection);
    }

    public void UpdateWindSpeed(MaterialPropertyBlock mpb)
    {
        // Wind speed times five, kept between 25 and 100; for example, wind 8 gives 40.
        mpb.SetFloat("_WaveSpeed", Utils.Clamp(WeatherController.Instance.WindSpeed * 5, 25, 100));

        meshRenderer.SetPropertyBlock(mpb);
    }
}
