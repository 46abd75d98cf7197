/*
 * Combines the meshes of every active MeshFilter under this object into one mesh on mergedFilters
 * and deactivates the source objects. Each part is baked with its localToWorldMatrix, so the
 * merged vertices are in world space, and the merge time is printed.
 */
using System.Diagnostics;
using UnityEngine;

public class MeshMerger : MonoBehaviour
{
    MeshFilter[] meshFilters;
    public MeshFilter mergedFilters;

    void Awake()
    {
        Stopwatch sw = Stopwatch.StartNew();
        meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];

        for (int i = 0; i < meshFilters.Length; i++)
        {
            combine[i].mesh = meshFilters[i].sharedMesh;
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            meshFilters[i].gameObject.SetActive(false);
        }
        mergedFilters.mesh = new Mesh();
        mergedFilters.mesh.CombineMeshes(combine);
        mergedFilters.gameObject.SetActive(true);
        print("Merge: " + sw.ElapsedMilliseconds + "ms");
    }
}
