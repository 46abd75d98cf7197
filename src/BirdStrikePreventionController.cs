/*
 * A placeable bird deterrent whose radius, held between 32 and 128 by its setter, drives both its
 * Power and its operations cost. Once built, it registers with EnvironmentController and
 * EconomyController. When loaded from a save already built, it registers on placement instead.
 * Remove takes it off the environment's deterrent list. Selecting it starts a coroutine that
 * repeatedly expands a ring and/or a scaled sphere out to the radius until deselection ends the
 * loop.
 */
using System.Collections;
using UnityEngine;

public class BirdStrikePreventionController : PlaceableStructure, IMultiSelectable, IGameWorldClickHandler
{
    public const float MIN_RADIUS = 32;
    public const float MAX_RADIUS = 128;
    /// <summary>
    /// Used both as a multiplier in Power and as the base and rounding step in GetOperationsCost.
    /// </summary>
    private const float intensity = 10;
    private Transform headTransform;
    private LineRenderer animatedRadius;
    private bool animatingRadius = false;
    private Coroutine radiusRoutine;
    private Transform areaObject;

    public bool radius2d;
    public bool radius3d;
    public float radiusZMod;

    /// <summary>
    /// The default is assigned directly, not through the clamping setter, but it already lies
    /// inside 32–128.
    /// </summary>
    private float radius = 60.8f;

    public float Radius
    {
        get { return radius; }
        set { radius = Utils.Clamp(value, MIN_RADIUS, MAX_RADIUS); }
    }

    public float NormalizedRadius
    {
        get { return Utils.Map(radius, MIN_RADIUS, MAX_RADIUS, 0, 1); }
    }

    public float Power
    {
        get
        {
            // Grows with the square of the normalized radius, and 25 is added before rounding with
            // a step of 5.
            return Utils.RoundToNearestGivenNumber((NormalizedRadius * NormalizedRadius * 4 * Mathf.PI) * intensity + 25, 5);
        }
    }

    public override float OperationsCost
    {
        get
        {
            return GetOperationsCost();
        }
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        headTransform = spriteTransform.Find("Head");
        headTransform.eulerAngles = new Vector3(0, 0, Utils.RandomRangeF(0, 360));
        animatedRadius = base.transform.Find("Radius/AnimatedRadius").GetComponent<LineRenderer>();
        animatedRadius.enabled = false;

        areaObject = base.transform.Find("Radius/Sphere");
        Utils.AttemptEnableDisableGameObject(areaObject.gameObject, false);

        //Apparently structures that are loaded in will not run the bird strike prevention method; lucky us
        if (spawnFromSerializable && isBuilt)
        {
            // This registration happens before base.ChangeToPlaced runs.
            Singleton<EnvironmentController>.Instance.AddBirdDeterent(this);
            Singleton<EconomyController>.Instance.AddToOperationCostables(this);
        }

        base.ChangeToPlaced(setFolder);
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);
        Singleton<EconomyController>.Instance.AddToOperationCostables(this);
        Singleton<EnvironmentController>.Instance.AddBirdDeterent(this);
    }

    public override void Remove()
    {
        base.Remove();
        Singleton<EnvironmentController>.Instance.RemoveBirdDeterent(this);
    }

    public void ShowRadius()
    {
        // The static ring uses 35 points, the same count the animated ring uses.
        Singleton<ConnectionLineController>.Instance.SpawnRadius(Position, SingletonNonDestroy<DataPlaceholderColors>.Instance.blue, Radius, 35, 3f);

        // Any running animation is stopped first, so repeated selection never leaves two loops
        // driving the same LineRenderer.
        if (radiusRoutine != null)
        {
            StopCoroutine(radiusRoutine);
        }

        radiusRoutine = StartCoroutine(AnimateRadius());
    }

    public IEnumerator AnimateRadius()
    {
        animatingRadius = true;
        animatedRadius.numCapVertices = 0;
        animatedRadius.widthMultiplier = 1;
        animatedRadius.positionCount = 35;
        animatedRadius.sortingLayerName = "Weather";
        animatedRadius.startColor = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.blue, 0.5f);
        animatedRadius.endColor = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.blue, 0.5f);
        animatedRadius.loop = true;
        float tempRadius = 0f;

        while (animatingRadius)
        {
            // The ring grows 0.5 units per tick. WaitForSecondsRealtime ignores time scale, so the
            // pulse keeps its speed even when the game is paused. At the default radius of 60.8,
            // one pulse takes about 121 ticks.
            tempRadius += 0.5f;
            // Alpha is computed before the wrap check, so the ring fades from near 1 toward 0 as
            // it expands outward.
            float alpha = (1 - (tempRadius / Radius));

            if(tempRadius >= Radius)
            {
                tempRadius = 0.5f;
            }

            if (radius2d)
            {
                if (!animatedRadius.enabled)
                {
                    animatedRadius.enabled = true;
                }

                animatedRadius.startColor = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.blue, alpha);
                animatedRadius.endColor = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.blue, alpha);
                animatedRadius.SetPositions(Utils.GetRadius(Position, tempRadius, 35));

            } else if (animatedRadius.enabled)
            {
                animatedRadius.enabled = false;
            }

            if (radius3d)
            {
                if (!areaObject.gameObject.activeInHierarchy)
                {
                    Utils.AttemptEnableDisableGameObject(areaObject.gameObject, true);
                }

                // The depth axis is scaled by radiusZMod rather than by the diameter.
                areaObject.localScale = new Vector3(tempRadius * 2, tempRadius * 2, tempRadius * radiusZMod);

            } else if (areaObject.gameObject.activeInHierarchy)
            {
                Utils.AttemptEnableDisableGameObject(areaObject.gameObject, false);
            }

            yield return new WaitForSecondsRealtime(0.01f);
        }

        // This runs once StopAnimation clears the flag, hiding both visuals.
        animatedRadius.enabled = false;
        Utils.AttemptEnableDisableGameObject(areaObject.gameObject, false);

        yield return null;
    }

    public void StopAnimation()
    {
        animatingRadius = false;
    }

    /// <summary>
    /// Takes a value from 0 to 1, and the Radius setter clamps the mapped result to 32–128.
    /// </summary>
    public void SetRadius(float value)
    {
        Utils.Clamp(value, 0, 1);
        Radius = Utils.Map(value, 0, 1, MIN_RADIUS, MAX_RADIUS);
    }

    private float GetOperationsCost()
    {
        // intensity^(NormalizedRadius − 1) goes from 0.1 at normalized 0 to 1 at normalized 1, so
        // larger radii cost disproportionately more.
        return Utils.RoundToNearestGivenNumber((Mathf.Pow(intensity, NormalizedRadius - 1) * Power + 4) * 3, intensity);
    }

    public void HighlightSelected(bool status)
    {
        if (status)
        {
            ShowRadius();
        }
        else
        {
            StopAnimation();
        }
    }

    public bool IsMultiCompatible(IMultiSelectable other)
    {
        return other is BirdStrikePreventionController;
    }

    /// <summary>
    /// The base state is restored first; the radius is then written straight to the field,
    /// bypassing the clamp.
    /// </summary>
    public void SetObjectFromSerializer(BirdPreventionSystemSerializable bspsSerializable)
    {
        base.SetObjectFromSerializer(bspsSerializable);
        radius = bspsSerializable.radius;
    }
}
