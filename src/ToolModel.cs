/*
 * After base initialization, a tool gets a tool container, the being-handled action, right-hand
 * carrying and a white colour. IsCarryingPossible therefore needs a RightHand request for it.
 */
using UnityEngine;

[System.Serializable]
public class ToolModel : TransportableAssetModel
{
    public Enums.ToolType toolType;

    public override void Initialize()
    {
        base.Initialize();

        containerType = Enums.DeliveryContainerType.Tool;

        assetAction = Enums.TransportableAssetAction.BeingHandled;

        carryType = Enums.AssetCarryType.RightHand;

        assetColor = Color.white;
    }

    public void ResetToolModel()
    {
        ResetTransportableAssetModel();
    }
}
