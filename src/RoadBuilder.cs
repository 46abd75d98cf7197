/*
 * Picks the sprite, material and rotation of a road tile from which of its eight neighbouring
 * connectors are set, as reported by the RoadNodeAttacher on the same object. UpdatePiece
 * refreshes the attacher's connector positions and statuses. It then sorts the pattern into a
 * piece type with a rotation of 0, 90, 180 or 270 degrees and passes both to SetBuilderPiece.
 * SetBuilderPiece looks up the road graphics by road type and foundation, records the chosen piece
 * on the road node and rotates the sprite. On its first call only, it adds a grid penalty along
 * the road's border.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(requiredComponent: typeof(RoadNodeAttacher))]
public class RoadBuilder : MonoBehaviour, IBuilderObject
{
    /// <summary>
    /// Can be assigned in the inspector; if it is not, Awake looks it up on a child named "Sprite".
    /// </summary>
    public SpriteRenderer spriteRenderer;
    RoadNodeAttacher nodeAttacher;
    /// <summary>
    /// Set after the first SetBuilderPiece call, so border penalties are added once per instance
    /// however often the piece is re-evaluated.
    /// </summary>
    bool penaltySet = false;

    void Awake()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = transform.Find(n: "Sprite").GetComponent<SpriteRenderer>();
        }
        nodeAttacher = GetComponent<RoadNodeAttacher>();
    }

    public void UpdateNodeAttacher()
    {
        nodeAttacher.UpdateNode();
    }

    public void UpdatePiece()
    {
        // The connector positions are refreshed and the connector lookup is run before any status
        // is read, so the eight flags below come from the current neighbours.
        nodeAttacher.SetConnectorPosition();
        nodeAttacher.GetConnectors(false);
        // Connectors 2, 4, 5 and 7 are the side directions (Left, Back, Front, Right) and 1, 3, 6
        // and 8 are the corners. The side flags pick the piece family and the corner flags refine
        // it.
        bool connector1 = nodeAttacher.GetConnectorStatus(id: Enums.CornerType.BottomLeft);
        bool connector2 = nodeAttacher.GetConnectorStatus(id: Enums.DirectionNonCompass.Left);
        bool connector3 = nodeAttacher.GetConnectorStatus(id: Enums.CornerType.TopLeft);
        bool connector4 = nodeAttacher.GetConnectorStatus(id: Enums.DirectionNonCompass.Back);
        bool connector5 = nodeAttacher.GetConnectorStatus(id: Enums.DirectionNonCompass.Front);
        bool connector6 = nodeAttacher.GetConnectorStatus(id: Enums.CornerType.BottomRight);
        bool connector7 = nodeAttacher.GetConnectorStatus(id: Enums.DirectionNonCompass.Right);
        bool connector8 = nodeAttacher.GetConnectorStatus(id: Enums.CornerType.TopRight);
        // All eight set gives Center. If all four sides are set, each of the other fifteen corner
        // combinations has its own branch. One missing corner gives Corner. Two missing give
        // TTurn, or SingleDiagonal for the diagonal pairs (TopLeft with BottomRight, TopRight with
        // BottomLeft). Three missing give ThreeTurn or ThreeTurnFlipped, and none present gives
        // XTurn. Later branches cover three, two, one and no sides; the final else is reached only
        // when no side is set and gives DoubleEnd.
        if (connector1 && connector2 && connector3 &&
            connector4 && connector5 &&
            connector6 && connector7 && connector8)
        {
            //CENTER
            SetBuilderPiece(pieceType: Enums.BuilderPieceType.Center, rotation: 0);
        }
        else if (connector5 && connector7 && connector4 && connector2)
        {
            //FOUR CORNERS
            if (!connector3 && connector8 && connector1 && connector6)
            {
                //CORNER
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Corner, rotation: 90);
            }
            else if (connector3 && !connector8 && connector1 && connector6)
            {
                //CORNER
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Corner, rotation: 0);
            }
            else if (connector3 && connector8 && !connector1 && connector6)
            {
                //CORNER
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Corner, rotation: 180);
            }
            else if (connector3 && connector8 && connector1 && !connector6)
            {
                //CORNER
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Corner, rotation: 270);
            }
            else if (connector3 && !connector8 && connector1 && !connector6)
            {
                //T-TURN
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.TTurn, rotation: 180);
            }
            else if (!connector3 && connector8 && !connector1 && connector6)
            {
                //T-TURN
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.TTurn, rotation: 0);
            }
            else if (!connector3 && !connector8 && connector1 && connector6)
            {
                //T-TURN
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.TTurn, rotation: 270);
            }
            else if (connector3 && connector8 && !connector1 && !connector6)
            {
                //T-TURN
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.TTurn, rotation: 90);
            }
            else if (!connector3 && !connector8 && !connector1 && connector6)
            {
                //3-TURN
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.ThreeTurn, rotation: 0);
            }
            else if (!connector3 && !connector8 && connector1 && !connector6)
            {
                //3-TURN
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.ThreeTurn, rotation: 270);
            }
            else if (!connector3 && connector8 && !connector1 && !connector6)
            {
                //3-TURN FLIPPED
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.ThreeTurnFlipped, rotation: 180);
            }
            else if (connector3 && !connector8 && !connector1 && !connector6)
            {
                //3-TURN FLIPPED
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.ThreeTurnFlipped, rotation: 270);
            }
            else if (!connector3 && connector8 && connector1 && !connector6)
            {
                //SINGLE DIAGONAL
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleDiagonal, rotation: 0);
            }
            else if (connector3 && !connector8 && !connector1 && connector6)
            {
                //SINGLE DIAGONAL
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleDiagonal, rotation: 90);
            }
            else if (!connector3 && !connector8 && !connector1 && !connector6)
            {
                //X-TURN
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.XTurn, rotation: 0);
            }
        }
        else if (!connector5 && connector7 && connector4 && connector2)
        {
            //SINGLES
            if (!connector1 && connector6)
            {
                // Front is missing, so only BottomLeft and BottomRight are checked. For example,
                // BottomRight set without BottomLeft gives SingleToNormal at 0 degrees, and both
                // corners set gives a Straight.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleToNormal, rotation: 0);
            }
            else if (connector1 && !connector6)
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleToNormalFlipped, rotation: 0);
            }
            else if (!connector1 && !connector6)
            {
                // Neither bottom corner is present, which gives the single T-turn.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleTTurn, rotation: 90);
            }
            else
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Straight, rotation: 0);
            }
        }
        else if (connector5 && !connector7 && connector4 && connector2)
        {
            //SINGLES
            if (!connector3 && connector1)
            {
                // Right is missing, so TopLeft and BottomLeft choose the variant. SingleTTurn uses
                // 0 degrees here, while the other outcomes use 270.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleToNormal, rotation: 270);
            }
            else if (connector3 && !connector1)
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleToNormalFlipped, rotation: 270);
            }
            else if (!connector3 && !connector1)
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleTTurn, rotation: 0);
            }
            else
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Straight, rotation: 270);
            }
        }
        else if (connector5 && connector7 && !connector4 && connector2)
        {
            //SINGLES
            if (connector8 && !connector3)
            {
                // Back is missing. TopLeft alone gives SingleToNormal and TopRight alone gives
                // SingleToNormalFlipped, both at 180 degrees.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleToNormalFlipped, rotation: 180);
            }
            else if (!connector8 && connector3)
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleToNormal, rotation: 180);
            }
            else if (!connector8 && !connector3)
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleTTurn, rotation: 270);
            }
            else
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Straight, rotation: 180);
            }
        }
        else if (connector5 && connector7 && connector4 && !connector2)
        {
            //SINGLES
            if (connector8 && !connector6)
            {
                // Left is missing. TopRight alone gives SingleToNormal and BottomRight alone gives
                // SingleToNormalFlipped, both at 90 degrees.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleToNormal, rotation: 90);
            }
            else if (!connector8 && connector6)
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleToNormalFlipped, rotation: 90);
            }
            else if (!connector8 && !connector6)
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleTTurn, rotation: 180);
            }
            else
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Straight, rotation: 90);
            }
        }
        else if (!connector5 && !connector7 && connector4 && connector2)
        {
            //TURNS
            if (!connector1)
            {
                // Back and Left remain, and only BottomLeft is checked: without it the piece is a
                // SingleTurn at 270, with it a Turn at 90.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleTurn, rotation: 270);
            }
            else
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Turn, rotation: 90);
            }
        }
        else if (connector5 && !connector7 && !connector4 && connector2)
        {
            //TURNS
            if (!connector3)
            {
                // Front and Left remain, and TopLeft chooses between a SingleTurn at 180 and a
                // Turn at 0.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleTurn, rotation: 180);
            }
            else
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Turn, rotation: 0);
            }
        }
        else if (connector5 && connector7 && !connector4 && !connector2)
        {
            //TURNS
            if (!connector8)
            {
                // Front and Right remain, and TopRight chooses between a SingleTurn at 90 and a
                // Turn at 270.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleTurn, rotation: 90);
            }
            else
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Turn, rotation: 270);
            }
        }
        else if (!connector5 && connector7 && connector4 && !connector2)
        {
            //TURNS
            if (!connector6)
            {
                // Back and Right remain, and BottomRight chooses between a SingleTurn at 0 and a
                // Turn at 180.
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleTurn, rotation: 0);
            }
            else
            {
                SetBuilderPiece(pieceType: Enums.BuilderPieceType.Turn, rotation: 180);
            }
        }
        else if (connector5 && !connector7 && connector4 && !connector2)
        {
            //STRAIGHTS
            SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleStraight, rotation: 180);
        }
        else if (!connector5 && connector7 && !connector4 && connector2)
        {
            //STRAIGHTS
            SetBuilderPiece(pieceType: Enums.BuilderPieceType.SingleStraight, rotation: 90);
        }
        else if (connector5 && !connector7 && !connector4 && !connector2)
        {
            //ENDS
            SetBuilderPiece(pieceType: Enums.BuilderPieceType.End, rotation: 90);
        }
        else if (!connector5 && connector7 && !connector4 && !connector2)
        {
            //ENDS
            SetBuilderPiece(pieceType: Enums.BuilderPieceType.End, rotation: 0);
        }
        else if (!connector5 && !connector7 && connector4 && !connector2)
        {
            //ENDS
            SetBuilderPiece(pieceType: Enums.BuilderPieceType.End, rotation: 270);
        }
        else if (!connector5 && !connector7 && !connector4 && connector2)
        {
            //ENDS
            SetBuilderPiece(pieceType: Enums.BuilderPieceType.End, rotation: 180);
        }
        else
        {
            //DOUBLE END
            SetBuilderPiece(pieceType: Enums.BuilderPieceType.DoubleEnd, rotation: 0);
        }
    }

    /// <summary>
    /// The rotation is a Z angle in degrees applied to the sprite renderer's own transform, so the
    /// root object keeps its rotation.
    /// </summary>
    public void SetBuilderPiece(Enums.BuilderPieceType pieceType, int rotation)
    {
        // Graphics are updated only when the attacher's placeable object implements IRoad. Road
        // type, foundation and the inside flag all select the assets.
        IRoad roadRef = nodeAttacher.plo as IRoad;
        if (roadRef != null)
        {
            // Service roads recompute whether they sit inside before the lookup, because IsInside
            // selects the material below.
            if (roadRef.RoadType == Enums.RoadType.ServiceRoad)
            {
                roadRef.CheckIfPlacedInside();
            }
            spriteRenderer.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadMaterial(
                    roadType: roadRef.RoadType,
                    foundationType: roadRef.Foundation,
                    isInside: roadRef.IsInside
                );
            spriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadSprite(
                roadType: roadRef.RoadType,
                foundationType: roadRef.Foundation,
                pieceType: pieceType
            );
        }
        // When a road node is present, it stores the chosen piece type and the road's foundation.
        if (nodeAttacher.roadNode != null)
        {
            nodeAttacher.roadNode.roadPieceType = pieceType;
            nodeAttacher.roadNode.foundationType = roadRef.Foundation;
        }
        spriteRenderer.transform.eulerAngles = new Vector3(x: 0, y: 0, z: rotation);
        //SET PENALTIES
        if (!penaltySet)
        {
            // Each border position of the road gets a penalty of 20 through GridManager. Later
            // calls skip this block because penaltySet stays true.
            Vector3[] borderPositions = roadRef.GetAllBorderPositions();
            foreach (Vector3 position in borderPositions)
            {
                GridManager.UpdateGridAndSetPenaltyAtPosition(position: position, penalty: 20);
            }
            penaltySet = true;
        }
    }
}
