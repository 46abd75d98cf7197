/*
 * Switches an object's lights and light-dependent materials on and off as its parent
 * PlaceableObject is placed, built, activated, deactivated, shown or hidden, and as the
 * LightController changes lighting. Awake resolves the IToggleable components, subscribes to the
 * placed event and sets an initial state; NotifyOnPlaced subscribes to the remaining events, and
 * RemoveFromWorld unsubscribes. Every change goes through ToggleLights, which applies the
 * always-on, always-off, floor and build-state rules, then toggles the lights at once or one by
 * one in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ObjectLightHandler : MonoBehaviour, IObserverOnPlaced, IObserverOnBuild, IObserverOnRemove, IObserverOnActivate, IObserverOnDeactivate, IObserverOnShowHide
{
    public PlaceableObject parentObject;

    [Tooltip("Fill with the folders containing sprite renders with lights.")]
    public Transform[] lights;

    private IToggleable[] lightsToggleable;
    private Coroutine toggleLightsCoroutine;

    public Enums.LightingMode lightingMode;
    public bool lightsIsFolder;
    public bool alwaysOn = false;
    public bool alwaysOff = false;

    public SpriteRenderer[] spriteMaterialToToggle;
    public MeshRenderer[] meshRendererMaterialToToggle;

    public Material meshMateralUnlit;
    public Material meshMateralLit;

    void Awake()
    {
        if(parentObject == null)
        {
            Debug.LogError("Parent object must be assinged for Object Light Handler!");
        }

        // Only the placed event is joined here; the others wait until NotifyOnPlaced.
        parentObject.SubscribeToPlaced(this);

        // In folder mode every direct child of each entry is checked and children without an
        // IToggleable are skipped, so the array can be shorter than the child count; otherwise
        // each entry itself is used and index i matches lights[i].
        if (lightsIsFolder)
        {
            List<IToggleable> lightsTemp = new List<IToggleable>();

            for (int i = 0; i < lights.Length; i++)
            {
                for (int j = 0; j < lights[i].childCount; j++)
                {
                    var toggleable = lights[i].GetChild(j).GetComponent<IToggleable>();
                    if (toggleable != null)
                    {
                        lightsTemp.Add(toggleable);
                    }
                    else
                    {
                        Debug.LogError("Could not get IToggleable component! Make sure appropriate script has been attached on " + parentObject.ObjectName + ".");
                    }
                }
            }
            lightsToggleable = lightsTemp.ToArray();
        }
        else
        {
            lightsToggleable = new IToggleable[lights.Length];

            for (int i = 0; i < lights.Length; i++)
            {
                var toggleable = lights[i].GetComponent<IToggleable>();
                if (toggleable != null)
                {
                    lightsToggleable[i] = toggleable;
                }
                else
                {
                    Debug.LogError("Could not get IToggleable component! Make sure appropriate script has been attached " + parentObject.ObjectName + ".");
                }
            }
        }

        // overrideLights skips the placed, built and activated checks, so the first state follows
        // only the controller's outside-light flag and alwaysOff.
        ToggleLights(Singleton<LightController>.Instance.OutsideLightsShouldBeTurnedOn, true);
    }

    /// <summary>
    /// Called from PlaceableObject after this object has been placed while loading (so all objects are ready to receive placement notifications)
    /// </summary>
    public void NotifyOnPlaced()
    {
        // Always subscribe to build notifications as the building may start out unbuilt

        ToggleLights(false);

        // Lights are switched off first because the object may not be built yet; build, activate
        // and show/hide events turn them back on.
        Singleton<LightController>.Instance.SubscribeToShowHide(this);
        parentObject.SubscribeToBuild(this);
        parentObject.SubscribeToRemove(this);
        parentObject.SubscribeToActivate(this);
        parentObject.SubscribeToDeactivate(this);
        parentObject.SubscribeToShowHide(this);

        // Mesh materials are then set from the outside-light flag, regardless of the off state
        // just applied.
        SetMeshRendererMaterial(Singleton<LightController>.Instance.OutsideLightsShouldBeTurnedOn);
    }

    public void NotifyOnBuild()
    {
        if (parentObject.ShouldShowOnFloor(FloorManager.currentFloor))
        {
            ToggleLights(true);
        }
    }

    public void NotifyOnRemove()
    {
        Singleton<LightController>.Instance.UnsubscribeFromShowHide(this);
    }

    public void NotifyOnActivate()
    {
        if (parentObject.ShouldShowOnFloor(FloorManager.currentFloor))
        {
            // Activation and deactivation allow the timed path but skip its random start delay, so
            // the lights begin changing at once.
            ToggleLights(true, false, true, true);
        }
    }

    public void NotifyOnDeactivate()
    {
        ToggleLights(false, false, true, true);
    }
    public void NotifyOnShowHide(bool value, bool forceValue = false)
    {
        // forceValue is passed as allowTimedToggle, so a show/hide with forceValue set can stagger
        // the change.
        ToggleLights(value, false, forceValue);
    }
        
    public void ToggleLights(bool value, bool overrideLights = false, bool allowTimedToggle = false, bool invokedFromActivateDeactivate = false)
    {
        // alwaysOff wins even when overrideLights is set.
        if (alwaysOff) value = false;

        if (!overrideLights)
        {
            // Without an override, the value is forced off when structure lights are off and the
            // object is on floor 0 or above (unless alwaysOn), when structure lights are on but
            // the object is not shown on the current floor, or when the parent is not placed,
            // built and activated.
            if (!alwaysOn && !Singleton<LightController>.Instance.AirportStructureLightsShouldBeTurnedOn(-1) && parentObject.Floor >= 0)
            {
                value = false;
            }

            if (Singleton<LightController>.Instance.AirportStructureLightsShouldBeTurnedOn(-1) && !parentObject.ShouldShowOnFloor(FloorManager.currentFloor))
            {
                value = false;
            }

            if (!parentObject.isPlaced || !parentObject.isBuilt || !parentObject.isActivated)
            {
                value = false;
            }
        }

        // Any pending timed toggle is stopped so it cannot later overwrite this newer value.
        if (toggleLightsCoroutine != null) StopCoroutine(toggleLightsCoroutine);

        // Coroutines cannot start on an inactive GameObject, so an inactive object takes the
        // instant path, as do Instant mode and calls that do not allow a timed toggle.
        if (lightingMode == Enums.LightingMode.Instant || !allowTimedToggle || !gameObject.activeInHierarchy)
        {
            for (int i = 0; i < lightsToggleable.Length; i++)
            {
                lightsToggleable[i].Toggle(value);
            }
        }
        else
        {
            toggleLightsCoroutine = StartCoroutine(ToggleLightsTimed(value, invokedFromActivateDeactivate));
        }

        //For Updating custome lighting material

        // Set these manually instead of asking from Singleton, this is later used in material swapping
        int tempLayer = !value ? 0 : 9;
        // On gives layer 9 with the non-lit material, off gives layer 0 with the external sprites
        // material; the colour is light gray either way.
        Material tempMaterial = value ? SingletonNonDestroy<DataPlaceholderMaterials>.Instance.nonLitMateral : SingletonNonDestroy<DataPlaceholderMaterials>.Instance.externalSpritesMaterial;
        Color tempColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;

        for (int i = 0; i < spriteMaterialToToggle.Length; i++)
        {
            spriteMaterialToToggle[i].gameObject.layer = tempLayer;
            spriteMaterialToToggle[i].material = tempMaterial;
            spriteMaterialToToggle[i].color = tempColor;
        }

        SetMeshRendererMaterial(value);
    }

    void SetMeshRendererMaterial(bool value)
    {
        for (int i = 0; i < meshRendererMaterialToToggle.Length; i++)
        {
            // Lit material when value is true, unlit otherwise.
            meshRendererMaterialToToggle[i].material = value ? meshMateralLit : meshMateralUnlit;
        }
    }

    /// <summary>
    /// Waits a random 0 to 10 seconds unless told to skip it, then switches one light per
    /// Utils.shortWait so they change in sequence.
    /// </summary>
    IEnumerator ToggleLightsTimed(bool value, bool ingoreInitialYield)
    {
        if (!ingoreInitialYield)
        {
            yield return new WaitForSeconds(Utils.RandomRangeF(0f, 10f));
        }

        for (int i = 0; i < lightsToggleable.Length; i++)
        {
            lightsToggleable[i].Toggle(value);
            yield return Utils.shortWait;
        }
    }

    public void RemoveFromWorld()
    {
        // If this destroys the object we don't knew about destruction
        try
        {
            Singleton<LightController>.Instance.UnsubscribeFromShowHide(this);
        }
        catch { }

        // Parent subscriptions made in NotifyOnPlaced are undone only while the parent still
        // exists.
        if(parentObject != null)
        {
            parentObject.UnsubscribeFromBuild(this);
            parentObject.UnsubscribeFromRemove(this);
            parentObject.UnsubscribeFromActivate(this);
            parentObject.UnsubscribeFromDeactivate(this);
            parentObject.UnsubscribeFromShowHide(this);
        }
    }
}
