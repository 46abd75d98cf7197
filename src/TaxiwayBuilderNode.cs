/*
 * Derives a taxiway tile's edge markings from which of its eight grid neighbours are also
 * registered taxiway builder nodes. Awake allocates the neighbour arrays, defaults the connector
 * to this transform and subscribes to the PlaceableObject's placed and removed events. On
 * placement the node rounds its own position, computes the eight surrounding positions, registers
 * with TaxiwayController and, once a save load is complete, rebuilds its markings. UpdatePiece
 * asks the controller about each neighbour position, clears the old marking children and, when
 * enableBuilder is set, spawns one edge piece chosen from the straight and diagonal pattern and
 * the foundation type.
 */
using System;
using UnityEngine;

public class TaxiwayBuilderNode : MonoBehaviour, IBuilderObject, IObserverOnPlaced, IObserverOnRemove, IComparable<TaxiwayBuilderNode>
{
	/// <summary>
	/// Eight neighbour positions written by SetConnectorPosition, in this order: bottom-left, left,
	/// top-left, below, above, bottom-right, right, top-right.
	/// </summary>
	private Vector2[] vectorArray;
	/// <summary>
	/// One flag per vectorArray slot, with the same index order; true when the controller holds a
	/// builder node at that position.
	/// </summary>
	private bool[] connectors;

	public Transform connector;
	/// <summary>
	/// Grid distance to each neighbour, copied from TrafficController in Awake.
	/// </summary>
	private float offset;

	public bool enableBuilder;
	public Vector2 worldPosition;

	public Enums.StructureType structureType;
	public Enums.FoundationType foundationType;
	private bool connectionBottomLeft;
	private bool connectionLeft;
	private bool connectionTopLeft;
	private bool connectionBack;
	private bool connectionFront;
	private bool connectionBottomRight;
	private bool connectionRight;
	private bool connectionTopRight;

	public Transform taxiwayLines;

	public PlaceableObject plo;

	public Enums.TaxiwayBuilderType taxiwayType;

	/// <summary>
	/// Assigning through this property also refreshes worldPosition, so code that sets the
	/// connector field directly must call SetWorldPos itself.
	/// </summary>
	public Transform Connector
	{
		get
		{
			return connector;
		}
		set
		{
			connector = value;
			SetWorldPos();
		}
	}

	/// <summary>
	/// Lets Awake run its setup once; later calls return at once, so subscriptions are not
	/// repeated.
	/// </summary>
	bool initialized = false;
	
	private void Awake()
	{
		if (initialized)
		{
			return;
		}

		vectorArray = new Vector2[8];
		connectors = new bool[8];
		
		if (enableBuilder)
		{
			// This runs before the null check on plo below, so a node with enableBuilder set
			// relies on plo being assigned.
			taxiwayLines = plo.spriteTransform.Find("TaxiwayLines");
		}

		if(Connector == null)
		{
			// Goes through the setter, so worldPosition is filled as soon as the connector
			// defaults to this object.
			Connector = transform;
		}

		if(plo != null)
		{
			plo.SubscribeToPlaced(this);
			plo.SubscribeToRemove(this);
		}

		offset = TrafficController.GlobalRoadNodeOffset;

		initialized = true;
	}

	/// <summary>
	/// Sets up the world position of the node.
	/// Sets up tile connector position.
	/// Adds self to list of builder nodes in Taxiway Controller singleton.
	/// </summary>
	public void NotifyOnPlaced()
	{
		// The order matters: the position is rounded first, the neighbour positions are then
		// derived from the connector, and only then is the node registered. During a load the
		// rebuild is skipped, so neighbours that are still loading are not read as missing.
		SetWorldPos();
		SetConnectorPosition();
		Singleton<TaxiwayController>.Instance.AddToTaxiwayBuilderList(this);

		if (SaveLoadGameDataController.loadComplete)
		{
			UpdatePiece();
		}
	}

	/// <summary>
	/// Removes self from list of builder nodes in Taxiway Controller singleton.
	/// </summary>
	public void NotifyOnRemove()
	{
		Singleton<TaxiwayController>.Instance.RemoveBuilderNode(this, false);
	}

	public void SetBuilderPiece(Enums.BuilderPieceType _pieceType, int rotation) { }

