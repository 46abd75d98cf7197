/**************************************************
* Class: RoadNodeAttacher
* Purpose: attaches a road node to the parent PLO
*
* Functions:
*	AddToTravelableNodes			- adds a node to the travelable nodes list
*	UpdateNode						- updates the node
*	ClearConnectedNodes				- clears connections to any traffic nodes
*	GetConnectors					- gets the connectors
*	SetConnectorPosition			- sets the position for ther connectors
*	NotifyOnBuild					- called at build time
*	NotifyOnPlaced					- called on placement
*	NotifyOnRemove					- called on remove
*	CanConnectAtPosition			- if can connect at node position 
* 
* Variables:
*	roadNode						- the road node
*	roadType						- the road type
*	roadStructureType				- the road structure type
*	penalty							- the penalty added to the travel speed
*	shiftFloorDown					- checks if the floor needs to be shifted down
*	shiftFloorUp					- checks if the floor needs to shifted up
*	manualNodeAttachement			- manually set a node to attach to
*	triggerAutoConnectOnNeigbours	- check for when to trigger and auto connect for neighbouring nodes
*	customConnectorsOnly			- macks it so the node only connect to certain connectors
*	customFrontConnection			- sets the custom connection to the front
*	customRightConnection			- sets the custom connection to the right
*	customBackConnection			- sets the custom connection to the back
*	customLeftConnection			- sets the custom connection to the left
*	isOneWay						- checks if one way node
*
*
* Notes:			
*	- Only used on road node prefabs
**************************************************/

using UnityEngine;

/// <summary>
/// Gives a road piece its own traffic node, creates it on placement and removes it on removal.
/// Links to neighbouring road nodes are rebuilt from the eight grid cells around the connector.
/// </summary>
public class RoadNodeAttacher : NodeAttacher, IObserverOnBuild, IObserverOnPlaced, IObserverOnRemove, IObserverOnFoundationChange
{
	///Variables \\\
	public Nodes.RoadNode roadNode;
	public Enums.RoadType roadType;
	public Enums.StructureType roadStructureType;
	public int penalty;

	public bool shiftFloorDown;

	public bool shiftFloorUp;

	public bool manualNodeAttachement;

	public bool triggerAutoConnectOnNeigbours;

	[Space(5)]
	public bool customConnectorsOnly;

	public bool customFrontConnection;

	public bool customRightConnection;

	public bool customBackConnection;

	public bool customLeftConnection;

	private bool isOneWay;
	public RoadNodeAttacher manualNodeAttacher;

	private int oneWayRotation;
	/// <summary>
	/// The setter also writes the backing field, so NotifyOnPlaced copies the latest one-way state
	/// onto the node it creates.
	/// </summary>
	private bool IsOneWayNode { get { return roadNode.isOneWay; } set { roadNode.isOneWay = value; this.isOneWay = value; } }
	/// <summary>
	/// If both shift flags are set, shiftFloorDown wins. All positions this piece builds use this
	/// floor as their z value, so neighbours on a shifted floor are only found when the shift
	/// matches.
	/// </summary>
	private int Floor
	{
		get
		{
			if (shiftFloorDown)
				return plo.Floor - 1;
			else if (shiftFloorUp)
				return plo.Floor + 1;

			return plo.Floor;
		}
	}
	///End Variables \\\


	///Built in \\\
	private void Awake()
	{
		// The base class runs first, before plo is used to subscribe.
		base.Awake();

		if (plo != null)
		{
			plo.SubscribeToPlaced(this);
			plo.SubscribeToBuild(this);
			plo.SubscribeToRemove(this);

			//Subscribe to changes to the foundation if has one to apply changes later
			if (plo is ISubjectOnFoundationChange)
				(plo as ISubjectOnFoundationChange).SubscribeToFoundationChange(this);
		}
		else
			Debug.LogError("Missing PlaceableObject for " + this);
	}
	///End Built in \\\
	


