/*
 * Extends the pooled RenderData with five per-instance colour arrays, which are filled in step
 * with the base transform arrays.
 */
using UnityEngine;
public class PersonRenderData : RenderData {
      public readonly Vector4[] skinColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector4[] shirtColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector4[] pantsColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector4[] hairColors = new Vector4[Utils.maxInstancesPerBatch];
      public readonly Vector4[] shoeColors = new Vector4[Utils.maxInstancesPerBatch];
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public void Add(ref Vector3 position, ref Quaternion rotation, ref Vector3 scale, ref Vector4 skinColor, ref Vector4 shirtColor, ref Vector4 pantsColor, ref Vector4 hairColor, ref Vector4 shoeColor, float personType) {
            skinColors[Length] = skinColor;
            shirtColors[Length] = shirtColor;
            pantsColors[Length] = pantsColor;
            hairColors[Length] = hairColor;
            shoeColors[Length] = shoeColor;
            Add(ref position, ref rotation, ref scale, personType);
      }
}