	public void UpdatePiece()
	{
		// Copies the controller lookups into named flags. Index 3 is the cell one offset below
		// (Back) and index 4 is the one above (Front), matching the loop order in
		// SetConnectorPosition.
		GetConnectors();
		connectionBottomLeft = connectors[0];
		connectionLeft = connectors[1];
		connectionTopLeft = connectors[2];
		connectionBack = connectors[3];
		connectionFront = connectors[4];
		connectionBottomRight = connectors[5];
		connectionRight = connectors[6];
		connectionTopRight = connectors[7];
		taxiwayType = Enums.TaxiwayBuilderType.Plain;

		// Any exception here is swallowed, for example when taxiwayLines was never found. Unity's
		// Destroy takes effect at the end of the frame, so childCount stays the same while this
		// index loop runs.
		try
		{
			for (int i = 0; i < taxiwayLines.childCount; i++)
			{
				Destroy(taxiwayLines.GetChild(i).gameObject);
			}
		}
		catch (Exception)
		{ }

		// Only these cases spawn a piece: exactly one straight neighbour missing gives
		// StraightEdge; all four straights with exactly one diagonal missing gives TurnEdge; two
		// adjacent straights present with the other two missing gives CornerEdge. Every other
		// pattern, including a fully surrounded tile, leaves taxiwayType as Plain with no piece.
		if (enableBuilder)
		{
			// On grass every case uses the same marking prefab at rotation 0; only taxiwayType
			// differs.
			if (foundationType == Enums.FoundationType.Grass)
			{
				if (connectionFront && !connectionRight && connectionBack && connectionLeft)
				{
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
					taxiwayType = Enums.TaxiwayBuilderType.StraightEdge;
				}
				else if (connectionFront && connectionRight && connectionBack && !connectionLeft)
				{
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
					taxiwayType = Enums.TaxiwayBuilderType.StraightEdge;
				}
				else if (!connectionFront && connectionRight && connectionBack && connectionLeft)
				{
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
					taxiwayType = Enums.TaxiwayBuilderType.StraightEdge;
				}
				else if (connectionFront && connectionRight && !connectionBack && connectionLeft)
				{
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
					taxiwayType = Enums.TaxiwayBuilderType.StraightEdge;
				}
				else if (connectionFront && connectionRight && connectionBack && connectionLeft)
				{
					if (!connectionTopRight && connectionBottomRight && connectionBottomLeft && connectionTopLeft)
					{
						InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
						taxiwayType = Enums.TaxiwayBuilderType.TurnEdge;
					}
					else if (connectionTopRight && !connectionBottomRight && connectionBottomLeft && connectionTopLeft)
					{
						InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
						taxiwayType = Enums.TaxiwayBuilderType.TurnEdge;
					}
					else if (connectionTopRight && connectionBottomRight && !connectionBottomLeft && connectionTopLeft)
					{
						InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
						taxiwayType = Enums.TaxiwayBuilderType.TurnEdge;
					}
					else if (connectionTopRight && connectionBottomRight && connectionBottomLeft && !connectionTopLeft)
					{
						InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
						taxiwayType = Enums.TaxiwayBuilderType.TurnEdge;
					}
				}
				else if (!connectionFront && !connectionRight && connectionBack && connectionLeft)
				{
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
					taxiwayType = Enums.TaxiwayBuilderType.CornerEdge;
				}
				else if (!connectionFront && connectionRight && connectionBack && !connectionLeft)
				{
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
					taxiwayType = Enums.TaxiwayBuilderType.CornerEdge;
				}
				else if (connectionFront && connectionRight && !connectionBack && !connectionLeft)
				{
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
					taxiwayType = Enums.TaxiwayBuilderType.CornerEdge;
				}
				else if (connectionFront && !connectionRight && !connectionBack && connectionLeft)
				{
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.grassTaxiwayMarkingEdge, 0);
					taxiwayType = Enums.TaxiwayBuilderType.CornerEdge;
				}
			}
			else
			{
				// taxiwayType is assigned before GetTaxiwayEdge because that lookup takes it as an
				// argument. For example, with front, back and left present and right missing, a
				// StraightEdge piece is spawned at 90 degrees.
				if (connectionFront && !connectionRight && connectionBack && connectionLeft)
				{
					taxiwayType = Enums.TaxiwayBuilderType.StraightEdge;
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 90);
				}
				else if (connectionFront && connectionRight && connectionBack && !connectionLeft)
				{
					taxiwayType = Enums.TaxiwayBuilderType.StraightEdge;
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 270);
				}
				else if (!connectionFront && connectionRight && connectionBack && connectionLeft)
				{
					taxiwayType = Enums.TaxiwayBuilderType.StraightEdge;
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 180);
				}
				else if (connectionFront && connectionRight && !connectionBack && connectionLeft)
				{
					taxiwayType = Enums.TaxiwayBuilderType.StraightEdge;
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 0);
				}
				else if (connectionFront && connectionRight && connectionBack && connectionLeft)
				{
                    if (!connectionTopRight && connectionBottomRight && connectionBottomLeft && connectionTopLeft)
                    {
						taxiwayType = Enums.TaxiwayBuilderType.TurnEdge;
						InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 90);
                    }
					else if (connectionTopRight && !connectionBottomRight && connectionBottomLeft && connectionTopLeft)
					{
						taxiwayType = Enums.TaxiwayBuilderType.TurnEdge;
						InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 0);
					}
					else if (connectionTopRight && connectionBottomRight && !connectionBottomLeft && connectionTopLeft)
					{
						taxiwayType = Enums.TaxiwayBuilderType.TurnEdge;
						InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 270);
					}
					else if (connectionTopRight && connectionBottomRight && connectionBottomLeft && !connectionTopLeft)
					{
						taxiwayType = Enums.TaxiwayBuilderType.TurnEdge;
						InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 180);
					}
				}
				else if (!connectionFront && !connectionRight && connectionBack && connectionLeft)
				{
					taxiwayType = Enums.TaxiwayBuilderType.CornerEdge;
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 180);
				}
				else if (!connectionFront && connectionRight && connectionBack && !connectionLeft)
				{
					taxiwayType = Enums.TaxiwayBuilderType.CornerEdge;
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 270);
				}
				else if (connectionFront && connectionRight && !connectionBack && !connectionLeft)
				{
					taxiwayType = Enums.TaxiwayBuilderType.CornerEdge;
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 0);
				}
				else if (connectionFront && !connectionRight && !connectionBack && connectionLeft)
				{
					taxiwayType = Enums.TaxiwayBuilderType.CornerEdge;
					InstantiateTaxiwayPiece(DataPlaceholderStructures.Instance.GetTaxiwayEdge(foundationType, taxiwayType), 90);
				}
			}
		}
	}

    /// <summary>
    /// The found node is discarded; only whether a node exists is kept. vectorArray must already
    /// have been filled by SetConnectorPosition.
    /// </summary>
    public void GetConnectors()
    {
		for (int i = 0; i < vectorArray.Length; i++)
        {
			TaxiwayBuilderNode node;
			connectors[i] = Singleton<TaxiwayController>.Instance.TryGetBuilderNodeAtPostion(vectorArray[i], out node);
		}
    }

	/// <summary>
	/// The rotation is applied in world space, and the local z of 0.001 offsets the piece slightly
	/// from its parent along z.
	/// </summary>
	private void InstantiateTaxiwayPiece(GameObject type, int rotation)
	{
		var piece = Instantiate(type, taxiwayLines).transform;
		piece.eulerAngles = new Vector3(0, 0, rotation);
		piece.localPosition = new Vector3(0, 0, 0.001f);
	}
	
	/// <summary>
	/// Walks x steps i and y steps j over -1..1 and skips the centre, which fills eight slots. For
	/// example, with the connector at (10, 5) and offset 1, slot 0 is (9, 4) and slot 4 is (10, 6),
	/// before the same 0.5 rounding that SetWorldPos uses.
	/// </summary>
	public void SetConnectorPosition()
	{
		int vector = 0;

		for (int i = -1; i <= 1; i++)
		{
			for (int j = -1; j <= 1; j++)
			{
				if(i == 0 && j == 0)
				{
					continue;
				}
				vectorArray[vector] = Utils.RoundVectorByValue(new Vector2(connector.position.x + offset * i, connector.position.y + offset * j), 0.5f);
				vector++;
			}
		}
	}

	public void SetWorldPos()
	{
		if (connector != null)
		{
			worldPosition = Utils.RoundVectorByValue(Connector.position, 0.5f);
		}
	}

	/// <summary>
	/// Returns 1 for any position difference and 0 for equal positions. It never returns a negative
	/// value, so it tests equality rather than giving an order.
	/// </summary>
	public int CompareTo(TaxiwayBuilderNode other)
	{
		if (other.worldPosition != worldPosition)
		{
			return 1;
		}

		return 0;
	}
}
