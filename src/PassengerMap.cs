using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Heat map of passenger load: a background task builds one Vector4 per non-empty grid cell (x, y,
/// arrivals, departures), and the main thread pushes these to the overlay material.
/// </summary>
[Serializable]
public class PassengerMap
{
    public bool displayMap;
    public int sizeX;
    public int sizeY;

    public GameObject passengerOverlay;

    public SpriteRenderer whiteOverlay;

    public Material materialPax;
    public Material materialPaxMac;

    public float radius = 5;
    public float intensityApplifier = 0.3f;

    private Func<Enums.TravelDirection, byte[]> getPassengerMap;
    private Vector4[] data = new Vector4[0];

    private ComputeBuffer buffer;
    private bool shouldRefreshMap;

    private bool isM1CPU;

    public void InitializePassengerMap(Func<Enums.TravelDirection, byte[]> getPassengerMap, int sizeX, int sizeY)
    {
        // The overlay quad is centred on the world and scaled to cover it, which is why point
        // positions are later shifted by half the world size.
        passengerOverlay.transform.position = new Vector3(GridManager.worldSizeX / 2, GridManager.worldSizeY / 2, -1);
        passengerOverlay.transform.localScale = new Vector3(GridManager.worldSizeX, GridManager.worldSizeY, 1);

        this.sizeX = sizeX;
        this.sizeY = sizeY;

        this.getPassengerMap = getPassengerMap;
        buffer = new ComputeBuffer(1, 4 * 4); // float * vec4

        isM1CPU = SystemInfo.processorType.StartsWith("Apple");         //M1 cpu sets lower render backlog (Platform Queue)
        // This override means the Mac material path is never selected as written.
        isM1CPU = false;

        if (isM1CPU)
        {
            passengerOverlay.GetComponent<MeshRenderer>().material = materialPaxMac;
        }
        else
        {
            passengerOverlay.GetComponent<MeshRenderer>().material = materialPax;
        }

        // UpdatePassengerMaps loops until cancellation, so it must run as its own task and not on
        // the main thread.
        TaskManager.RunTask(UpdatePassengerMaps, "UpdateMaps");
    }

    private void SetMaterialProperties(Material renderMaterial, bool useBuffer)
    {
        Vector4[] data = this.data;
        if (data.Length != 0 )
        {
            if (useBuffer)                                  //On M1 CPUs SetBuffer() only sets the data after 2 frames - therefore we use 2 different materials (SetVectorArray() has no downside though, so we always use it) - setting two buffers would be to slow!
            {
                renderMaterial.SetVectorArray("_Data", data);
            }
            else
            {
                // A new buffer is made on every call; UpdateShaderValues releases the previous one
                // first, so these two calls must stay paired.
                buffer = new ComputeBuffer(data.Length, 4 * 4); // float * vec4     //For non-M1 CPUs we can continue to use buffers for some better performance (Just slightly better)
                buffer.SetData(data);
                renderMaterial.SetBuffer("_Data", buffer);
            }

            renderMaterial.SetFloat("_Radius", radius);
            // The shader reads only _Points_Length entries; zero hides every point without
            // clearing the data.
            renderMaterial.SetInt("_Points_Length", data.Length);
            renderMaterial.SetVector("_QuadTransform", passengerOverlay.transform.position);
        }
        else
        {
            renderMaterial.SetInt("_Points_Length", 0);
        }
    }

    public void UpdateShaderValues()
    {
        //On M1 CPUs SetBuffer() only sets the data after 2 frames - therefore we use 2 different materials (SetVectorArray() has no downside though) - setting two buffers would be to slow!
        if (!isM1CPU)               // on non-M1s we dispose the buffer to not count as multiple buffers
        {
            ReleaseBuffer();
        }

        if (displayMap) {
            whiteOverlay.enabled = true;
            Utils.AttemptEnableDisableGameObject(passengerOverlay, true);
            
            SetMaterialProperties(isM1CPU ? materialPaxMac : materialPax, isM1CPU); 
        }
        else 
        {
            whiteOverlay.enabled = false;
            Utils.AttemptEnableDisableGameObject(passengerOverlay, false);

            if (isM1CPU)
            {
                materialPax.SetInt("_Points_Length", 0);
            }
            else
            {
                materialPaxMac.SetInt("_Points_Length", 0);
            }
        }

    }

    public void ReleaseBuffer()
    {
        switch(buffer)
        {
            case null:
                break;
            default:
                buffer.Dispose();
                break;
        }
    }

    public void TriggerMapUpdate()
    {
        shouldRefreshMap = true;
    }


    /// <summary>
    /// Rebuilds data only while the map is shown and a refresh was requested through
    /// TriggerMapUpdate.
    /// </summary>
    private void UpdatePassengerMaps()
    {

        Vector4[] GetData(byte[] mapA, byte[] mapB)     //Fully staggered load scaling - only called when required (changing day/night mode or other stuff, not on every frame)
        {
            DynamicNoRemoveArray<Vector4> vector4Data = new DynamicNoRemoveArray<Vector4>(32);

            for (int i = 0; i < mapA.Length; i++)
            {
                byte passengersArriving = mapA[i];
                byte passengersLeaving = mapB[i];

                // Cells are row-major: i / sizeX is the row, i % sizeX the column. With sizeX 100,
                // i = 250 gives row 2, column 50.
                int xIndex = i / sizeX;
                int zIndex = i % sizeX;

                // Empty cells are skipped to keep the point count, and with it the shader cost,
                // low.
                if (passengersArriving > 0 || passengersLeaving > 0)      //Only display load if passengers are present
                {
                    vector4Data.Add(new Vector4(Utils.GetPosByIndex(zIndex, GridManager.worldSizeX, sizeX) - GridManager.worldSizeX / 2, Utils.GetPosByIndex(xIndex, GridManager.worldSizeY, sizeY) - GridManager.worldSizeY / 2, passengersArriving * intensityApplifier, passengersLeaving * intensityApplifier));
                }
            }

            return vector4Data.ToArray();
        }

        try
        {
            while (!TaskManager.IsCancellationRequested)
            {
                //Fully staggered load scaling - only called when required (changing day/night mode or other stuff, not on every frame)
                if (displayMap && shouldRefreshMap)     //If map is not displayed don't use resources displaying it!
                {
                    Vector4[] vectors = GetData(getPassengerMap.Invoke(Enums.TravelDirection.Arrival), getPassengerMap.Invoke(Enums.TravelDirection.Departure));

                    // The lock is taken on the old array, and data is then replaced, so a later
                    // lock uses a different object.
                    lock (data)
                    {
                        data = vectors;
                    }

                    shouldRefreshMap = false;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e + " " + e.StackTrace);
        }
    }
}
