/*
 * Picks the sprite and rotation for a taxiway centre node from which of its eight node connectors
 * are set. GetConnectors fetches the node at this position from TaxiwayController, refreshes the
 * foundation type from the tile underneath, and records whether each front, right, back, left and
 * diagonal connector exists. UpdatePiece maps that pattern to a piece type and base rotation, and
 * anything it does not match goes to the inherited DefaultBuilder. SetBuilderPiece then turns the
 * base rotation into the sprite's final angle, chooses the sprite by foundation type and flags
 * straight pieces as one-way placeable.
 */
using UnityEngine;
using Nodes;
using static Enums;

[RequireComponent(typeof(TaxiwayNodeModel))]
public class TaxiwayCenterBuilder : Builder, IBuilderObject
{
	private SpriteRenderer spriteRender;
	FoundationType foundationType;
	TaxiwayNodeModel plo;

	private void Awake()
	{
		// The arrays are allocated here because both Start and GetConnectors write into them by
		// index.
		vectorArray = new Vector2[8];
		connectors = new bool[8];
		spriteRender = transform.Find("Sprite").GetComponent<SpriteRenderer>();
		plo = GetComponent<TaxiwayNodeModel>();
	}

	protected override void Start()
	{
		// The order is top, right, bottom, left, then top-right, bottom-right, bottom-left,
		// top-left, the same index order GetConnectors uses.
		vectorArray[0] = new Vector2(transform.position.x, transform.position.y + offset);
		vectorArray[1] = new Vector2(transform.position.x + offset, transform.position.y);
		vectorArray[2] = new Vector2(transform.position.x, transform.position.y - offset);
		vectorArray[3] = new Vector2(transform.position.x - offset, transform.position.y);

		vectorArray[4] = new Vector2(transform.position.x + offset, transform.position.y + offset);
		vectorArray[5] = new Vector2(transform.position.x + offset, transform.position.y - offset);
		vectorArray[6] = new Vector2(transform.position.x - offset, transform.position.y - offset);
		vectorArray[7] = new Vector2(transform.position.x - offset, transform.position.y + offset);
	}

	/// <summary>
	/// The foundationType used for the sprite is the one set by the latest GetConnectors call.
	/// </summary>
	public void SetBuilderPiece(BuilderPieceType pieceType, int rotation)
	{
		// Reset on every call, so only a Straight piece leaves one-way placement enabled.
		plo.canPlaceOneWay = false;

		spriteRender.sprite = DataPlaceholderStructures.Instance.GetTaxiwayCenterPiece(pieceType, foundationType);
		switch (pieceType)
		{
			// Turn and End advance the rotation a quarter turn (0 to 90, 90 to 180, 180 to 270,
			// 270 to 0). Straight only swaps 0 and 90 and leaves other values unchanged. Every
			// other piece type keeps the rotation it was given, so a Turn requested at 270 is
			// drawn at 0.
			case BuilderPieceType.Turn:
				if (rotation == 90)
					rotation = 180;
				else if (rotation == 0)
					rotation = 90;
				else if (rotation == 180)
					rotation = 270;
				else if (rotation == 270)
					rotation = 0;
				break;
			case BuilderPieceType.Straight:
				if (rotation == 90)
					rotation = 0;
				else if (rotation == 0)
					rotation = 90;
				plo.canPlaceOneWay = true;
				break;
			case BuilderPieceType.End:
				if (rotation == 0)
					rotation = 90;
				else if (rotation == 90)
					rotation = 180;
				else if (rotation == 180)
					rotation = 270;
				else if (rotation == 270)
					rotation = 0;
				break;
		}
		spriteRender.transform.eulerAngles = new Vector3(0, 0, rotation);
	}

