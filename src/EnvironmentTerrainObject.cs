using UnityEngine;
using Climate = Enums.Climate;
using EnvironmentTerrainObjectType = Enums.EnvironmentTerrainObjectType;
using QualityType = Enums.QualityType;
using ThreeStepScale = Enums.ThreeStepScale;

/// <summary>
/// Scenery tree, palm or rock. It always counts as not placed by the player. Placing it subscribes
/// it to season changes, and Remove unsubscribes it.
/// </summary>
public class EnvironmentTerrainObject : PlaceableStructure, IObserverSeasonChange
{
    [Space]
    [Header("--- Environment Terrain Object ---")]
    public EnvironmentTerrainObjectType terrainObjectType;
    public int terrainObjectSpriteIndex;
    public Color currentColor; //use to alter ground appearance based on season changes
    //color indices for seasonal ground colors
    private int winterColorIndex;
    private int springColorIndex;
    private int summerColorIndex;
    private int autumnColorIndex;
    //component references
    private MeshRenderer meshRenderer;
    private Transform stem;

    public override bool IsNotPlacedByPlayer
    {
        get { return true; }
    }

    private void Awake()
    {
        //overrides parent class Awake to use a reference to be able to scale it
        base.Awake();

        //assign component references
        meshRenderer = spriteTransform.Find("MaterialQuad").GetComponent<MeshRenderer>();
        stem = spriteTransform.Find("Stem").GetComponent<Transform>();

        //set appearance based on climate for placeholder trees/palms
        if (terrainObjectType != EnvironmentTerrainObjectType.Rock && SaveLoadGameDataController.loadComplete)
        {
            Climate currentClimate = WeatherController.Instance.Climate;
            // Only after loading completes, any type but Rock becomes a palm in tropical or desert
            // climates and a tree otherwise. This overwrites the serialized inspector value.
            terrainObjectType = currentClimate == Climate.Tropical || currentClimate == Climate.Desert ? EnvironmentTerrainObjectType.Palm : EnvironmentTerrainObjectType.Tree;
        }
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        //do base funtionality
        base.ChangeToPlaced(setFolder);

        //set appearance if not spawned from serialized data
        if (!spawnFromSerializable)
            SetAppearance(terrainObjectType); //set random appearance

        //watch for seasonal changes
        EnvironmentController.Instance.SubscribeToSeasonChange(this);
    }

