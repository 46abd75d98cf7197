/*
 * Links a conveyor belt grid node to the placeable object it sits on, registers it with the belt
 * system and wires its four direct neighbour links. Awake builds the node and subscribes to the
 * object's placed, build and remove events. Placement, or Start for fixed objects, sets the node's
 * type, floor, speed and position, adds it to the system controller and then links neighbours
 * through UpdateNodeAction. Build activates the node and removal unregisters it, and each then
 * asks the connection manager for a conveyor belt update. Neighbour lookups use the eight grid
 * offsets that SetConnectorPosition computes on the current floor.
 */
using UnityEngine;

public class ConveyorBeltNodeAttacher : NodeAttacher, IObserverOnPlaced, IObserverOnRemove, IObserverOnBuild {
    public Nodes.ConveyorBeltNode node;
    /// <summary>
    /// Indexed like the surrounding positions, the eight offsets from SetConnectorPosition;
    /// GetConnectors fills each slot with the node found there or null.
    /// </summary>
    public Nodes.ConveyorBeltNode[] neighbours;
    public Enums.ConveyorBeltNodeType inputNodeType;
    public bool isOutputBelt;
    public bool isHighSpeed;
    /// <summary>
    /// When set, the node's z uses Floor, which is shifted by the escalator transition flags,
    /// instead of the object's own floor.
    /// </summary>
    public bool overrideBeltType;

    /// <summary>
    /// Down takes precedence when both transition flags are set; an object on floor 2 with only
    /// transitionUp gives 3.
    /// </summary>
    private int Floor {
        get {
            if (transitionDown) {
                return plo.Floor - 1;
            }

            return transitionUp ? plo.Floor + 1 : plo.Floor;
        }
    }

    private void Awake() {
        // Base Awake allocates the eight-slot position and connector arrays and, unless
        // cantGetPlaceableObject is set, looks up plo, so the casts below already see the
        // component.
        base.Awake();
        neighbours = new Nodes.ConveyorBeltNode[8];
        // The node is handed UpdateNodeAction, the method that relinks this attacher's neighbour
        // slots.
        node = new Nodes.ConveyorBeltNode(connector.position, GridController.nodeDiameter, inputNodeType, UpdateNodeAction) { isHighSpeed = isHighSpeed };
        if (inputNodeType == Enums.ConveyorBeltNodeType.Scanner || inputNodeType == Enums.ConveyorBeltNodeType.ScanningStation) {
            // The as cast gives null when plo is some other component type, so the field stays
            // null.
            node.parentConveyorBeltScanner = plo as ConveyorBeltScannerController;
        }
        else if (inputNodeType == Enums.ConveyorBeltNodeType.CargoDestroyer) {
            node.parentConveyorBeltCargoDestroyer = plo as ConveyorBeltCargoDestroyerController;
        }

        if (!cantGetPlaceableObject) {
            plo = GetComponent<PlaceableObject>();
        }

        // Without plo no placed, build or remove events arrive, and Start will not register the
        // node either.
        if (plo != null) {
            plo.SubscribeToPlaced(this);
            plo.SubscribeToRemove(this);
            plo.SubscribeToBuild(this);
        }
        else {
            Debug.Log("Plo not found for " + gameObject);
        }
    }