	///Methods \\\
	public void NotifyOnBuild()
	{
		// This has to come before the calls below. UpdateNode returns early while the node is
		// inactive, and CanConnectAtPosition ignores inactive nodes, so neighbours updated now
		// would not see this node otherwise.
		roadNode.activated = true;

		//Node may be activated now
		Singleton<BuildingController>.Instance.UpdateSurroundingBuilders(connector.position, plo);

		//Node may be activated now
		Singleton<TrafficController>.Instance.UpdateSurroundingNodes(connector.position.SetZ(Floor), TrafficController.GlobalRoadNodeOffset);

		//Update the node when on full build
		UpdateNode();

		//Send a trigger to all BeltNodes that exist new paths for them to get may be available
		Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.ConveyorBeltNode);
	}

	/// <summary>
	/// Creates the traffic node and reads the surrounding connectors. Links are not made here
	/// because the node stays inactive until NotifyOnBuild.
	/// </summary>
	public void NotifyOnPlaced()
	{
		//Shift the all transform used to block and remove parts of the path within the road node system and ammend the z position
		for (int i = 0; i < nonAllowedTransforms.Length; i++)
			nonAllowedTransforms[i].position = nonAllowedTransforms[i].position.SetZ(Floor);

		//Create a new node for the path editor
		roadNode = Singleton<TrafficController>.Instance.CreateNewNode(connector.position.SetZ(Floor), roadType, nodeNonDriveable, nodeNonAccessible, new System.Action(UpdateNode), penalty);

		roadNode.triggerAutoConnectOnNeigbours = triggerAutoConnectOnNeigbours;
		roadNode.roadStructureType = roadStructureType;
		roadNode.isOneWay = isOneWay;

		// Tunnels use the first blocked transform as the blocked position. Other pieces leave
		// customBlockedPosition unset.
		if (roadStructureType == Enums.StructureType.RoadTunnel && nonAllowedTransforms.Length != 0)
			roadNode.customBlockedPosition = nonAllowedTransforms[0];

		//Setup the surrounding connectors to be checked
		SetConnectorPosition();
		GetConnectors(true);
	}

	public void NotifyOnRemove()
	{
		//Remove the road node
		Singleton<TrafficController>.Instance.RemoveNode(roadNode);

		//Send a trigger to all BeltNodes that exist new paths for them to get may be available
		Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.ConveyorBeltNode);
	}

	/// <summary>
	/// Sets one directional link on this node. A null neighbour, a non-drivable neighbour or one of
	/// another road type is skipped without error. That is why the callers below can pass nodes
	/// that were never looked up.
	/// </summary>
	public void AddToTravelableNodes(Nodes.RoadNode rn, Enums.DirectionNonCompass direction)
	{
		//First check that the node is not null, then check that the road type matches up
		if (rn != null && !rn.nodeNonDrivable && roadNode.roadType == rn.roadType)
		{
			// Any direction other than Front, Right or Back is stored as the left link.
			if (direction == Enums.DirectionNonCompass.Front)
				roadNode.frontNode = rn;
			else if (direction == Enums.DirectionNonCompass.Right)
				roadNode.rightNode = rn;
			else if (direction == Enums.DirectionNonCompass.Back)
				roadNode.backNode = rn;
			else
				roadNode.leftNode = rn;
		}
	}

	/// <summary>
	/// Rebuilds every link of this node from the current neighbour layout. Precedence runs from
	/// one-way, to auto-find, to manual attachment, to custom connectors, then to the pattern of
	/// occupied cells.
	/// </summary>
	public void UpdateNode()
	{
		if (connector != null && roadNode != null)
		{
			if (roadNode.activated == false) //Don't update it if it's not been activated as not been placed fully as it will start reading nodes that don't exist - get NullReference exception then
				return;

			//Update the positions of the conenctors and find if any connectors trigger them
			SetConnectorPosition();
			// SetConnectorPosition resets the eight positions, and GetConnectors may then replace
			// them with the z of the floor above or below. So the order matters, and the lookups
			// below use the floor where the neighbour was found.
			GetConnectors(true);

			// Index order follows the loop in SetConnectorPosition, x outer and y inner. For
			// offset 1 around (4,6): 0 (3,5), 1 (3,6), 2 (3,7), 3 (4,5), 4 (4,7), 5 (5,5), 6
			// (5,6), 7 (5,7).
			bool front = connectors[0];
			bool right = connectors[1];
			bool back = connectors[2];
			bool left = connectors[3];
			bool frontRight = connectors[4];
			bool backRight = connectors[5];
			bool backLeft = connectors[6];
			bool frontLeft = connectors[7];

			//Get the surrounding positions to the node
			Vector3 rightPos = surroundingPositions[1];
			Vector3 backPos = surroundingPositions[3];
			Vector3 frontRightPos = surroundingPositions[4];
			Vector3 backLeftPos = surroundingPositions[6];

			//Get the positions and sort out coupling w/ diagonal path limitations
			Nodes.RoadNode surroundingFrontRoadNode = frontRight ? Singleton<TrafficController>.Instance.GetNodeAtPosition(frontRightPos) : null;
			Nodes.RoadNode surroundingBackLeftRoadNode = backLeft ? Singleton<TrafficController>.Instance.GetNodeAtPosition(backLeftPos) : null;

			//Get the positions and sort out coupling w/ non-diagonal path limitations
			Nodes.RoadNode surroundingRightRoadNode = left ? Singleton<TrafficController>.Instance.GetNodeAtPosition(backPos) : null;
			Nodes.RoadNode surroundingLeftRoadNode = right ? Singleton<TrafficController>.Instance.GetNodeAtPosition(rightPos) : null;

			//Start by clearing any connected nodes
			ClearConnectedNodes();

			//If is non drive, do not continue
			if (roadNode.nodeNonDrivable)
				return;

			//If automatically finding neigbours
			if (surroundingFrontRoadNode != null)
				if (surroundingFrontRoadNode.triggerAutoConnectOnNeigbours)
					this.autoFindNeighbours = true;

			//If automatically finding neigbours
			if (surroundingBackLeftRoadNode != null)
				if (surroundingBackLeftRoadNode.triggerAutoConnectOnNeigbours)
					this.autoFindNeighbours = true;

			//If automatically finding neigbours
			if (surroundingRightRoadNode != null)
				if (surroundingRightRoadNode.triggerAutoConnectOnNeigbours)
					this.autoFindNeighbours = true;

			//If automatically finding neigbours
			if (surroundingLeftRoadNode != null)
				if (surroundingLeftRoadNode.triggerAutoConnectOnNeigbours)
					this.autoFindNeighbours = true;


			// A one-way node links three of the four neighbours, and the rotation picks which one
			// is left out. Rotations other than 0, 90, 180 or 270 add no links.
			if (IsOneWayNode)
			{
				if (oneWayRotation == 0)
				{
					if (surroundingBackLeftRoadNode != null)
						AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);

					if (surroundingFrontRoadNode != null)
						AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
					
					if (surroundingRightRoadNode != null)
						AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
				}
				else if (oneWayRotation == 90)
				{
					if (surroundingFrontRoadNode != null)
						AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
					
					if (surroundingBackLeftRoadNode != null)
						AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
					
					if (surroundingLeftRoadNode != null)
						AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
				}
				else if (oneWayRotation == 180)
				{
					if (surroundingLeftRoadNode != null)
						AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
					
					if (surroundingFrontRoadNode != null)
						AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);

					if (surroundingRightRoadNode != null)
						AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
				}
				else if (oneWayRotation == 270)
				{
					if (surroundingRightRoadNode != null)
						AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
					
					if (surroundingBackLeftRoadNode != null)
						AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
					
					if (surroundingLeftRoadNode != null)
						AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
				}
			}
			else if (autoFindNeighbours)
			{
				// Auto-find links every neighbour that exists, whatever the pattern of the
				// surrounding cells.
				if (surroundingFrontRoadNode != null)
					AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
				
				if (surroundingBackLeftRoadNode != null)
					AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
				
				if (surroundingRightRoadNode != null)
					AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
				
				if (surroundingLeftRoadNode != null)
					AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
			}
			else
			{
				//If this has been manually set by a road connection to snap to
				if (manualNodeAttachement && manualNodeAttacher != null)
				{
					//Set it
					Enums.DirectionNonCompass direction = Utils.GetDirectionBasedOnPosition(Utils.RoundVectorByValue(connector.position, 0.5f), Utils.RoundVectorByValue(manualNodeAttacher.roadNode.worldPosition, 0.5f));
					AddToTravelableNodes(manualNodeAttacher.roadNode, direction);
				}
				else
				{
					//If only the connectors given shall be of function
					if (customConnectorsOnly)
					{
						//Get which rotation this is based on - 0, 90, 180, 270
						int rotation = (int)this.plo.Rotation.eulerAngles.z;

						if (rotation == 270)
						{
							// Each custom side maps to a different neighbour per rotation, so the
							// same flags follow the piece when it is rotated.
							if (customFrontConnection)
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							if (customRightConnection)
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							if (customBackConnection)
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							if (customLeftConnection)
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);

						}
						else if (rotation == 180)
						{							
							if (customFrontConnection)
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							if (customRightConnection)
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							if (customBackConnection)
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							if (customLeftConnection)
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
						}
						else if (rotation == 90)
						{
							if (customFrontConnection)
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							if (customRightConnection)
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							if (customBackConnection)
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							if (customLeftConnection)
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
						}
						else
						{
							if (customFrontConnection)
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							if (customRightConnection)
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							if (customBackConnection)
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							if (customLeftConnection)
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
						}
					}
					//If all directions
					else if (front && right && back && left && frontRight && backRight && backLeft && frontLeft)
					{
						//Handle custom structures within the structure type
						if (surroundingLeftRoadNode.roadStructureType == Enums.StructureType.RoadTunnel)
						{
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);

							if (surroundingBackLeftRoadNode.rightNode != null)
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
						}
						else if (surroundingFrontRoadNode.roadStructureType == Enums.StructureType.RoadTunnel)
						{
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);

							if (surroundingRightRoadNode.backNode != null)
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
						}
						else if (surroundingBackLeftRoadNode.roadStructureType == Enums.StructureType.RoadTunnel)
						{
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);

							if (surroundingLeftRoadNode.leftNode != null)
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
						}
						else if (surroundingRightRoadNode.roadStructureType == Enums.StructureType.RoadTunnel)
						{
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);

							if (surroundingFrontRoadNode.frontNode != null)
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
						}
						else
							//Else continue with normal
							AddAllDirections(surroundingFrontRoadNode, surroundingBackLeftRoadNode, surroundingRightRoadNode, surroundingLeftRoadNode);
					}
					//Couple corners path limitations
					else if (frontRight && backLeft && left && right)
					{
						if (!back && frontLeft && front && backRight)
						{
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);

							// A third side is linked only when that neighbour is a
							// single-to-normal transition, or a one-way end or single straight.
							if (surroundingFrontRoadNode != null)
								if ((surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormal
									|| surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormalFlipped)
									|| (surroundingFrontRoadNode.isOneWay && (surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.End || surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.SingleStraight)))
									AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
						}
						else if (back && !frontLeft && front && backRight)
						{
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);

							if (surroundingBackLeftRoadNode != null)
								if ((surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormal
									|| surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormalFlipped)
									|| (surroundingBackLeftRoadNode.isOneWay && (surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.End || surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleStraight)))
									AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
						}
						else if (back && frontLeft && !front && backRight)
						{
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);

							if (surroundingLeftRoadNode != null)
								if ((surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormal
									|| surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormalFlipped)
									|| (surroundingLeftRoadNode.isOneWay && (surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.End || surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleStraight)))
									AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
						}
						else if (back && frontLeft && front && !backRight)
						{
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);

							if (surroundingRightRoadNode != null)
								if ((surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormal
									|| surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormalFlipped)
									|| (surroundingRightRoadNode.isOneWay && (surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.End || surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.SingleStraight)))
									AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
						}
						else
						{
							// The remaining combinations of indices 0, 2, 5 and 7. Some of them
							// link all four sides in different call orders. The call order does
							// not change the result, because each direction has its own slot.
							if (back && !frontLeft && front && !backRight)
							{
								//Normal
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);

							}
							else if (!back && frontLeft && !front && backRight)
							{
								//Custom - Reversed
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);

							}
							else if (!back && !frontLeft && front && backRight)
							{
								//Custom
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							}
							else if (back && frontLeft && !front && !backRight)
							{
								//Custom - Reversed
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							}
							else if (!back && frontLeft && front && !backRight)
							{
								AddAllDirections(surroundingFrontRoadNode, surroundingBackLeftRoadNode, surroundingRightRoadNode, surroundingLeftRoadNode);
							}
							else if (back && !frontLeft && !front && backRight)
							{
								AddAllDirections(surroundingFrontRoadNode, surroundingBackLeftRoadNode, surroundingRightRoadNode, surroundingLeftRoadNode);
							}
							else if (!back && !frontLeft && !front && backRight)
							{
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							}
							else if (!back && !frontLeft && front && !backRight)
							{
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							}
							else if (!back && frontLeft && !front && !backRight)
							{
								//Custom
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							}
							else if (back && !frontLeft && !front && !backRight)
							{
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							}
							else if (!back && !frontLeft && !front && !backRight)
							{
								AddAllDirections(surroundingFrontRoadNode, surroundingBackLeftRoadNode, surroundingRightRoadNode, surroundingLeftRoadNode);
							}
						}
					}
					//Couple T-turns path limitations
					else if (!frontRight && backLeft && left && right)
					{
						if (!front || !backRight)
						{
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
						}
						else
						{
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);

							if (surroundingRightRoadNode != null)
							{
								// Corners, T-turns, centers and tunnels take the link. Plain
								// straight pieces do not.
								if (surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.Corner
								|| surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.TTurn
								|| surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.Center
								|| surroundingRightRoadNode.roadStructureType == Enums.StructureType.RoadTunnel)
									AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							}

							if (surroundingBackLeftRoadNode != null)
							{
								// This side is linked only to a single-to-normal transition piece.
								if (surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormal || surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormalFlipped)
									AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							}
						}
					}
					else if (frontRight && !backLeft && left && right)
					{
						if (!back || !front)
						{
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
						}
						else
						{
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);

							if (surroundingLeftRoadNode != null)
							{
								if (surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.Corner
								|| surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.TTurn
								|| surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.Center
								|| surroundingLeftRoadNode.roadStructureType == Enums.StructureType.RoadTunnel)
									AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							}

							if (surroundingRightRoadNode != null)
							{
								if (surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormal || surroundingRightRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormalFlipped)
									AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							}
						}
					}
					else if (frontRight && backLeft && !left && right)
					{
						if (!frontLeft || !back)
						{
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
						}
						else
						{
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);

							if (surroundingFrontRoadNode != null)
							{
								if (surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.Corner
								|| surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.TTurn
								|| surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.Center
								|| surroundingFrontRoadNode.roadStructureType == Enums.StructureType.RoadTunnel)
									AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							}

							if (surroundingLeftRoadNode != null)
							{
								if (surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormal || surroundingLeftRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormalFlipped)
									AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							}
						}
					}
					else if (frontRight && backLeft && left && !right)
					{
						if (!frontLeft || !backRight)
						{
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
						}
						else
						{
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);

							if (surroundingBackLeftRoadNode != null)
							{
								if (surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.Corner
								|| surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.TTurn
								|| surroundingBackLeftRoadNode.roadPieceType == Enums.BuilderPieceType.Center
								|| surroundingBackLeftRoadNode.roadStructureType == Enums.StructureType.RoadTunnel)
									AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							}

							if (surroundingFrontRoadNode != null)
							{
								if (surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormal || surroundingFrontRoadNode.roadPieceType == Enums.BuilderPieceType.SingleToNormalFlipped)
									AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							}
						}
					}
					else
					{
						// Two sides or fewer connect. Most branches link the same neighbour that
						// is present. The index 2 and 5 flags can drop the second link of an
						// opposite pair.
						if (!frontRight && !backLeft && left && right)
						{
							if (!front)
							{
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							}
							else
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
						}
						else if (frontRight && !backLeft && !left && right)
						{
							if (!back)
							{
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
								AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
							}
							else
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
						}
						else if (frontRight && backLeft && !left && !right)
						{
							if (!frontLeft)
							{
								AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							}
							else
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
						}
						else if (!frontRight && backLeft && left && !right)
						{
							if (!backRight)
							{
								AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
							}
							else
								AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
						}
						else if (frontRight && !backLeft && left && !right)
						{
							// Adjacent pairs of sides link crosswise. For example, flags 4 and 3
							// link the nodes of indices 4 and 3.
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
						}
						else if (!frontRight && backLeft && !left && right)
						{
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
						}
						else if (frontRight && !backLeft && !left && !right)
						{
							AddToTravelableNodes(surroundingFrontRoadNode, Enums.DirectionNonCompass.Front);
						}
						else if (!frontRight && backLeft && !left && !right)
						{
							AddToTravelableNodes(surroundingBackLeftRoadNode, Enums.DirectionNonCompass.Right);
						}
						else if (!frontRight && !backLeft && left && !right)
						{
							AddToTravelableNodes(surroundingRightRoadNode, Enums.DirectionNonCompass.Back);
						}
						else if (!frontRight && !backLeft && !left && right)
						{
							AddToTravelableNodes(surroundingLeftRoadNode, Enums.DirectionNonCompass.Left);
						}
					}
				}
			}
		}
	}

	/// <summary>
	///		When need to travel in all directions
	/// </summary>
	private void AddAllDirections(Nodes.RoadNode front, Nodes.RoadNode right, Nodes.RoadNode back, Nodes.RoadNode left)
	{
		// Nulls are allowed here, because AddToTravelableNodes skips them.
		AddToTravelableNodes(front, Enums.DirectionNonCompass.Front);
		AddToTravelableNodes(right, Enums.DirectionNonCompass.Right);
		AddToTravelableNodes(back, Enums.DirectionNonCompass.Back);
		AddToTravelableNodes(left, Enums.DirectionNonCompass.Left);
	}

	/// <summary>
	///		Clears any connected nodes that have been added 
	/// </summary>
	private void ClearConnectedNodes()
	{
		// This must run before any AddToTravelableNodes, or links from the previous layout would
		// survive.
		roadNode.ClearAllowedNodesList();
	}

	/// <summary>
	///		Gets the connectors for the node, fills the connectors array with the values
	/// </summary>
	public void GetConnectors(bool enableNonDrive)
	{
		for (int i = 0; i < surroundingPositions.Length; i++)
		{
			Vector3 pos = Utils.RoundVectorByValue(surroundingPositions[i], 0.5f);
			// Each position is rounded to 0.5 before the lookup, so small float drift still hits
			// the node.
			connectors[i] = CanConnectAtPosition(enableNonDrive, pos, out surroundingPositions[i]);
		}
	}

	/// <summary>
	///		Returns a bool, checks if it can connect to a road node at given position
	/// </summary>
	private bool CanConnectAtPosition(bool enableNonDrive, Vector3 position, out Vector3 newPosition)
	{
		// The same floor is checked first, then the floor above, then the one below. The first hit
		// wins.
		Nodes.RoadNode rn = Singleton<TrafficController>.Instance.GetNodeAtPosition(position);

		if (rn == null && transitionUp)
		{
			//Get the position above and check for the node
			position = position + Vector3.forward;
			rn = Singleton<TrafficController>.Instance.GetNodeAtPosition(position);
		}
		if (rn == null && transitionDown)
		{
			//Get the position below and check for the node
			position = position + Vector3.back * (transitionUp ? 2 : 1);
			rn = Singleton<TrafficController>.Instance.GetNodeAtPosition(position);
		}

		// On a miss the probed position is still returned. With both transitions set, it ends on
		// the floor below.
		newPosition = position;
		
		// Inactive nodes count as absent, so partly placed pieces never connect.
		if (rn != null && rn.activated)
		{
			//If the node is nondrive or non accessible
			if ((enableNonDrive && rn.nodeNonDrivable) || rn.nodeNonAccessible)
				return false;

			//If the structure type differs and there is a custom blocking position
			if ((rn.roadStructureType != this.roadStructureType) && rn.customBlockedPosition != null)
			{
				if (roadNode.worldPosition == rn.customBlockedPosition.position)
					return false;
			}

			//Check that the road type matches
			if (rn.roadType == roadType || rn.roadType == Enums.RoadType.Both)
			{
				for (int i = 0; i < nonAllowedTransforms.Length; i++)
				{
					//If the road node is in the non allowed path, return false
					if (newPosition == nonAllowedTransforms[i].position)
						return false;
				}

				// The match is exact, so a node found at a rounded position still has to sit
				// precisely there.
				if (rn.worldPosition == newPosition)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	///		Sets the position for the connector for checks
	/// </summary>
	public void SetConnectorPosition()
	{
		// Fills exactly eight slots: the 3×3 grid minus the center. Nothing is written if
		// connector is null.
		int arrayIndex = 0;
		int offset = TrafficController.GlobalRoadNodeOffset;

		if (connector != null)
		{
			Vector2 pos = connector.position;

			//Loop over the 8 surrounding positions
			for (int i = -1; i <= 1; i++)
			{
				for (int j = -1; j <= 1; j++)
				{
					if (i != 0 || j != 0)
					{
						//Set the position
						surroundingPositions[arrayIndex] = Utils.RoundVectorByValue(new Vector3(pos.x + offset * i, pos.y + offset * j, Floor), 0.5f);

						//Increment the array index
						arrayIndex++;
					}
				}
			}
		}
	}

	public void NotifyOnFoundationChange(Enums.FoundationType newFoundation)
	{
		//Apply the change
		roadNode.foundationType = newFoundation;
	}

	/// <summary>
	///		Sets the value as one way and which rotation it's at
	/// </summary>
	public void SetAsOneWay(bool value, int rotation)
	{
		// Links are rebuilt at once, so a change of rotation takes effect without another build.
		IsOneWayNode = value;
		oneWayRotation = rotation;
		UpdateNode();
	}
	///End Methods \\\
}