    /// <summary>
    /// Polar picks one random winter colour and applies it without subscribing. Desert does
    /// nothing. Every other climate subscribes to seasonal recolouring.
    /// </summary>
    public void SetForClimate(Climate climate)
    {
        //desert is probably always going to be repurposed as meadow only here, so leaving for consistency
        if (climate == Climate.Polar || climate == Climate.Desert)
        {
            //climate driven ones aren't affected by seasonal changes since they're meant to replace the seasonal colours
            if (climate == Climate.Polar)
            {
                winterColorIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.winterTerrainColors);
                currentColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.winterTerrainColors[winterColorIndex];
                SetMaterialProperties(EnvironmentController.terrainPropertyBlock);
            }
        }
        else
            EnvironmentController.Instance.SubscribeToSeasonChange(this); //watch for seasonal changes as default
    }

    public override void Remove()
    {
        //stop watching for season change events when removed
        EnvironmentController.Instance.UnsubscribeFromSeasonChange(this);
        base.Remove();
    }

    public override Variation[] GetVariations()
    {
        Variation[] variations =
        {
            new(ThreeStepScale.Small, QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.treeIcon, LocalizationManager.GetLocalizedValue("placeable-panel.key.tree-button")),
            new(ThreeStepScale.Small, QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderStructures>.Instance.rockIcon, LocalizationManager.GetLocalizedValue("EnvironmentTerrainObject.cs.key.0"))
        };

        return variations;
    }

    private int GetObjectSpriteIndex(EnvironmentTerrainObjectType objectType)
    {
        // These ranges must stay in step with SpriteIndexMismatch, which accepts a tree at 6 or
        // below, a palm from 7 to 9 and a rock from 10 up.
        switch (objectType)
        {
            case EnvironmentTerrainObjectType.Tree:
                return Utils.RandomRangeI(0, 6);
            case EnvironmentTerrainObjectType.Palm:
                return Utils.RandomRangeI(7, 9);
            case EnvironmentTerrainObjectType.Rock:
                return Utils.RandomRangeI(10, 15);
            default:
                return 0;
        }
    }

    private float GetObjectSizeIndex(EnvironmentTerrainObjectType objectType)
    {
        // Scale is a random factor times 3. For example, a tree gets 0.75–1.25, which becomes
        // 2.25–3.75.
        switch (objectType)
        {
            case EnvironmentTerrainObjectType.Tree:
                return Utils.RandomRangeF(.75f, 1.25f) * 3;
            case EnvironmentTerrainObjectType.Palm:
                return Utils.RandomRangeF(1, 1.75f) * 3;
            case EnvironmentTerrainObjectType.Rock:
                return Utils.RandomRangeF(.75f, 1) * 3;
            default:
                return 0;
        }
    }

    private float GetObjectHeight(EnvironmentTerrainObjectType objectType)
    {
        // Always zero or negative, because it is stored as the sprite's local z and read back from
        // there when saving. SetStem negates it for palms.
        switch (objectType)
        {
            case EnvironmentTerrainObjectType.Tree:
                return -Utils.RandomRangeF(.2f, .49f);
            case EnvironmentTerrainObjectType.Palm:
                return -Utils.RandomRangeF(2f, 4f);
            case EnvironmentTerrainObjectType.Rock:
                return -Utils.RandomRangeF(.005f, .05f);
            default:
                return 0;
        }
    }

    private Color GetObjectColor(EnvironmentTerrainObjectType objectType)
    {
        switch (objectType)
        {
            // Only trees store per-season indices. SetColor reads them, so a tree must pass
            // through here before its first SetColor.
            case EnvironmentTerrainObjectType.Tree:
                //seasonal colors are trees specific currently since other environment objects don't change with season

                //need to generate indices for each of 4 seasons
                winterColorIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.winterTerrainColors);
                springColorIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.springTerrainColors);
                summerColorIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.summerTerrainColors);
                autumnColorIndex = Utils.RandomIndexInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.autumnTerrainColors);

                currentColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.springTerrainColors[springColorIndex]; // trees start spring color default

                return currentColor;
            case EnvironmentTerrainObjectType.Palm:
                return Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.palmTerrainObjectColors);
            case EnvironmentTerrainObjectType.Rock:
                return Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.rockTerrainObjectColors);
            default:
                return Color.white;
        }
    }

    private bool SpriteIndexMismatch(EnvironmentTerrainObjectType objectType, int spriteIndex)
    {
        switch (objectType)
        {
            case EnvironmentTerrainObjectType.Tree:
                // A tree only mismatches above 6, so any lower index loads as stored.
                return spriteIndex is > 6;
            case EnvironmentTerrainObjectType.Palm:
                return spriteIndex is < 7 or > 9;
            case EnvironmentTerrainObjectType.Rock:
                return spriteIndex is < 10;
            default:
                return false;
        }
    }

    public override void SetVariation(ThreeStepScale sizeType, QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        //default stuff
        base.SetVariation(sizeType, qualityType, variationIndex, invokedAtPlacement);

        //check current climate to dynamically generate palms (though tree is still possible if you buy them)
        Climate currentClimate = WeatherController.Instance.Climate;

        // Index 0 is tree or palm depending on climate, and 1 is rock. Any other index keeps the
        // current type, and the description sprite is clamped to entry 0 or 1.
        if (variationIndex == 0)
        {
            terrainObjectType = currentClimate == Climate.Tropical || currentClimate == Climate.Desert ? EnvironmentTerrainObjectType.Palm : EnvironmentTerrainObjectType.Tree;
        }
        else if (variationIndex == 1) //rock
        {
            terrainObjectType = EnvironmentTerrainObjectType.Rock;
        }

        //sprite override
        descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.terrainObjectSprites[Utils.Clamp(variationIndex, 0, 1)];

        //setting appearance
        SetAppearance(terrainObjectType);
    }

    /// <summary>
    /// Order matters. GetObjectColor must run before SetColor because it fills the seasonal
    /// indices. The position must be set before SetStem because the palm stem reads the sprite's z.
    /// </summary>
    private void SetAppearance(EnvironmentTerrainObjectType objectType)
    {
        //get sprite frame, color, height and scale

        terrainObjectSpriteIndex = GetObjectSpriteIndex(objectType);

        //assign height (z position basically in isometric projection) to shift it in relation to the ground beneath
        float height = GetObjectHeight(objectType);

        //assign size to object subtly
        float sizeIndex = GetObjectSizeIndex(objectType);

        //set sprite driven appearances
        spriteTransform.transform.localPosition = new Vector3(0, 0, height);
        spriteTransform.transform.localScale = new Vector3(sizeIndex, sizeIndex, 1);
        currentColor = GetObjectColor(objectType);

        //seasonal color change
        SetColor(EnvironmentController.Instance.seasonValuesVector);

        //set stem to enable multi materials on scene
        SetStem(objectType, height);
    }

    public void SetStem(EnvironmentTerrainObjectType objectType, float heightIndex)
    {
        if (objectType == EnvironmentTerrainObjectType.Palm)
        {
            //always on since it doesn't change with seasons
            stem.transform.localPosition = new Vector3(0, 0, spriteTransform.transform.localPosition.z * -1);

            //shift the leaves
            meshRenderer.transform.localPosition = new Vector3(-.15f, 0, meshRenderer.transform.localPosition.z);

            // Height −3 puts the stem at local z 3 with stemIndex 15, so the stem scale is (7.5,
            // 7.5, 15).
            float stemIndex = heightIndex * 5 * -1;

            //scale it from trunk height
            stem.transform.localScale = new Vector3(stemIndex / 2, stemIndex / 2, stemIndex);

            Utils.AttemptEnableDisableGameObject(stem, true);
        }
        else
        {
            //tree determineds
            if (isPlaced)
            {
                Destroy(stem.gameObject);

                //clean up light since there's no stem to apply the lights giving error
                ObjectLightHandler lightHandler = spriteTransform.GetComponent<ObjectLightHandler>();
                lightHandler.RemoveFromWorld();
                Destroy(lightHandler);
            }
            else
                Utils.AttemptEnableDisableGameObject(stem, false);
        }
    }

    public void SetColor(Vector4 seasonValues)
    {
        //this is currently only deigned for spring, summer, autumn and winter. For deserts do it inside SetForClimate()
        if (terrainObjectType == EnvironmentTerrainObjectType.Tree)
        {
            float springValue = seasonValues.x; //revealed by season
            float summerValue = seasonValues.y; //summerValue
            float autumnValue = seasonValues.z; //starts hiding based on temperature, however climate can flip the switch on and off
            float winterValue = seasonValues.w; //starts hiding regardless, however climate can flip the switch on and off

            //temperature checker, only hiding based on temperature if the climate is not desert, the ones that shouldn't are meadows and temperate
            float tempValue = WeatherController.Instance.CurrentWeatherTemperatureIsNearSubZero ? 0 : 1;
            // When not near freezing, tempValue is 1. Winter weight then moves into autumn and
            // winter drops to zero. For example, autumn 0.4 and winter 0.6 become autumn 1.0 and
            // winter 0. Near freezing both stay unchanged.
            autumnValue = autumnValue + (winterValue * tempValue);
            winterValue *= 1 - tempValue;

            //color lerping for freedom
            if (winterValue > 0 && springValue > 0)
                currentColor = Color.Lerp(SingletonNonDestroy<DataPlaceholderColors>.Instance.winterTerrainColors[winterColorIndex], SingletonNonDestroy<DataPlaceholderColors>.Instance.springTerrainColors[springColorIndex], springValue);
            else if (springValue > 0 && summerValue > 0)
                currentColor = Color.Lerp(SingletonNonDestroy<DataPlaceholderColors>.Instance.springTerrainColors[springColorIndex], SingletonNonDestroy<DataPlaceholderColors>.Instance.summerTerrainColors[summerColorIndex], summerValue);
            else if (summerValue > 0 && autumnValue > 0)
                currentColor = Color.Lerp(SingletonNonDestroy<DataPlaceholderColors>.Instance.summerTerrainColors[summerColorIndex], SingletonNonDestroy<DataPlaceholderColors>.Instance.autumnTerrainColors[autumnColorIndex], autumnValue);
            else if (autumnValue > 0 && winterValue > 0)
                currentColor = Color.Lerp(SingletonNonDestroy<DataPlaceholderColors>.Instance.autumnTerrainColors[autumnColorIndex], SingletonNonDestroy<DataPlaceholderColors>.Instance.winterTerrainColors[winterColorIndex], winterValue);

            //if either season on their own, set color directly
            else if (winterValue > 0)
                currentColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.winterTerrainColors[winterColorIndex];
            else if (springValue > 0)
                currentColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.springTerrainColors[springColorIndex];
            else if (summerValue > 0)
                currentColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.summerTerrainColors[summerColorIndex];
            else if (autumnValue > 0)
                currentColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.autumnTerrainColors[autumnColorIndex];
        }

        // This runs for every type, so rocks and palms reapply their stored colour on each season
        // change.
        SetMaterialProperties(EnvironmentController.terrainPropertyBlock);
    }

    /// <summary>
    /// The property block is the static one shared by all terrain objects, so every property is
    /// rewritten on each call before it is applied.
    /// </summary>
    public void SetMaterialProperties(MaterialPropertyBlock mpb)
    {
        if (meshRenderer == null)
            return;

        mpb.SetColor("_Color", currentColor);
        mpb.SetInt("_Frame", terrainObjectSpriteIndex);
        //give bushes slight wiggle offset
        mpb.SetFloat("_InstanceCycleOffset", Utils.RandomRangeF(0, 3));
        //only want trees and palms to move
        mpb.SetFloat("_ShouldWiggle", terrainObjectType is EnvironmentTerrainObjectType.Tree or EnvironmentTerrainObjectType.Palm ? 1 : 0);
        // Wind speed is halved and clamped to 5–25. Wind 30 gives 15, wind 4 gives 5, and wind 80
        // gives 25.
        mpb.SetFloat("_WiggleSpeed", Utils.Clamp(WeatherController.Instance.WindSpeed / 2, 5, 25));

        meshRenderer.SetPropertyBlock(mpb);
    }

    public override void ToggleSprite(bool value)
    {
        meshRenderer.enabled = value;

        if (terrainObjectType == EnvironmentTerrainObjectType.Palm)
            Utils.AttemptEnableDisableGameObject(stem.gameObject, value);
    }

    public override bool ShouldShowOnFloor(int floor)
    {
        //if the floor above it contains a terminal don't show it, otherwise it might clip through it
        if (floor > 0 && GridManager.TryGetPersonNodeFromPosition(FloorPosition, out Nodes.PersonNode pn, false) && pn.hasTerminalAbove)
            return false;

        return base.ShouldShowOnFloor(floor);
    }

    public void NotifySeasonChanged(Vector4 seasonValues)
    {
        SetColor(seasonValues);
    }

    //**
    // SERIALIZATION METHODS
    //**
    public void SetObjectFromSerializer(EnvironmentTerrainObjectSerializable etos)
    {
        base.SetObjectFromSerializer(etos); //base properties

        terrainObjectType = etos.terrainObjectType;

        //check existing appearance is matching with loaded object type, default to normal incase of serialisation save issue from previous versions
        if (SpriteIndexMismatch(terrainObjectType, etos.terrainObjectSpriteIndex))
        {
            SetAppearance(terrainObjectType);
        }
        else
        {
            //loading appearance
            terrainObjectSpriteIndex = etos.terrainObjectSpriteIndex;
            //fills the per-season colour indices for trees, since they are not saved
            GetObjectColor(terrainObjectType);
            // The saved colour is restored first. For a tree, SetColor then recomputes it from the
            // season values.
            currentColor = etos.terrainObjectColor;

            //set sprite driven appearances
            spriteTransform.transform.localPosition = new Vector3(0, 0, etos.terrainObjectHeight);
            spriteTransform.transform.localScale = etos.terrainObjectSize;

            //seasonal color change
            SetColor(EnvironmentController.Instance.seasonValuesVector);

            //set stem to enable multi materials on scene
            SetStem(terrainObjectType, etos.terrainObjectHeight);
        }
    }
}

/// <summary>
/// Size is stored as the sprite's full local scale, and height as its local z.
/// </summary>
[System.Serializable]
public class EnvironmentTerrainObjectSerializable : PlaceableStructureSerializable
{
    //these are the only custom things needed to recreate it - the rest is done on a structure level
    public EnvironmentTerrainObjectType terrainObjectType;
    public int terrainObjectSpriteIndex;
    public Color terrainObjectColor;
    public Vector3 terrainObjectSize;
    public float terrainObjectHeight;

    public void SetObjectForSerializer(EnvironmentTerrainObject eto)
    {
        //set base properties
        base.SetObjectForSerializer(eto);

        //get properties from eto
        terrainObjectType = eto.terrainObjectType;
        terrainObjectSpriteIndex = eto.terrainObjectSpriteIndex;
        terrainObjectColor = eto.currentColor;
        terrainObjectSize = eto.spriteTransform.transform.localScale;
        terrainObjectHeight = eto.spriteTransform.transform.localPosition.z;
    }
}
