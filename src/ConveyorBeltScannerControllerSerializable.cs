/*
 * Holds a scanner's save data: the placeable item's base data plus the content type it detects.
 */
using UnityEngine;

[System.Serializable]
public class ConveyorBeltScannerControllerSerializable : PlaceableItemSerializable
{
    public Enums.DeliveryContentType scannerType;

    public void SetObjectForSerializer(ConveyorBeltScannerController conveyorBeltScanner)
    {
        // The cast picks the PlaceableItem overload, which avoids recursing into this method.
        SetObjectForSerializer(conveyorBeltScanner as PlaceableItem);
        scannerType = conveyorBeltScanner.scannerType;
    }
}
