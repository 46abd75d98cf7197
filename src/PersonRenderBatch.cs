/*
 * Collects per-instance transforms, five colour channels and a type value for one mesh and
 * material into fixed parallel arrays. A caller fills it during a frame, hands the arrays to an
 * instanced draw and then clears it. Slot n of every array belongs to the same instance, and
 * Length tells how many slots are live.
 */
using UnityEngine;
using System;
[Serializable]
public class PersonRenderBatch {
      public Mesh mesh;
      public readonly Vector4[] skinColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector4[] shirtColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector4[] pantsColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector4[] hairColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector4[] shoeColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector3[] position = new Vector3[Utils.maxInstancesPerBatch];
      public readonly Quaternion[] rotation = new Quaternion[Utils.maxInstancesPerBatch];
      public readonly Vector3[] scale = new Vector3[Utils.maxInstancesPerBatch];
      public readonly float[] types = new float[Utils.maxInstancesPerBatch];
      public Material material;
      /// <summary>
      /// Number of filled slots. Entries at or beyond it keep stale data from earlier fills,
      /// because Clear only resets this count.
      /// </summary>
      public int Length;
      public PersonRenderBatch(Mesh mesh, Material material) {
            this.mesh = mesh;
            this.material = material;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public void AddMatrixes(ref Vector3 position, ref Quaternion rotation, 
                              ref Vector3 scale, ref Vector4 skinColor, 
                              ref Vector4 shirtColor, ref Vector4 pantsColor, 
                              ref Vector4 hairColor, ref Vector4 shoeColor, float personType) {
            // Once Length equals the array size, further calls change nothing until Clear, so
            // Length never passes the capacity and extra instances are dropped without notice.
            if (Length >= Utils.maxInstancesPerBatch) {
                  return;
            }
            skinColors[Length] = skinColor;
            shirtColors[Length] = shirtColor;
            pantsColors[Length] = pantsColor;
            hairColors[Length] = hairColor;
            shoeColors[Length] = shoeColor;
            this.position[Length] = position;
            this.rotation[Length] = rotation;
            this.scale[Length] = scale;
            types[Length] = personType;
            Length++;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public void Clear() {
            Length = 0;
      }
}
