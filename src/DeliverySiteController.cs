/*
 * Controls a delivery site whose road access depends on the road nodes under its two connectors,
 * and which never reports itself as planned. Demolition is refused when it would leave too few
 * sites. It also picks random walkable spots inside an area bounded by two marker transforms.
 */
using UnityEngine;

public class DeliverySiteController : TransitStructureController
{
    public Transform customWalkableAreaStartPos;
    public Transform customWalkableAreaEndPos;

    /// <summary>
    /// Reads always return false; writes still reach the base property.
    /// </summary>
    public override bool IsPlanned { get { return false; } set { base.IsPlanned = value; } }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);

    }

    public override void ValidateRoadConnections()
    {
        // Both connectors must sit on a road node at this floor. If either is missing, the method
        // returns and the previously stored road type stays.
        Nodes.RoadNode entryRoadNode = Singleton<TrafficController>.Instance.GetNodeAtPosition(transform.Find("RoadConnector1").position.SetZ(Floor));

        if (!(entryRoadNode != null))
        {
            return;
        }


        Nodes.RoadNode exitRoadNode = Singleton<TrafficController>.Instance.GetNodeAtPosition(transform.Find("RoadConnector2").position.SetZ(Floor));

        if (!(exitRoadNode != null))
        {
            return;
        }


        // The combined type is computed from both nodes; the entry node's roadType is only read.
        Enums.RoadType roadConnectionCheckType = entryRoadNode.roadType | exitRoadNode.roadType;
        // The OR merges both nodes' type bits, so two different road types give a value that
        // matches neither one alone; the validator is updated only when the merged value differs
        // from the stored one.
        if (roadConnectionCheckType != connectingRoadType)
        {
            connectingRoadType = roadConnectionCheckType;
            roadConnectionValidator.roadType = connectingRoadType;
        }
    }

    public override bool CanInitiatePlacement()
    {
        return true;
    }

    public override bool CanDemolish()
    {
        // Ensure that this isnt the last delivery depot we have
        DynamicSimpleArray<PlaceableStructure> deliveryDepots = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.DeliverySite);
        // At least two sites are needed, and with fewer the first message is shown. Otherwise
        // demolition is also refused when every site but one reports IsPlanned: 3 sites with 2
        // planned is refused, while 3 sites with 1 planned goes on to the base check.
        if (deliveryDepots.Length >= 2)
        {
            int nonActiveContracts = 0;
            for (int i = 0; i < deliveryDepots.Length; i++)
            {
                if (deliveryDepots.array[i].IsPlanned)
                {
                    nonActiveContracts++;
                }
            }

            if (nonActiveContracts == (deliveryDepots.Length - 1))
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("DeliverySiteController.cs.key.1"), false, TMPro.TextAlignmentOptions.Center);
                return false;
            }
            else
            {
                return base.CanDemolish();
            }
        }
        else
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("DeliverySiteController.cs.key.0"), false, TMPro.TextAlignmentOptions.Center);
            return false;
        }
    }

    public override Vector3 GetRandomWalkablePositionWithinBorder()
    {


        // The two corners come from the marker transforms through the drag helper, called once
        // with true and once with false.
        Vector2[] positions = new Vector2[2] { Utils.GetAlteredPositionForDrag(customWalkableAreaStartPos.position, customWalkableAreaEndPos.position, true), Utils.GetAlteredPositionForDrag(customWalkableAreaStartPos.position, customWalkableAreaEndPos.position, false) };

        // Each coordinate is drawn between the corners' values shifted down by one, and the result
        // is snapped to the nearest grid node on this floor.
        return SingletonNonDestroy<GridController>.Instance.GetNearestNode(new Vector3(Utils.RandomRangeI(positions[0].x - 1, positions[1].x - 1), Utils.RandomRangeI(positions[0].y - 1, positions[1].y - 1), Floor)).worldPosition;
    }

    public override bool IsAccessible()
    {
        // Reports the validator's stored state without running a new check.
        return roadConnectionValidator.IsConnected;
    }
}
