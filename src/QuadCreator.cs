/*
 * On Start, builds a size × size grid of unit-spaced quads, merges them into one mesh on this
 * object and prints how long it took. A temporary child object positions each quad, and CreateMesh
 * makes a new quad mesh for every cell.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class QuadCreator : MonoBehaviour
{
    public float width = 1.0F;
    public float height = 1.0F;
    public Material material;

    public int size = 10;

    public void Start()
    {
        gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
        Stopwatch sw = Stopwatch.StartNew();
        // One entry per cell: size 10 gives 100 quads, 400 vertices and 600 indices in the merged
        // mesh.
        CombineInstance[] combine = new CombineInstance[size * size];
        GameObject obj = new GameObject("Dummy");
        obj.transform.SetParent(transform, false);
        int index = 0;
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                combine[index].mesh = CreateMesh();
                obj.transform.localPosition = new Vector3(x, y, 0);
                // The child's world matrix multiplied by this object's inverse yields the quad's
                // transform in this object's local space, so the merged mesh follows this object's
                // own transform.
                combine[index].transform = transform.worldToLocalMatrix * obj.transform.localToWorldMatrix;
                index++;
            }
        }
        // Destroy is deferred to the end of the frame; the matrices were already captured above.
        Destroy(obj);
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.mesh = new Mesh();
        meshFilter.mesh.CombineMeshes(combine);
        print("Combined " + (size * size) + " tiles in: " + sw.Elapsed.TotalMilliseconds + "ms");
    }

    Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();

        Vector3[] vertices = new Vector3[4]
        {
            new Vector3(0, 0, 0),
            new Vector3(width, 0, 0),
            new Vector3(0, height, 0),
            new Vector3(width, height, 0)
        };
        mesh.vertices = vertices;

        // Seen from -z, both triangles wind clockwise, Unity's front face, matching the -forward
        // normals.
        int[] tris = new int[6]
        {
            // lower left triangle
            0, 2, 1,
            // upper right triangle
            2, 3, 1
        };
        mesh.triangles = tris;

        Vector3[] normals = new Vector3[4]
        {
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward
        };
        mesh.normals = normals;

        Vector2[] uv = new Vector2[4]
        {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(0, 1),
            new Vector2(1, 1)
        };
        mesh.uv = uv;

        return mesh;
    }
}
