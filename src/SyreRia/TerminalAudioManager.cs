/*
 * Keeps a pool of positioned ambient audio sources that follow passenger density in the terminal.
 * A coroutine waits for the save load, then repeatedly asks HeatMapResizer to shrink
 * HeatMapManager.allPersons to a gridSize by gridSize grid per floor and waits for
 * OnResizeComplete to deliver the result. It then walks every cell: occupied cells get a pooled
 * source, and existing sources have their intensity updated or are returned to the pool. Sources
 * are keyed by world position, and gizmos can show the grid and the sources on the current floor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

    public class TerminalAudioManager : MonoBehaviour
    {
        public int sources = 10;
        public GameObject terminalAudio;
        public int gridSize = 10;
        public int intensityThreshold = 10;
        [Header("Gizmos")]
        public bool drawGrid;
        public bool drawAudioSources;
        public int framesDelay = 100; // Delay between frames to reduce load
        public int maxAudioSources = 128; // Max audiosources
        public int audioScale = 10; // Scale the noise source in gizmo
        private readonly Dictionary<Vector3, TerminalAudio> currentAudios = new Dictionary<Vector3, TerminalAudio>();
        private byte[] passengerMap = new byte[0]; // Matrix for population densitiy
        private PoolHandler<TerminalAudio> audioPool;
        private bool resizeReady;


        private void Awake()
        {
            // The pool is built from the terminalAudio prefab under this transform, with
            // maxAudioSources and DestroyAudio passed in.
            audioPool = new PoolHandler<TerminalAudio>(terminalAudio, transform, 2, true, maxAudioSources, DestroyAudio);
        }

        private void Start()
        {
            StartCoroutine(AudioUpdater());
        }

        private IEnumerator AudioUpdater()
        {
            // Polls once per frame until SaveLoadGameDataController.loadComplete is set.
            while (!SaveLoadGameDataController.loadComplete)
            {
                yield return null;
            }


            while (true)
            {
                // Cleared before each request so the wait below lasts until this request's
                // callback, not an earlier one.
                resizeReady = false;

                //Update the map with the resizer
                HeatMapResizer.RequestReize(new ResizeRequest
                {
                    originalArray = HeatMapManager.allPersons,
                    originalSize = HeatMapManager.originalSize,
                    resolution = gridSize,
                    callback = OnResizeComplete
                });
                //Await the job to be completed
                while (!resizeReady)
                {
                    yield return null;
                }
                //Prevent main thread from freezing (since we iterate over heavily populated array)
                int stepCounter = 0;

                //Present and use the updated heatmap for current move to new location
                if (passengerMap != null && passengerMap.Length > 0)
                {
                    // The z loop covers every floor layer of the original heat map, while x and y
                    // cover the resized grid.
                    int depth = (int)HeatMapManager.originalSize.z;
                    for (int x = 0; x < gridSize; x++)
                    {
                        for (int y = 0; y < gridSize; y++)
                        {
                            for (int z = 0; z < depth; z++)
                            {
                                //Create new index
                                Vector3 newPos = new Vector3(
                                    Utils.GetPosByIndex(x, GridManager.worldSizeX, gridSize),
                                    Utils.GetPosByIndex(y, GridManager.worldSizeY, gridSize),
                                    Utils.GetFloorByIndex(z)
                                    );

                                //is updated spot real or should we remove
                                if (currentAudios.TryGetValue(newPos, out TerminalAudio member))
                                {
                                    // A source with unusedCounter above 10 is dropped from the map
                                    // and returned to the pool instead of being updated this pass.
                                    if (member.unusedCounter > 10)
                                    {
                                        currentAudios.Remove(newPos);
                                        audioPool.ReturnPoolObject(member);
                                    }
                                    else
                                    {
                                        byte value = passengerMap[Utils.To1D(x, y, z, gridSize, gridSize)];
                                        member.UpdateIntensity(value, intensityThreshold);
                                    }
                                }//Create or rescale the same audiosources
                                else
                                {
                                    byte value = passengerMap[Utils.To1D(x, y, z, gridSize, gridSize)];
                                    if (value > 0)
                                    {
                                        // If the pool hands out no object, the cell stays silent
                                        // and is tried again on the next pass.
                                        if (audioPool.TryGetPoolObject(true, out member))
                                        {
                                            member.Floor = Utils.GetFloorByIndex(z);
                                            member.Volume = 0.2f;
                                            member.UpdateIntensity(value, intensityThreshold);
                                            member.transform.position = newPos;
                                            currentAudios.Add(newPos, member);
                                        }
                                    }
                                }
                                // Spreads the scan over frames. With framesDelay 100 the coroutine
                                // yields after every 101 cells, so a 10 by 10 grid on 3 floors
                                // (300 cells) yields twice before the final per-pass yield.
                                if (++stepCounter > framesDelay)
                                {
                                    stepCounter = 0;
                                    yield return null;
                                }
                            }
                        }
                    }
                    //Update main loop
                    yield return null;
                }
                else
                {
                    // An empty resized map waits half a second before the next request instead of
                    // one frame.
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        private void DestroyAudio(TerminalAudio audio)
        {
            if (audio.gameObject != null)
            {
                Destroy(audio.gameObject);
            }
        }

        private void OnResizeComplete(ResizeResult result)
        {
            // Replaces the shared map first, then sets resizeReady, which the coroutine polls
            // before reading passengerMap.
            lock (passengerMap)
            {
                passengerMap = result.resizedArray;
            }
            resizeReady = true;
        }

        void OnDrawGizmos()
        {
            if (drawGrid)
            {
                // Nothing is drawn until a resized map with more than one cell has arrived.
                if (passengerMap.GetLength(0) <= 1)
                {
                    return;
                }
                // One grid cell in world units, used as the cube size.
                var worldscale = new Vector3(GridManager.worldSizeX / gridSize, GridManager.worldSizeY / gridSize, 1);
                Gizmos.color = Color.red;
                for (int x = 0; x < gridSize; x++)
                {
                    for (int y = 0; y < gridSize; y++)
                    {
                        // Indexes only the current floor's layer, computed from
                        // GridManager.worldSizeZ and the floor's index.
                        if (passengerMap[x + gridSize * (y + GridManager.worldSizeZ * Utils.GetIndexByFloor(FloorManager.currentFloor))] > 0)
                        {
                            Gizmos.DrawCube(new Vector3(Utils.GetPosByIndex(x, GridManager.worldSizeX, gridSize), Utils.GetPosByIndex(y, GridManager.worldSizeY, gridSize), -1), worldscale);
                        }
                    }
                }
            }
            if (drawAudioSources)
            {
                var array = currentAudios.Values.ToArray();
                for (int i = 0; i < array.Length; i++)
                {
                    // Spheres are drawn only for sources on the current floor, with radius Volume
                    // times audioScale; a new source at Volume 0.2 with audioScale 10 gets radius
                    // 2.
                    if (array[i].Floor == FloorManager.currentFloor)
                    {
                        Gizmos.DrawSphere(array[i].transform.position, array[i].Volume * audioScale);
                    }
                }
            }
        }
    }