    private void Start() {
        // Fixed objects register here at start instead of waiting for a placement event.
        if (plo != null && plo.isFixedObject) {
            NotifyOnPlaced();
        }

        if (transform.Find("ArrowQuad") != null) {
            var meshFader = transform.Find("ArrowQuad").GetComponent<MeshFlipAnimator>();
            // High speed wins over output colouring; a plain tilt tray belt keeps the arrow's
            // existing colour.
            if (isHighSpeed) {
                meshFader.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue);
            }
            else if (isOutputBelt) {
                meshFader.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
            }
            else if (inputNodeType != Enums.ConveyorBeltNodeType.TiltTray) {
                meshFader.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
            }
        }
    }

    public void NotifyOnPlaced() {
        // A placed belt model overrides the serialized node type with the type held by its own
        // node.
        if (plo is ConveyorBeltModel belt) {
            inputNodeType = belt.ConveyorBeltNode.conveyorBeltNodeType;
        }

        if (inputNodeType == Enums.ConveyorBeltNodeType.Escalator) {
            // Escalators move their node one floor up or down through the transition flags that
            // Floor reads.
            if ((plo as ConveyorBeltModel).escalatorDirection == Enums.EscalatorDirection.Up) {
                transitionUp = true;
            }
            else {
                transitionDown = true;
            }
        }

        // Recomputed after the transition flags change so the eight neighbour positions use the
        // new floor.
        SetConnectorPosition();


        node.conveyorBeltNodeType = inputNodeType;
        // Example: with overrideBeltType and transitionUp on floor 1, the node takes the rounded x
        // and y of the connector and z 2.
        node.worldPosition = Utils.SetZ(Utils.RoundVectorToInt(connector.position), overrideBeltType ? Floor : plo.Floor);

        // Unbuilt nodes stay inactive until NotifyOnBuild.
        if (plo.isBuilt) {
            node.ActivateNode();
        }

        // High speed belts output at exactly twice the normal rate.
        node.OutputSpeed = isHighSpeed ? 3.3f : 1.65f;
        // Registration comes first; UpdateNodeAction then fills only this node's own slots,
        // reading neighbours already held by the controller.
        Singleton<ConveyorBeltSystemController>.Instance.AddConveyorBeltNode(node);

        UpdateNodeAction();
    }

    public void NotifyOnBuild() {
        node.ActivateNode();
        Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.ConveyorBeltNode, false);
    }

    public void NotifyOnRemove() {
        Singleton<ConveyorBeltSystemController>.Instance.RemoveConveyorBeltNode(node);
        Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.ConveyorBeltNode, false);
    }

    public void AddToAllowedNodesList(Nodes.ConveyorBeltNode bn, Enums.DirectionNonCompass direction) {
        // Null lookups and non-drivable nodes are ignored, so that slot stays as UpdateNodeAction
        // cleared it; a direction other than the four listed changes nothing.
        if (bn == null || bn.nodeNonDrivable) return;

        if (direction == Enums.DirectionNonCompass.Front) {
            node.frontNode = bn;
        }
        else if (direction == Enums.DirectionNonCompass.Right) {
            node.rightNode = bn;
        }
        else if (direction == Enums.DirectionNonCompass.Back) {
            node.backNode = bn;
        }
        else if (direction == Enums.DirectionNonCompass.Left) {
            node.leftNode = bn;
        }
    }

    public void UpdateNodeAction() {
        if (connector != null) {
            GetConnectors();

            // Offsets follow SetConnectorPosition's order: index 1 is (-1, 0), 3 is (0, -1), 4 is
            // (0, +1) and 6 is (+1, 0), in grid steps.
            var front = surroundingPositions[1];
            var right = surroundingPositions[3];
            var back = surroundingPositions[4];
            var left = surroundingPositions[6];

            // All four links are cleared first so that a neighbour which has gone or become
            // disallowed is not kept from an earlier call.
            node.frontNode = null;
            node.rightNode = null;
            node.backNode = null;
            node.leftNode = null;

            // Without autoFindNeighbours all four links stay null.
            if (autoFindNeighbours) {
                var front2 = true;
                var right2 = true;
                var back2 = true;
                var left2 = true;

                //Checks if the position is one of the non allowed positions.
                //If that is the case the gameobject with the nodeattacher does not have the neighbour connected in that position
                for (var i = 0; i < nonAllowedTransforms.Length; i++) {
                    if (front == nonAllowedTransforms[i].position) {
                        front2 = false;
                    }

                    if (right == nonAllowedTransforms[i].position) {
                        right2 = false;
                    }

                    if (back == nonAllowedTransforms[i].position) {
                        back2 = false;
                    }

                    if (left == nonAllowedTransforms[i].position) {
                        left2 = false;
                    }
                }

                // The slot filled is not the one the local is named after: the node at back (0,
                // +1) becomes frontNode, left (+1, 0) becomes rightNode, right (0, -1) becomes
                // backNode and front (-1, 0) becomes leftNode.
                if (back2) {
                    var bn = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(back);
                    AddToAllowedNodesList(bn, Enums.DirectionNonCompass.Front);
                }

                if (left2) {
                    var bn = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(left);
                    AddToAllowedNodesList(bn, Enums.DirectionNonCompass.Right);
                }

                if (right2) {
                    var bn = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(right);
                    AddToAllowedNodesList(bn, Enums.DirectionNonCompass.Back);
                }

                if (front2) {
                    var bn = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(front);
                    AddToAllowedNodesList(bn, Enums.DirectionNonCompass.Left);
                }
            }
        }
    }

    /// <summary>
    /// A slot is true only when its offset is not at a non-allowed transform's position and the
    /// belt system has a node there.
    /// </summary>
    public void GetConnectors() {
        SetConnectorPosition();

        //Checks all surrounding positions.
        for (var i = 0; i < surroundingPositions.Length; i++) {
            // Both slots are reset up front, so a disallowed or empty position reads false and
            // null.
            connectors[i] = false;
            neighbours[i] = null;

            //Checks if the position of the node is a non allowed position.
            var closureContinue = false;
            for (var j = 0; j < nonAllowedTransforms.Length; j++) {
                if (nonAllowedTransforms[j].position == surroundingPositions[i]) {
                    closureContinue = true;
                    break;
                }
            }

            //If true, continue to the next position
            if (closureContinue) {
                continue;
            }

            //Get the node at the specified position.
            var node = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(surroundingPositions[i]);

            //If the position has a node
            if (node != null) {
                // The local node shadows the attacher's node field, so here it is the neighbour
                // found at the offset.
                neighbours[i] = node;
                connectors[i] = true;
            }
        }
    }

    /// <summary>
    /// Fills the eight offsets around the connector, dx outer and dy inner with the centre skipped,
    /// each scaled by GridController.nodeDiameter and placed on Floor. Example: a connector at (10,
    /// 5) with diameter 1 and Floor 2 gives index 0 = (9, 4, 2) and index 7 = (11, 6, 2). With no
    /// connector the earlier positions are kept.
    /// </summary>
    public void SetConnectorPosition() {
        if (connector != null) {
            var index = 0;
            var pos = connector.position;
            for (var dx = -1; dx <= 1; dx++) {
                for (var dy = -1; dy <= 1; dy++) {
                    if (dx == 0 && dy == 0) continue;
                    surroundingPositions[index] = Utils.RoundVectorToInt(new Vector3(pos.x + (GridController.nodeDiameter * dx), pos.y + (GridController.nodeDiameter * dy), Floor));
                    index++;
                }
            }
        }
    }
}
