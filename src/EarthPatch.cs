using UnityEngine;

/// <summary>
/// Holds the components of one ground patch, gathered once so callers avoid repeated lookups.
/// </summary>
public class EarthPatch
    {
        public readonly Transform transform;
        public readonly SelfDestroy selfDestroy;
        public readonly FloorSpriteRenderToggler floorSpriteRenderToggler;
        public readonly SpriteRenderer spriteRenderer;

        public GameObject GameObject => transform.gameObject;
        /// <summary>
        /// The position takes x and y from the transform and z from the floor number held by the
        /// floor toggler, matching the convention that z carries the floor.
        /// </summary>
        public Vector3 Position => new Vector3(transform.position.x, transform.position.y, floorSpriteRenderToggler.Floor);

        public EarthPatch(Transform transform, SelfDestroy selfDestroy, FloorSpriteRenderToggler floorSpriteRenderToggler, SpriteRenderer spriteRenderer)
        {
            this.transform = transform;
            this.selfDestroy = selfDestroy;
            this.floorSpriteRenderToggler = floorSpriteRenderToggler;
            this.spriteRenderer = spriteRenderer;
        }
    }
