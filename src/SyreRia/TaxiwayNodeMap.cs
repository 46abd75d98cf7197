/*
 * Draws a heat overlay of occupied taxiway nodes over the world quad. Initialize places and scales
 * the overlay and picks a material. TriggerTaxiwayUpdate only raises a flag; the next
 * UpdateTaxiwayShader call, while the map is shown on a floor at or above 0, rebuilds the point
 * list from TaxiwayController. It then pushes the points to the material as either a vector array
 * or a ComputeBuffer, together with the point count, radius and quad position.
 */
using System;
using UnityEngine;

    [Serializable]
    public class TaxiwayNodeMap
    {
        //The settings for the parameter changes
        public bool displayMap;
        public float radius = 5.0f;
        public float intensityApplifier = 0.3f;
        public float intensityApplifierStart = 0.3f;
        public Material material;
        public Material materialMac;
        public GameObject overlay;
        private ComputeBuffer buffer;
        private Vector4[] data = Array.Empty<Vector4>();
        private bool shouldUpdate;
        private bool isM1CPU;

        public void Initialize()
        {
            // Centers the overlay on the world at z -1 and scales it to the world size, so point
            // offsets measured from the world center line up with the quad.
            overlay.transform.position = new Vector3(GridManager.worldSizeX / 2, GridManager.worldSizeY / 2, -1);
            overlay.transform.localScale = new Vector3(GridManager.worldSizeX, GridManager.worldSizeY, 1);
            buffer = new ComputeBuffer(1, sizeof(float) * 4);
            isM1CPU = SystemInfo.processorType.StartsWith("Apple");
            isM1CPU = false;
            if (isM1CPU)
            {
                overlay.GetComponent<MeshRenderer>().material = materialMac;
            }
            else
            {
                overlay.GetComponent<MeshRenderer>().material = material;
            }
        }

        private void SetMaterialProperties(Material renderMaterial, bool useBuffer)
        {
            // With no occupied nodes only _Points_Length is set to 0; the other shader properties
            // keep their previous values.
            if (data.Length != 0)
            {
                if (useBuffer)
                {
                    renderMaterial.SetVectorArray("_Data", data);
                }
                else
                {
                    // A new buffer sized to the current point count is made on each call;
                    // UpdateTaxiwayShader releases the previous one first when isM1CPU is false.
                    buffer = new ComputeBuffer(data.Length, sizeof(float) * 4);
                    buffer.SetData(data);
                    renderMaterial.SetBuffer("_Data", buffer);
                }
                renderMaterial.SetFloat("_Radius", radius);
                renderMaterial.SetInt("_Points_Length", data.Length);
                renderMaterial.SetVector("_QuadTransform", overlay.transform.position);
            }
            else
            {
                renderMaterial.SetInt("_Points_Length", 0);
            }
        }

        public void UpdateTaxiwayShader()
        {
            if (!isM1CPU)
            {
                ReleaseBuffer();
            }
            if (displayMap && FloorManager.currentFloor >= 0)
            {
                if (shouldUpdate)
                {
                    UpdateTaxiwayMap();
                }
                Utils.AttemptEnableDisableGameObject(overlay, true);
                SetMaterialProperties(isM1CPU ? materialMac : material, isM1CPU);
            }
            else
            {
                Utils.AttemptEnableDisableGameObject(overlay, false);
                if (isM1CPU)
                {
                    material.SetInt("_Points_Length", 0);
                }
                else
                {
                    materialMac.SetInt("_Points_Length", 0);
                }
            }
        }

        public void TriggerTaxiwayUpdate()
        {
            shouldUpdate = true;
        }

        private void UpdateTaxiwayMap()
        {
            // Clearing the flag first means a further TriggerTaxiwayUpdate is needed before the
            // points are rebuilt again.
            shouldUpdate = false;
            if (displayMap)
            {
                var taxiwayNodes = Singleton<TaxiwayController>.Instance.Taxiways;
                var taxiwayData = new DynamicNoRemoveArray<Vector4>(16);
                for (int i = 0, length = taxiwayNodes.Count; i < length; i++)
                {
                    var node = taxiwayNodes[i];
                    int occupeeCount = node.occupeeRefs.Count;
                    if (occupeeCount > 0)
                    {
                        // Each point is the node's offset from the world center, then the occupant
                        // count times intensityApplifier, then intensityApplifierStart. For
                        // example, 3 occupants with an amplifier of 0.3 give a z of 0.9. Nodes
                        // with no occupants are left out.
                        taxiwayData.Add(new Vector4(
                            node.worldPosition.x - GridManager.worldSizeX / 2,
                            node.worldPosition.y - GridManager.worldSizeY / 2,
                            occupeeCount * intensityApplifier,
                            1 * intensityApplifierStart
                        ));
                    }
                }
                data = taxiwayData.ToArray();
            }
        }

        public void ReleaseBuffer()
        {
            buffer?.Dispose();
        }
    }
