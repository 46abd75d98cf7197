/*
 * Holds Inspector-assigned references to upgrade button transforms, grouped by conveyor belt,
 * commerce and fuel, and exposes the last awakened component through a static Instance field so
 * other scripts can reach these references.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UpgradeButtonController : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Awake, so it stays null until this component has awakened; if several
    /// components exist, the last to awake replaces the others.
    /// </summary>
    public static UpgradeButtonController Instance;

    [Header("Conveyor Belt System Buttons")]
    public Transform conveyorBeltSystemButtonTransform;
    public Transform tierOneSecureConveyorBeltSystemButtonTransform;
    public Transform tierTwoSecureConveyorBeltSystemButtonTransform;
    public Transform tierThreeSecureConveyorBeltSystemButtonTransform;
    public Transform conveyorBeltCargoDestoyerTransform;
    public Transform baggageBayButtonTransform;
    public Transform[] baggageClaimAreaTransforms;

    [Header("Commerce Buttons")]
    public Transform[] foodButtonsTransforms;
    public Transform[] shopButtonsTransforms;

    [Header("Fuel Buttons")]
    public Transform fuelButtonTransform;

    private void Awake()
    {
        Instance = this;
    }

    public void SetUpgrades(Func<Enums.UpgradeCategories, bool> hasUpgrade)
    {
    }

    public bool IsButtonSearcheable(Transform buttonTransform, Func<Enums.UpgradeCategories, bool> hasUpgrade)
    {
        return true;
    }
}
