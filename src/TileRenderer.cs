/*
 * Holds the fields for instanced indirect drawing of tiles: mesh, material, position and argument
 * buffers, bounds, positions and terminal areas.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileRenderer : MonoBehaviour
{
    public Mesh mesh;
    public Material material;
    ComputeBuffer positionBuffer;
    ComputeBuffer argsBuffer;
    readonly uint[] args = new uint[5] { 0, 0, 0, 0, 0 };
    Bounds bound;
    public Vector3 boundSize;
    readonly List<Vector4> positions = new List<Vector4>();
    List<TerminalArea> terminalAreas;
}
