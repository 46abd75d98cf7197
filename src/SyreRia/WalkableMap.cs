/*
 * Draws a tile overlay over walkable open and secure zone cells of the current floor and shows an
 * unwalkable sprite layer beneath it. UpdateRender refreshes the cached cell positions from
 * GridManager every 300 calls. It batches the camera-visible cells into instanced draws of up to
 * Utils.maxInstancesPerBatch each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    [Serializable]
    public class WalkableMap
    {
        public bool displayMap;

        public SpriteRenderer unwalkableLayer;
        public Material walkableOverlayMaterial;
        public Mesh quadMesh;
        public float ztest;
        /// <summary>
        /// Call counter for the refresh cycle; 0 means the walkables are refreshed on the next
        /// shown call.
        /// </summary>
        private int counter;
        private readonly DynamicNoRemoveArray<Vector3> walkables = new DynamicNoRemoveArray<Vector3>(1024);
        private readonly List<Matrix4x4[]> matrix4X4s = new List<Matrix4x4[]>();

        public void UpdateRender()
        {
            if (displayMap)
            {
                unwalkableLayer.enabled = true;
                // Above floor 0 the sprite moves to z -0.111, matching the 0.11 offset given to
                // upper-floor tiles in UpdateWalkables.
                unwalkableLayer.transform.position = Utils.SetZ(unwalkableLayer.transform.position, FloorManager.currentFloor > 0 ? -0.111f : 0);
                // Tracing the cycle: call 1 refreshes and leaves counter at 2, call n leaves n+1,
                // and call 300 wraps it to 0, so call 301 refreshes again.
                if (counter == 0)
                {
                    UpdateWalkables(FloorManager.currentFloor);
                }
                if (walkables.Length > 0)
                {
                    int itemCounter = 0;
                    int setCounter = 0;
                    matrix4X4s.Clear();
                    // Matrix arrays are refilled on every call and only for cells the camera sees.
                    // Each full array starts a new one, and every array is drawn with the full
                    // batch count.
                    matrix4X4s.Add(new Matrix4x4[Utils.maxInstancesPerBatch]);
                    for (int i = 0; i < walkables.Length; i++)
                    {
                        Vector3 snappedPos = walkables.array[i];
                        if (GenericMoveCamera.IsViewedByCamera(snappedPos))
                        {
                            //Build matrix
                            Utils.CreateMatrix(snappedPos, Quaternion.identity, Vector3.one, out matrix4X4s[setCounter][itemCounter]);
                            itemCounter++;
                            if (itemCounter >= Utils.maxInstancesPerBatch)
                            {
                                matrix4X4s.Add(new Matrix4x4[Utils.maxInstancesPerBatch]);
                                itemCounter = 0;
                                setCounter++;
                            }
                        }
                    }
                    for (int i = 0; i < matrix4X4s.Count; i++)
                    {
                        //Fire call
                        Graphics.DrawMeshInstanced(quadMesh, 0, walkableOverlayMaterial, matrix4X4s[i], Utils.maxInstancesPerBatch);
                    }
                }
                counter++;
                if (counter > 300)
                {
                    counter = 0;
                }
            }
            else
            {
                if (unwalkableLayer.enabled)
                {
                    unwalkableLayer.enabled = false;
                }
                // Resetting the counter while hidden makes the next shown call refresh at once.
                counter = 0;
            }
        }

        public void UpdateWalkables(int floor)
        {
            // Setting counter to 1 here means a direct call also restarts the refresh cycle.
            counter = 1;
            walkables.Clear();
            if (GridManager.mainGridLayers.TryGetValue(floor, out var mainGrid))
            {
                for (int i = 0; i < mainGrid.mainGrid.Length; i++)
                {
                    if (mainGrid.mainGrid[i] is GridReference grid)
                    {
                        if (grid.personNode is Nodes.PersonNode personNode)
                        {
                            if (personNode.isWalkable)
                            {
                                if (personNode.GenericZoneType == Enums.GenericZoneType.OpenZone || personNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
                                {
                                    // Only walkable person nodes in OpenZone or SecureZone are
                                    // kept, at z ztest, or ztest - 0.11 above floor 0. A floor
                                    // with no grid layer leaves the list empty.
                                    walkables.Add(Utils.SetZ(personNode.worldPosition, floor > 0 ? (ztest - 0.11f) : ztest));
                                }
                            }
                        }
                    }
                }
            }
        }
    }