	// If no straight directions are connected, the piece is chosen from the diagonals only.
	// Otherwise the special shapes are checked first and the default builder handles the rest.
	public void UpdatePiece()
	{
		GetConnectors();
		bool Top = connectors[0];
		bool Right = connectors[1];
		bool Bot = connectors[2];
		bool Left = connectors[3];
		bool TopRight = connectors[4];
		bool BotRight = connectors[5];
		bool BotLeft = connectors[6];
		bool TopLeft = connectors[7];
		

		// With no straights and no diagonals, no branch matches and the sprite stays as it was.
		if ((!Top && !Right && !Bot && !Left))
		{
			//All Diagonals with no top/bot, Center
			if (TopRight && BotRight && BotLeft && TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.Center, 0);
			}
			//No Straights, 1 diagonal. Turn pieces
			else if (TopRight && !BotRight && !BotLeft && !TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullInnerTurn, 0);
			}
			else if (!TopRight && BotRight && !BotLeft && !TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullInnerTurn, 270);
			}
			else if (!TopRight && !BotRight && BotLeft && !TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullInnerTurn, 180);
			}
			else if (!TopRight && !BotRight && !BotLeft && TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullInnerTurn, 90);
			}
			//No Straights, 2 opposite diagonals 'Diagonal' pieces
			else if (TopRight && !BotRight && BotLeft && !TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullDiagonal, 0);
			}
			else if (!TopRight && BotRight && !BotLeft && TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullDiagonal, 90);
			}
			//No Straights, 2 adjacent diagonals 'Outer Turns'
			else if (TopRight && !BotRight && !BotLeft && TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullOuterTurn, 0);
			}
			else if (TopRight && BotRight && !BotLeft && !TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullOuterTurn, 270);
			}
			else if (!TopRight && BotRight && BotLeft && !TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullOuterTurn, 180);
			}
			else if (!TopRight && !BotRight && BotLeft && TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullOuterTurn, 90);
			}
			//No straights, 3 diagonals 'Three-way extension'
			else if (!TopRight && BotRight && BotLeft && TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullThreePoint, 0);
			}
			else if (TopRight && !BotRight && BotLeft && TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullThreePoint, 270);
			}
			else if (TopRight && BotRight && !BotLeft && TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullThreePoint, 180);
			}
			else if (TopRight && BotRight && BotLeft && !TopLeft)
			{
				SetBuilderPiece(BuilderPieceType.FullThreePoint, 90);
			}
		}
		// T Turns
		// 2 diagonals combined with 1 straight
		else if (TopRight && TopLeft && !Top && !Right && Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullTTurn, 0);
		}
		else if (TopRight && BotRight && !Top && !Right && !Bot && Left)
		{
			SetBuilderPiece(BuilderPieceType.FullTTurn, 270);
		}
		else if (BotRight && BotLeft && Top && !Right && !Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullTTurn, 180);
		}
		else if (BotLeft && TopLeft && !Top && Right && !Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullTTurn, 90);
		}
		//  CORNER SHAPED FULL STRAIGHT
		//  1 diagonal combined with 1 straight
		else if (!TopLeft && TopRight && !Top && !Right && Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullCornerStraight, 0);
		}
		else if (BotRight && !TopRight && !Top && !Right && !Bot && Left)
		{
			SetBuilderPiece(BuilderPieceType.FullCornerStraight, 270);
		}
		else if (!BotRight && BotLeft && Top && !Right && !Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullCornerStraight, 180);
		}
		else if (!BotLeft && TopLeft && !Top && Right && !Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullCornerStraight, 90);
		}
		//  CORNER SHAPED FULL STRAIGHT FLIPPED
		//  1 diagonal on the other side combined with 1 straight
		else if (TopLeft && !TopRight && !Top && !Right && Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullCornerStraightFlipped, 0);
		}
		else if (!BotRight && TopRight && !Top && !Right && !Bot && Left)
		{
			SetBuilderPiece(BuilderPieceType.FullCornerStraightFlipped, 270);
		}
		else if (BotRight && !BotLeft && Top && !Right && !Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullCornerStraightFlipped, 180);
		}
		else if (BotLeft && !TopLeft && !Top && Right && !Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.FullCornerStraightFlipped, 90);
		}
		//  SINGLE SHAPED T TURN 
		//  2 straights plus 1 diagonal
		else if (TopLeft && !Top && Right && Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.SingleTTurn, 0);
		}
		else if (TopRight && !Top && !Right && Bot && Left)
		{
			SetBuilderPiece(BuilderPieceType.SingleTTurn, 270);
		}
		else if (BotRight && Top && !Right && !Bot && Left)
		{
			SetBuilderPiece(BuilderPieceType.SingleTTurn, 180);
		}
		else if (BotLeft && Top && Right && !Bot && !Left)
		{
			SetBuilderPiece(BuilderPieceType.SingleTTurn, 90);
		}
		else
			DefaultBuilder(GetConnectors, SetBuilderPiece);
	}

	public void GetConnectors()
	{
		// If no node is found, the method returns before changing anything, so connectors and
		// foundationType keep their previous values (all false at first).
		var centerPiece = Singleton<TaxiwayController>.Instance.GetNodeAtPosition(transform.position);
		if (centerPiece == null)
		{
			return;
		}
		SetFoundationType();

		connectors[0] = centerPiece.frontNodeConnector != null;
		connectors[1] = centerPiece.rightNodeConnector != null;
		connectors[2] = centerPiece.backNodeConnector != null;
		connectors[3] = centerPiece.leftNodeConnector != null;
		connectors[4] = centerPiece.topRightNodeConnector != null;
		connectors[5] = centerPiece.bottomRightNodeConnector != null;
		connectors[6] = centerPiece.bottomLeftNodeConnector != null;
		connectors[7] = centerPiece.topLeftNodeConnector != null;
	}

	/// <summary>
	/// Get the <see cref="FoundationType"/> from the <see cref="TiledObjectsManager"/>'s 
	/// <see cref="ITileable"/> at this position. Gets the Quality <see cref="FoundationType"/>
	/// which is just an extension of <see cref="QualityType"/>.
	/// This then assigns it to my local variable <see cref="FoundationType"/>
	/// and passes it on to the <see cref="TaxiwayNodeModel"/>.
	/// </summary>
	public void SetFoundationType()
    {
		// If no tileable is found at the rounded position, foundationType keeps its previous value
		// and the model is not updated.
		if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(Utils.RoundVectorByValue(transform.position, 0.5f), out ITileable tileable))
        {
			foundationType = (FoundationType)tileable.Quality; //quality types and foundationtypes (enums) must remain equal
			plo.SetFoundationType(foundationType);
        }
    }
}
