/*
 * Holds parallel transform and type arrays for up to maxInstancesPerBatch instances as a poolable
 * object. It fills slots in call order and empties by resetting the count.
 */
using UnityEngine;
public class RenderData : IPoolableObject {
      public readonly Vector3[] position = new Vector3[Utils.maxInstancesPerBatch];
      public readonly Quaternion[] rotation = new Quaternion[Utils.maxInstancesPerBatch];
      public readonly Vector3[] scale = new Vector3[Utils.maxInstancesPerBatch];
      public readonly float[] types = new float[Utils.maxInstancesPerBatch];
      public int Length;
      /// <summary>
      /// Always reports the Unspecified pool type.
      /// </summary>
      public Enums.ObjectPoolType ObjectPoolType {
            get {
                  return Enums.ObjectPoolType.Unspecified;
            }
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public void Add(ref Vector3 position, ref Quaternion rotation, 
                              ref Vector3 scale, float type) {
            this.position[Length] = position;
            this.rotation[Length] = rotation;
            this.scale[Length] = scale;
            types[Length] = type;
            // Length is advanced only after all four arrays are written, so slot Length-1 holds a
            // complete entry.
            Length++;
      }
      public void Initialize() {}
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public void Launch() {}
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public void Reset() => Length = 0;
}
