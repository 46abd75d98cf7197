/*
 * Runs a conveyor-belt scanning device placed in the world. Awake caches the child light, audio
 * sources and belt-node attachers; a cargo destroyer gets only its input and scan-point nodes. On
 * placement, ChangeToPlaced turns those nodes to match the object's rotation and asks the belt
 * system to refresh. Activation sets every attached node's operational flag. For each asset passed
 * to InteractWithAsset, it updates the asset's scan tier, false-positive flag, ratings and
 * statistics, then returns true with a green flash or false with a red flash and beep. For the
 * specific scanner, the chosen variation sets the detected content type, which is saved and
 * restored through the serializable class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConveyorBeltScannerController : PlaceableItem, IVariation
{
    public Enums.DeliveryContentType scannerType;
    override public float ConditionReductionRate
    {
        get
        {
            return 0f;
        }
    }
    override public bool DisplayPriceText
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Every node attacher this device owns, filled in Awake; ToggleActivation walks this list to
    /// copy the activation state onto each node.
    /// </summary>
    private List<ConveyorBeltNodeAttacher> attachedConveyorBeltNodeAttachers;
    public ConveyorBeltNodeAttacher inputConveyorBeltNode;
    public ConveyorBeltNodeAttacher scanPointConveyorBeltNode;
    /// <summary>
    /// Stays null on a ConveyorBeltCargoDestroyer, because Awake never looks up the output nodes
    /// for that type; ChangeToPlaced guards on the same item type before using them.
    /// </summary>
    public ConveyorBeltNodeAttacher outputClearedConveyorBeltNode;
    public ConveyorBeltNodeAttacher outputDivertedConveyorBeltNode;
    protected SpriteRenderer detectionLight;
    private SpriteRenderer scanningTypeSign;
    protected AudioSource beepAudioSource;
    protected AudioSource conveyorAudioSource;
    protected Vector3 originalDetectionLigthPosition;

    protected void Awake()
    {
        base.Awake();

        detectionLight = transform.Find("Lights").Find("DetectionLight").GetComponent<SpriteRenderer>();
        // Hidden until FlashDetectionLight shows it briefly in a given color.
        detectionLight.enabled = false;

        beepAudioSource = transform.Find("Audio").Find("BeepAudioSource").GetComponent<AudioSource>();
        conveyorAudioSource = transform.Find("Audio").Find("ConveyorAudioSource").GetComponent<AudioSource>();
        originalDetectionLigthPosition = detectionLight.transform.localPosition;
        // Only the specific scanner caches its sign here; SetObjectAppearance fetches it on demand
        // when it is still null.
        if (itemType == Enums.ItemType.SpecificConveyorBeltScanner)
        {
            scanningTypeSign = transform.Find("Sprite").Find("Sign").GetComponent<SpriteRenderer>();
        }

        attachedConveyorBeltNodeAttachers = new List<ConveyorBeltNodeAttacher>();
        inputConveyorBeltNode = spriteTransform.Find("InputConveyorBelt").GetComponent<ConveyorBeltNodeAttacher>();
        attachedConveyorBeltNodeAttachers.Add(inputConveyorBeltNode);
        scanPointConveyorBeltNode = spriteTransform.Find("ScanPoint").GetComponent<ConveyorBeltNodeAttacher>();
        attachedConveyorBeltNodeAttachers.Add(scanPointConveyorBeltNode);
        // A cargo destroyer has no outputs, so its list holds just the input and scan-point
        // attachers.
        if (itemType != Enums.ItemType.ConveyorBeltCargoDestroyer)
        {
            outputClearedConveyorBeltNode = spriteTransform.Find("OutputClearedConveyorBelt").GetComponent<ConveyorBeltNodeAttacher>();
            attachedConveyorBeltNodeAttachers.Add(outputClearedConveyorBeltNode);
            outputDivertedConveyorBeltNode = spriteTransform.Find("OutputDivertedConveyorBelt").GetComponent<ConveyorBeltNodeAttacher>();
            attachedConveyorBeltNodeAttachers.Add(outputDivertedConveyorBeltNode);
        }

    }

    override public void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);

        // The object's z angle, normalized by the utility, is the base that every node rotation
        // below is offset from.
        int newRotation = Utils.CorrectNegativeAngleValue((int)this.transform.eulerAngles.z);
        int newScanPointRotation;
        // Destroyers and scanning stations use a 180 offset and other scanners use 90; the input,
        // scan-point and cleared-output nodes all receive this same rotation.
        if (itemType == Enums.ItemType.ConveyorBeltCargoDestroyer)
        {
            newScanPointRotation = Utils.AlterAngleValueByInputValue(newRotation, 180, Enums.DirectionNonCompass.Front);
        }
        else if (itemType == Enums.ItemType.ConveyorBeltScanningStation) //Scanning station has inverted direction compared to a scanner due to having output on the (original) input point
        {
            newScanPointRotation = Utils.AlterAngleValueByInputValue(newRotation, 180, Enums.DirectionNonCompass.Front);
        }
        else
        {
            newScanPointRotation = Utils.AlterAngleValueByInputValue(newRotation, 90, Enums.DirectionNonCompass.Front);
        }

        if (itemType != Enums.ItemType.ConveyorBeltCargoDestroyer)
        {
            outputClearedConveyorBeltNode.node.rotation = newScanPointRotation;
        }
        scanPointConveyorBeltNode.node.rotation = newScanPointRotation;
        inputConveyorBeltNode.node.rotation = newScanPointRotation;

        if (itemType != Enums.ItemType.ConveyorBeltCargoDestroyer)
        {
            // In both cases the diverted output's offset is 90 more than the cleared output's: 270
            // against 180 for the station, and 180 against 90 for other scanners.
            int newOutputDivertedRotation;
            if (itemType == Enums.ItemType.ConveyorBeltScanningStation) //Scanning station has inverted direction compared to a scanner due to having output on the (original) input point
            {
                newOutputDivertedRotation = Utils.AlterAngleValueByInputValue(newRotation, 270, Enums.DirectionNonCompass.Front);
            }
            else
            {
                newOutputDivertedRotation = Utils.AlterAngleValueByInputValue(newRotation, 180, Enums.DirectionNonCompass.Front);
            }

            outputDivertedConveyorBeltNode.node.rotation = newOutputDivertedRotation;
        }

        Singleton<BuildingController>.Instance.UpdateBuilderByType<ConveyorBeltBuilder, PlaceableItem>(Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificItemType(Enums.ItemType.ConveyorBelt)); //Updating just for one belt type as the belt updating function will update all of them
        // Runs after the new node rotations have been assigned, so the node and connection refresh
        // sees this object's updated directions.
        Singleton<ConveyorBeltSystemController>.Instance.UpdateAllConveyorBeltNodes();
        Singleton<ConveyorBeltSystemController>.Instance.UpdateAllBeltConnections();
    }

    override public void SetObjectAppearance()
    {
        // Awake caches the sign only for the specific scanner, so this lookup fills it on demand
        // whenever it is still null.
        if (scanningTypeSign == null)
        {
            scanningTypeSign = transform.Find("Sprite").Find("Sign").GetComponent<SpriteRenderer>();
        }

        if (itemType == Enums.ItemType.SpecificConveyorBeltScanner)
        {
            // The sign sprite follows scannerType, which is set either by SetVariation or by
            // SetObjectFromSerializer.
            scanningTypeSign.sprite = DataPlaceholder.GetScanningSignByContent(scannerType);
        }
        base.SetObjectAppearance();
    }

    override public void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        base.ToggleActivation(status, invokedFromBuild, allowDialog);

        // A deactivated scanner marks every one of its nodes as not operational, and an activated
        // one marks them all operational again.
        for (int i = 0; i < attachedConveyorBeltNodeAttachers.Count; i++)
        {
            attachedConveyorBeltNodeAttachers[i].node.isOperational = isActivated;
        }

        // Belt animations are toggled for every scanner type except the scanning station.
        if (itemType != Enums.ItemType.ConveyorBeltScanningStation)
        {
            BeltAnimationAssigner[] beltAnimationAssigners = GetComponentsInChildren<BeltAnimationAssigner>();
            for (int i = 0; i < beltAnimationAssigners.Length; i++)
            {
                beltAnimationAssigners[i].ToggleBelt(isActivated);
            }
        }
    }

    public virtual bool InteractWithAsset(TransportableAssetController asset)
    {
        UseObject(0f, true, false);
        Singleton<AirportController>.Instance.AirportData.nbrBagsScanned++;
        TransportableAssetModel transportableAssetModel = asset.TransportableAssetModel;
        // Light and beep feedback runs only when the object should show on the current floor;
        // tier, flags, ratings and statistics update either way.
        bool showOnFloor = ShouldShowOnFloor(FloorManager.currentFloor);
        // An Unspecified scanner acts as tier I. It reports a rating and a correct scan only while
        // the asset's tier is still below 0, then sets the tier to 0. It passes the asset only
        // when threatLevel is exactly 0 and flags any other level.
        if (scannerType == Enums.DeliveryContentType.Unspecified)
        {
            if (transportableAssetModel.maxTierScanned < 0)
            {
                Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.CargoScannedSecurityTierIRating, 1f);
                Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.BaggageCorrectlyScanned);
            }
            transportableAssetModel.maxTierScanned = 0;
            if (transportableAssetModel.threatLevel == 0)
            {
                if (showOnFloor)
                {
                    StartCoroutine(FlashDetectionLight(0.25f, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen));
                }
                return true;
            }
            if (showOnFloor)
            {
                StartCoroutine(FlashDetectionLight(0.25f, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed));
                beepAudioSource.Play();
            }
            return false;
        }

        // Specific scanners act as tier II, and they rate and count only while the tier is below
        // 1. Example: threatLevel 0 reports rating 0 and an incorrect scan, while threatLevel 1 or
        // 2 reports rating 1 and a correct scan.
        if (transportableAssetModel.maxTierScanned < 1)
        {
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.CargoScannedSecurityTierIIRating, transportableAssetModel.threatLevel < 1? 0f: 1f);
            Singleton<StatisticsRepository>.Instance.ReportStatistic(transportableAssetModel.threatLevel < 1 ? Enums.StatisticType.BaggageIncorrectlyScanned : Enums.StatisticType.BaggageCorrectlyScanned); //Mapping to bagggage stats since the message is not overly specific to security only so makes sense to have it stick
        }
        // Content types in this array do not raise the tier here; any other type sets it to 1.
        // Example: a Guns asset that meets an Organics scanner and misses the random alarm keeps
        // its earlier tier, so the block above runs again at the next tier II scanner.
        Enums.DeliveryContentType[] exclusionArray = new Enums.DeliveryContentType[] { Enums.DeliveryContentType.Organics, Enums.DeliveryContentType.Guns, Enums.DeliveryContentType.Explosives, Enums.DeliveryContentType.Drugs, Enums.DeliveryContentType.Money };
        if (exclusionArray.Contains(transportableAssetModel.contentType) == false)
        {
            transportableAssetModel.maxTierScanned = 1;
        }
        // The asset is flagged on a content match or on a 10% random false alarm. A flagged asset
        // with threatLevel below 2 is marked falsePositive, which the scanning station clears when
        // it later passes the asset.
        if (scannerType == transportableAssetModel.contentType || Utils.ChanceOccured(0.1f))
        {
            transportableAssetModel.maxTierScanned = 1; //As there is a chance for false alarm here, a teir 2 baggage scan is needed anyway
            if (transportableAssetModel.threatLevel < 2)
            {
                transportableAssetModel.falsePositive = true;
            }
            if (showOnFloor)
            {
                StartCoroutine(FlashDetectionLight(0.25f, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed));
                beepAudioSource.Play();
            }
            return false;
        }
        if (showOnFloor)
        {
            StartCoroutine(FlashDetectionLight(0.25f, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen));
        }
        return true;
    }

    /// <summary>
    /// Shows the light in the given color for the given seconds, then hides it and stops any beep
    /// started alongside the flash.
    /// </summary>
    protected IEnumerator FlashDetectionLight(float seconds, Color flashColor)
    {
        detectionLight.color = flashColor;
        detectionLight.enabled = true;
        yield return new WaitForSeconds(seconds);
        detectionLight.enabled = false;
        beepAudioSource.Stop();
    }

    #region VARIATION

    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        // Only the specific scanner reacts; other item types ignore the call entirely.
        if (itemType == Enums.ItemType.SpecificConveyorBeltScanner)
        {
            this.objectQuality = qualityType;
            this.variationIndex = variationIndex;

            Array arr = Enum.GetValues(typeof(Enums.DeliveryContentType));
            // The index is offset by 9 into Enum.GetValues, which is ordered by underlying value,
            // so index 0 selects the tenth entry. GetVariations offers indices 0 to 4, which
            // reaches entries 10 to 14.
            scannerType = (Enums.DeliveryContentType)arr.GetValue(variationIndex + 9);

            SetObjectAppearance();
        }
    }

    public override Variation[] GetVariations()
    {
        // Five variations are offered, indices 0 to 4, each with its own sign sprite and localized
        // label; all share Small size and Low quality.
        return new Variation[] { 
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholder>.Instance.conveyorBeltScanningTypeSprites[0], LocalizationManager.GetLocalizedValue("generic.key.organics")), 
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholder>.Instance.conveyorBeltScanningTypeSprites[1], LocalizationManager.GetLocalizedValue("generic.key.guns")), 
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 2, SingletonNonDestroy<DataPlaceholder>.Instance.conveyorBeltScanningTypeSprites[2], LocalizationManager.GetLocalizedValue("generic.key.explosives")), 
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 3, SingletonNonDestroy<DataPlaceholder>.Instance.conveyorBeltScanningTypeSprites[3], LocalizationManager.GetLocalizedValue("generic.key.drugs")), 
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 4, SingletonNonDestroy<DataPlaceholder>.Instance.conveyorBeltScanningTypeSprites[4], LocalizationManager.GetLocalizedValue("generic.key.money"))
                        };
    }
    #endregion

    public void SetObjectFromSerializer(ConveyorBeltScannerControllerSerializable bss)
    {
        // The content type is restored first. The cast then selects the PlaceableItemSerializable
        // overload, so base data is restored instead of this method calling itself again.
        scannerType = bss.scannerType;

        SetObjectFromSerializer(bss as PlaceableItemSerializable);
    }
}
