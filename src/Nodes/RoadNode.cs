/*
 * Models one road grid cell for vehicles. It holds a base penalty plus usage, a single string
 * occupant with a counter that can force a long-blocking occupant off, a security level worn down
 * on service roads, and per-node lists of allowed vehicle types and subtypes. The constructor
 * fills both lists with every default value. HasCustomRules and the allowed checks treat a list of
 * full length as unrestricted. The four directional neighbour references are not serialized and
 * are cleared together by ClearAllowedNodesList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nodes
{
    [Serializable]
    public class RoadNode : Node, IHeapItem<RoadNode>
    {
        public int penalty;
        public bool nodeNonDrivable;
        public bool nodeNonAccessible;
        public bool isOccupiedByPasser;
        public bool triggerAutoConnectOnNeigbours;
        public bool isOneWay;
        
        public Enums.RoadType roadType;
        public Enums.FoundationType foundationType;
        public Enums.BuilderPieceType roadPieceType;
        public Enums.StructureType roadStructureType;

        public List<Enums.VehicleType> allowedVehicleTypes;
        public List<Enums.VehicleSubType> allowedVehicleSubTypes;
        
        [NonSerialized] public Transform customBlockedPosition;
        public Action updateNode;

        [NonSerialized] public RoadNode frontNode;
        [NonSerialized] public RoadNode rightNode;
        [NonSerialized] public RoadNode backNode;
        [NonSerialized] public RoadNode leftNode;

        /// <summary>
        /// Counts blocked IsOccupied checks since the last reset.
        /// </summary>
        private int overrideCounter;
        /// <summary>
        /// An empty string means no occupant; Occupy and IsOccupied test for that rather than for
        /// null.
        /// </summary>
        public string occupyingObjectReferenceID = "";
        public float security = 1f;

        /// <summary>
        /// The effective cost. For example, penalty 5 with NodeUsage 2 gives 7.
        /// </summary>
        public int Penalty => penalty + NodeUsage;
        public override int NodeType => (int)foundationType;

        private int nodeUsage;
        /// <summary>
        /// Passed through Utils.Clamp with bounds 0 and 6.
        /// </summary>
        public int NodeUsage
        {
            get => nodeUsage;
            set => nodeUsage = Utils.Clamp(value, 0, 6);
        }

        public RoadNode(Vector3 worldPos, Enums.RoadType roadType, bool nodeNonDrivable, bool nodeNonAccessible, Action updateNode)
        {
            this.worldPosition = worldPos;
            this.roadType = roadType;
            this.nodeNonDrivable = nodeNonDrivable;
            this.nodeNonAccessible = nodeNonAccessible;
            this.updateNode = updateNode;

            ResetAllowedVehicleTypes();
            ResetAllowedVehicleSubTypes();
        }

        public new int CompareItemTo(RoadNode other)
        {
            return base.CompareItemTo(other);
        }

        public void ClearAllowedNodesList()
        {
            frontNode = null;
            rightNode = null;
            backNode = null;
            leftNode = null;
        }

        /// <summary>
        /// Claims the node only while no one holds it. A second claimant is ignored without notice,
        /// and a successful claim resets the override counter.
        /// </summary>
        public void Occupy(string occupyingObjectReferenceID, bool isOccupiedByPasser)
        {
            if (string.IsNullOrEmpty(this.occupyingObjectReferenceID))
            {
                overrideCounter = 0;
                this.occupyingObjectReferenceID = occupyingObjectReferenceID;
                this.isOccupiedByPasser = isOccupiedByPasser;
            }
        }


        public bool IsOccupied(string occupyingObjectReferenceID, bool isAllowedToOverride, int overrideMultiplier = 1)
        {
            // Free for the current occupant itself, or when nobody holds it and no passer flag is
            // set. An empty ID with isOccupiedByPasser still blocks.
            if (this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID) || (this.occupyingObjectReferenceID.Equals("") && !isOccupiedByPasser))
            {
                overrideCounter = 0;
                return false;
            }
            // Every blocked check adds the multiplier, even when overriding is not allowed, and
            // all callers share the one counter.
            overrideCounter += overrideMultiplier;

            // With multiplier 10, the 100th blocked check reaches 1000, which is not enough. The
            // 101st reaches 1010 and, if overriding is allowed, clears the occupant and reports
            // the node as free.
            if (overrideCounter > 1000 & isAllowedToOverride)
            {
                SetAsUnoccupied();
                return false;
            }

            return true;
        }

        public void Unoccupy(string occupyingObjectReferenceID)
        {
            // Only the current occupant can release the node.
            if (this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID))
            {
                SetAsUnoccupied();
            }
        }

        public void SetAsUnoccupied()
        {
            overrideCounter = 0;
            occupyingObjectReferenceID = "";
            isOccupiedByPasser = false;
        }
        
        public void Interact(bool isSecuring)
        {
            // Other road types ignore interaction entirely, including securing.
            if (roadType is Enums.RoadType.ServiceRoad)
            {
                if (isSecuring)
                {
                    Secure();
                    return;
                }
                // Starting from 1.0, about 90 non-securing passes bring it to 0.1, where Secure
                // starts reporting a rating.
                security -= 0.01f;
                security = Utils.ClampMin(security, 0f);
            }
        }

        public void Secure()
        {
            // Reports 1 - security, so 0.05 gives 0.95.
            if (security <= 0.1f) Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.OperationalSafetyRating, 1-security);
            Singleton<EnvironmentController>.Instance.IsAnimalDisruptingPath(Position, false, 100, out _, out _);
            security = 1f;
        }

        public bool IsOccupiedBySelf(string occupyingObjectReferenceID)
        {
            return this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID);
        }
        
        public string GetOccupantReferenceID() => occupyingObjectReferenceID;

        /// <summary>
        /// Exactly 22 types and 4 subtypes, the sizes of the default lists, count as unrestricted.
        /// Any other count marks the node as customised.
        /// </summary>
        public bool HasCustomRules => allowedVehicleTypes.Count != 22 || allowedVehicleSubTypes.Count != 4;
        
        public void SetAllowedVehicleType(Enums.VehicleType vehicleType, bool value)
        {
            if (value)
            {
                allowedVehicleTypes.AddIfNotContains(vehicleType);
            }
            else
            {
                allowedVehicleTypes.Remove(vehicleType);
            }
        }
        public bool VehicleAllowed(Enums.VehicleType vehicleType)
        {
            // All always passes, and a full list skips the scan.
            if (vehicleType is Enums.VehicleType.All || allowedVehicleTypes.Count == 22) return true;
            for (int i = 0; i < allowedVehicleTypes.Count; i++)
            {
                if (allowedVehicleTypes[i] == vehicleType) return true;
            }
            return false;
        }

        public void SetAllowedVehicleSubType(Enums.VehicleSubType vehicleSubType, bool value)
        {
            if (value)
            {
                allowedVehicleSubTypes.AddIfNotContains(vehicleSubType);
            }
            else
            {
                allowedVehicleSubTypes.Remove(vehicleSubType);
            }
        }
        public bool VehicleSubAllowed(Enums.VehicleSubType vehicleSubType)
        {
            // Unlike VehicleAllowed there is no All shortcut; only a full list of four passes
            // everything.
            if (allowedVehicleSubTypes.Count == 4) return true;
            for (int i = 0; i < allowedVehicleSubTypes.Count; i++)
            {
                if (allowedVehicleSubTypes[i] == vehicleSubType) return true;
            }
            return false;
        }

        public void ResetAllowedVehicleTypes()
        {
            // A new list is assigned, so a list reference taken earlier keeps the old contents.
            allowedVehicleTypes = new List<Enums.VehicleType>
            {
                Enums.VehicleType.PersonCar,
                Enums.VehicleType.Ambulance,
                Enums.VehicleType.Bus,
                Enums.VehicleType.ContractorShuttle,
                Enums.VehicleType.FuelTruckAvgas100LL,
                Enums.VehicleType.FuelTruckJetA1,
                Enums.VehicleType.FluidSupplyTruck,
                Enums.VehicleType.BeltLoaderTruck,
                Enums.VehicleType.AirportPoliceCar,
                Enums.VehicleType.DeliveryTruck,
                Enums.VehicleType.PushbackTruck,
                Enums.VehicleType.StairTruck,
                Enums.VehicleType.AirsideShuttleBus,
                Enums.VehicleType.ServiceCar,
                Enums.VehicleType.MiniBus,
                Enums.VehicleType.CateringTruck,
                Enums.VehicleType.FireTruck,
                Enums.VehicleType.DeicingTruck,
                Enums.VehicleType.AircraftCabinCleaningTruck,
                Enums.VehicleType.LargePushbackTruck,
                Enums.VehicleType.LargeBeltLoaderTruck,
                Enums.VehicleType.ServiceTruck,
            };
        }
        public void ResetAllowedVehicleSubTypes()
        {
            allowedVehicleSubTypes = new List<Enums.VehicleSubType>
            {
                Enums.VehicleSubType.Unspecified,
                Enums.VehicleSubType.Trailer,
                Enums.VehicleSubType.Taxi,
                Enums.VehicleSubType.HazardousHauler,
            };
        }
    }
}
