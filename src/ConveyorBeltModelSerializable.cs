/*
 * Holds the saveable state of a conveyor belt: the base interaction-item data, plus the
 * operational, high-speed, sorting and rotation values read from its belt node, and the node type
 * read from the model.
 */
using UnityEngine;

[System.Serializable]
public class ConveyorBeltModelSerializable : InteractionItemSerializable
{
    public bool isOperational;
    public Vector3 beltRotation;
    public Enums.ConveyorBeltNodeType conveyorBeltNodeType;
    public bool isHighSpeed;
    public Enums.ConveyorBeltSortingSetting conveyorBeltSortingSetting;

    public void SetObjectForSerializer(ConveyorBeltModel conveyorBeltModel)
    {
        base.SetObjectForSerializer(conveyorBeltModel);
        isOperational = conveyorBeltModel.ConveyorBeltNode.isOperational;
        // The node's single rotation value is stored as the z component, with x and y left at
        // zero.
        beltRotation = new Vector3(0f, 0f, conveyorBeltModel.ConveyorBeltNode.rotation);
        conveyorBeltNodeType = conveyorBeltModel.conveyorBeltNodeType;
        isHighSpeed = conveyorBeltModel.ConveyorBeltNode.isHighSpeed;
        conveyorBeltSortingSetting = conveyorBeltModel.ConveyorBeltNode.conveyorBeltSortingSetting;
    }
}
