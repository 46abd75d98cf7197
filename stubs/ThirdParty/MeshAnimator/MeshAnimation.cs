// Stand-in for the Mesh Animator package (namespace FSG.MeshAnimator): a baked vertex animation.
// It holds the vertex positions of each frame and builds one mesh per frame from a base mesh.
using System.Collections.Generic;
using UnityEngine;

namespace FSG.MeshAnimator
{
    public class MeshAnimation : ScriptableObject
    {
        /// <summary>Playback speed multiplier of the animation.</summary>
        public float playbackSpeed = 1f;

        /// <summary>Vertex positions of each frame, in the base mesh's vertex order. Without any, the animation is the base pose alone.</summary>
        public Vector3[][] frameVertices;

        /// <summary>The built frame meshes: by base mesh, then by animation name.</summary>
        public Dictionary<Mesh, Dictionary<string, Mesh[]>> generatedFrames;

        private int FrameCount { get { return frameVertices != null && frameVertices.Length > 0 ? frameVertices.Length : 1; } }

        public void Initialize()
        {
            if (generatedFrames == null)
            {
                generatedFrames = new Dictionary<Mesh, Dictionary<string, Mesh[]>>();
            }
        }

        /// <summary>Makes room for this animation's frames of baseMesh; each frame is built by GenerateFrameIfNeeded.</summary>
        public void GenerateFrames(Mesh baseMesh)
        {
            Initialize();
            Dictionary<string, Mesh[]> byAnimation;
            if (!generatedFrames.TryGetValue(baseMesh, out byAnimation))
            {
                byAnimation = new Dictionary<string, Mesh[]>();
                generatedFrames.Add(baseMesh, byAnimation);
            }
            if (!byAnimation.ContainsKey(name ?? ""))
            {
                byAnimation.Add(name ?? "", new Mesh[FrameCount]);
            }
        }

        /// <summary>Builds the mesh of one frame from baseMesh unless it is already built.</summary>
        public void GenerateFrameIfNeeded(Mesh baseMesh, int frame)
        {
            GenerateFrames(baseMesh);
            Mesh[] frames = generatedFrames[baseMesh][name ?? ""];
            if (frames[frame] != null)
            {
                return;
            }
            Mesh mesh = new Mesh();
            mesh.name = baseMesh.name + " frame " + frame;
            mesh.vertices = frameVertices != null && frame < frameVertices.Length ? (Vector3[])frameVertices[frame].Clone() : baseMesh.vertices;
            mesh.triangles = baseMesh.triangles;
            mesh.normals = baseMesh.normals;
            mesh.uv = baseMesh.uv;
            frames[frame] = mesh;
        }
    }
}
