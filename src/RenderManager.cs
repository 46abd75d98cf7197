/*
 * Draws every visible person each frame using one mesh per frame of a baked default animation.
 * Drawing uses GPU instancing, or one draw call per person on devices where instancing is switched
 * off. Awake bakes the animation frames and builds two batch arrays, lit and non-lit, with one
 * batch per frame mesh. LateUpdate filters people and advances each one's animation clock. It then
 * draws each person at once or adds them to the batch for their frame and inside/outside state,
 * and DrawBatch flushes and clears those batches.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Linq;
using System.Collections.Generic;
using FSG.MeshAnimator;

public class RenderManager : MonoBehaviour
{
      public bool useCulling = true;
      public PersonRenderBatch[] nonLitBatches;
      /// <summary>
      /// Indexed by animation frame: batches[k] holds the lit instances showing frame mesh k, and
      /// nonLitBatches uses the same indexing.
      /// </summary>
      public PersonRenderBatch[] batches;
      public Mesh testMesh;
      public float scaleZ = 0.01f;
      public float posZ = -0.05f;

      public MeshAnimation defaultAnimation;

      public Material material;
      public Material materialNonLit;
      public int instancesCount = 0;
      public int instancesNonLitCount = 0;

      public bool forceNoShadowRendering = false;

      /// <summary>
      /// Set by Awake when the version check matches. When true, LateUpdate draws each person
      /// directly and the batches stay empty.
      /// </summary>
      public bool renderOneByOne;

      /// <summary>
      /// Shared scratch array reused by every DrawBatch call; only the first Length entries are
      /// rebuilt before each instanced draw.
      /// </summary>
      private readonly Matrix4x4[] matrices = new Matrix4x4[Utils.maxInstancesPerBatch];

      private readonly int subMesh = 0;
      private readonly int layer = 0;

      private void Awake()
      {
            defaultAnimation.Initialize();
            defaultAnimation.GenerateFrames(testMesh);
            // Calls GenerateFrameIfNeeded for every index of the first mesh array in the first
            // generated entry, before that same array is copied below.
            for (int i = 0; i < defaultAnimation.generatedFrames.Values.ElementAt(0).Values.ElementAt(0).Length; i++)
            {
                  defaultAnimation.GenerateFrameIfNeeded(testMesh, i);
            }
            mpb = new MaterialPropertyBlock();
            List<Mesh>meshes = new List<Mesh>();
            meshes.AddRange(defaultAnimation.generatedFrames.Values.ElementAt(0).Values.ElementAt(0));
            int amountOfFrames = meshes.Count;
            // The frame count fixes the batch count, so a person's currentAnimatonFrame must lie
            // in 0..amountOfFrames-1 to index the batches in LateUpdate.
            batches = new PersonRenderBatch[amountOfFrames];
            nonLitBatches = new PersonRenderBatch[amountOfFrames];
            for (int i = 0; i < amountOfFrames; i++) {
                  batches[i] = new PersonRenderBatch(meshes[i], material);
                  nonLitBatches[i] = new PersonRenderBatch(meshes[i], materialNonLit);
            }
            renderPool = new SimplePoolHandler<PersonRenderData>(16, 1, true);
            mainCamera = CameraController.Instance.mainCamera;
            material.enableInstancing = true;
            materialNonLit.enableInstancing = true;
            string str = SystemInfo.graphicsDeviceVersion;
            if (str.Contains("Open")) {
                  try {
                        // Reads the characters at indexes 7 and 9 of the version string as single
                        // digits. For example, '3' and '3' give i=3 and take the fallback, while
                        // '4' and '5' keep instancing. A short string or a non-digit throws, is
                        // caught and logged, and instancing stays enabled.
                        int i = int.Parse(str[7].ToString());
                        int d = int.Parse(str[9].ToString());
                        if ((i == 4 && d <= 1) || i < 4) {
                              renderOneByOne = true;
                              material.enableInstancing = false;
                              materialNonLit.enableInstancing = false;
                        }
                  }
                  catch (Exception) {
                        Debug.LogError("Could not parse: " + SystemInfo.graphicsDeviceVersion);
                  }
            }
      }
      private DynamicSimpleArray<PersonController>persons;
      private MaterialPropertyBlock mpb;
      private Camera mainCamera;

      /// <summary>
      /// Per-person working values are kept in fields and overwritten on each iteration of
      /// LateUpdate rather than declared as locals.
      /// </summary>
      private Matrix4x4 personMatrix;
      public static SimplePoolHandler<PersonRenderData> renderPool;
      private MoveData md;
      private PersonModel personModel;
      private PersonController personController;
      private PersonAppearance personApperance;
      private PersonAnimationData personAnimationData;
      void LateUpdate() {
            persons = AirportController.Instance.GetAllPersonsDynamic();
            // The counters restart each frame and only decide whether DrawBatch runs. A person
            // dropped by a full batch is still counted.
            instancesCount = 0;
            instancesNonLitCount = 0;
            float time = Time.time;
            for (int i = 0; i < persons.Length; i++) {
                  personController = persons.array[i];
                  personModel = personController.PersonModel;
                  if (!personModel.isAtAirport || personModel.isPaused || !personModel.shouldRender) {
                        continue;
                  }
                  md = personModel.moveData;   
                  if(useCulling && !GenericMoveCamera.IsViewedByCamera(md.position)) {
                        continue;
                  }
                  personAnimationData = personModel.personAnimationData;
                  // Each person advances at most one frame per LateUpdate. With a combined speed
                  // of 2, the next tick is (1/30)/2 ≈ 0.0167 s later, so at low frame rates the
                  // animation slows rather than skipping frames. Math.Abs makes a negative speed
                  // tick at the same rate as a positive one.
                  if(time >= personAnimationData.nextTick) {
                        float playbackSpeed = Math.Abs(defaultAnimation.playbackSpeed * md.animationSpeed);
                        // A zero speed holds the current frame and leaves the tick due, so stepping
                        // continues once the speed resumes; the floor of 0.0001 caps very high speeds.
                        if (playbackSpeed > 0f) {
                              float tick = Math.Max(0.0001f, (1f / 30f) / playbackSpeed);
                              personAnimationData.nextTick = time + tick;
                              personAnimationData.lastFrameTime = time;
                              personAnimationData.StepThroughAnimation();
                        }
                  }
                  personApperance = personModel.personApperance;
                  if (renderOneByOne) 
                  {
                        // One-element arrays give this person's values to instance 0 of a
                        // non-instanced draw. The same block is reused and overwritten for every
                        // person.
                        mpb.SetVectorArray("_SkinColor", new Vector4[] { personApperance.personSkinColorVector });
                        mpb.SetVectorArray("_ShirtColor", new Vector4[] { personApperance.personClothingColorVector });
                        mpb.SetVectorArray("_PantsColor", new Vector4[] { personApperance.personPantsColorVector });
                        mpb.SetVectorArray("_HairColor", new Vector4[] { personApperance.personHairColorVector });
                        mpb.SetVectorArray("_ShoesColor", new Vector4[] { personApperance.personShoeColorVector });
                        mpb.SetFloatArray("_DetailType", new float[] { personController.GetPersonType() });
                        Utils.CreateMatrix(md.position, md.rotation, md.scale, out personMatrix);
                        if (personController.isInside) {
                              // isInside selects the non-lit material. Both paths take the mesh
                              // for the person's current frame from the batch arrays without
                              // adding to them.
                              Graphics.DrawMesh(nonLitBatches[personAnimationData.currentAnimatonFrame].mesh, personMatrix, materialNonLit, layer, mainCamera, subMesh, mpb);
                        }
                        else {
                              Graphics.DrawMesh(batches[personAnimationData.currentAnimatonFrame].mesh, personMatrix, material, layer, mainCamera, subMesh, mpb);
                        }
                        continue;
                  }
                  // Batched path: people inside go to the non-lit batch for their frame and
                  // everyone else to the lit batch. The continue stops a person from being added
                  // twice.
                  if (personController.isInside) {
                        instancesNonLitCount++;
                        nonLitBatches[personAnimationData.currentAnimatonFrame].AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref personApperance.personSkinColorVector, ref personApperance.personClothingColorVector, ref personApperance.personPantsColorVector, ref personApperance.personHairColorVector, ref personApperance.personShoeColorVector, personController.GetPersonType());
                        continue;
                  }

                  instancesCount++;
                  batches[personAnimationData.currentAnimatonFrame].AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref personApperance.personSkinColorVector, ref personApperance.personClothingColorVector, ref personApperance.personPantsColorVector, ref personApperance.personHairColorVector, ref personApperance.personShoeColorVector, personController.GetPersonType());
            }
            // In one-by-one mode everything was already drawn in the loop, so the batches are left
            // untouched.
            if (renderOneByOne) {
                  return;
            }
            if (instancesNonLitCount > 0) {
                  DrawBatch(nonLitBatches, materialNonLit);
            }
            if (instancesCount > 0) {
                  DrawBatch(batches, material);
            }
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      private void DrawBatch(PersonRenderBatch[] renderBatches, Material material) {
            for (int i = 0; i < renderBatches.Length; i++) {
                  PersonRenderBatch renderBatch = renderBatches[i];
                  if (renderBatch.Length == 0) {
                        continue;
                  }
                  // The full arrays are uploaded, including stale slots beyond Length; only the
                  // first Length instances are drawn.
                  mpb.SetVectorArray("_SkinColor", renderBatch.skinColors);
                  mpb.SetVectorArray("_ShirtColor", renderBatch.shirtColors);
                  mpb.SetVectorArray("_PantsColor", renderBatch.pantsColors);
                  mpb.SetVectorArray("_HairColor", renderBatch.hairColors);
                  mpb.SetVectorArray("_ShoesColor", renderBatch.shoeColors);
                  mpb.SetFloatArray("_DetailType", renderBatch.types);
                  for (int t = 0; t < renderBatch.Length; t++) {
                        Utils.CreateMatrix(ref renderBatch.position[t], ref renderBatch.rotation[t], ref renderBatch.scale[t], out matrices[t]);
                  }
                  // With forceNoShadowRendering this overload turns shadow casting and receiving
                  // off; otherwise Unity's defaults apply.
                  if (forceNoShadowRendering) {
                        Graphics.DrawMeshInstanced(renderBatch.mesh, subMesh, material, matrices, renderBatch.Length, mpb, ShadowCastingMode.Off, false, layer);
                  }
                  else {
                        Graphics.DrawMeshInstanced(renderBatch.mesh, subMesh, material, matrices, renderBatch.Length, mpb);
                  }
                  // Clearing after the draw is what empties the batch for the next LateUpdate. An
                  // empty batch is skipped above and never cleared, which does nothing since its
                  // Length is already zero.
                  renderBatch.Clear();
            }
      }
}
