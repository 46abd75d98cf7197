/*
 * Chooses and draws the shape of a placed conveyor belt tile from the belts around it. UpdatePiece
 * refreshes the connector flags on the ConveyorBeltNodeAttacher, compares the neighbours'
 * rotations, turn flags and node types against an ordered list of cases, and hands the winning
 * case to SetBuilderPiece or SetTurn. SetBuilderPiece stores the piece type, rotates the model,
 * picks animator start frames and the frame sprite, and rotates the sprite child. SetTurn wraps
 * it, then applies its own arrow and belt rotation and mirroring. Awake must run first, since
 * every method uses the children it looks up.
 */
using System;
using static Enums;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
/// Unity adds a ConveyorBeltNodeAttacher whenever this component is added, so the GetComponent call
/// in Awake always finds one.
/// </summary>
[RequireComponent(typeof(ConveyorBeltNodeAttacher))]
public class ConveyorBeltBuilder : Builder, IBuilderObject
{
    /// <summary>
    /// Supplies the placed model (plo), the grid node, the neighbour array and the connector flags
    /// that UpdatePiece and SetBuilderPiece read.
    /// </summary>
    private ConveyorBeltNodeAttacher nodeAttacher;
    private SpriteRenderer frame;
    /// <summary>
    /// Child named Sprite: it holds the Frame renderer, and its Z Euler angle is set at the end of
    /// SetBuilderPiece.
    /// </summary>
    private Transform spriteTransform;
    /// <summary>
    /// Mirror state of the current turn. SetTurn writes it before calling SetBuilderPiece,
    /// SetBuilderPiece clears it for every non-Turn piece, and the sprite angle is chosen from it.
    /// </summary>
    public bool flip;
    /// <summary>
    /// Animators for the arrow and belt quads. The belt one is fetched only for normal-speed belts
    /// and stays unassigned on high-speed ones, so every use of it sits behind an isHighSpeed
    /// check.
    /// </summary>
    private MeshFlipAnimator meshFlipArrowAnimator, meshFlipBeltAnimator;

    private void Awake()
    {
        // Runs the Builder setup before the child lookups below.
        base.Awake();
        nodeAttacher = GetComponent<ConveyorBeltNodeAttacher>();
        spriteTransform = transform.Find("Sprite");
        frame = spriteTransform.Find("Frame").GetComponent<SpriteRenderer>();
        meshFlipArrowAnimator = transform.Find("ArrowQuad").GetComponent<MeshFlipAnimator>();
        if (!nodeAttacher.isHighSpeed) meshFlipBeltAnimator = transform.Find("BeltQuad").GetComponent<MeshFlipAnimator>();
    }

    /// <summary>
    /// Sets up a corner piece. flip is stored first because SetBuilderPiece reads it for the sprite
    /// angle. SetBuilderPiece then resets the quad scale to one and the quad rotation to rotation,
    /// so the lines after it must run second to override both.
    /// </summary>
    private void SetTurn(int rotation, bool flip = false)
    {
        this.flip = flip;
        SetBuilderPiece(BuilderPieceType.Turn, rotation);
        // Quads of a turn get rotation + 90, passed through the Utils helpers; for SetTurn(0,
        // true) the helpers receive 90, while the sprite child stays at 0. Unlike the body of
        // SetBuilderPiece, these lines run even when the model is not placed.
        SetBeltAndArrowValues(Utils.RoundAngleToQuarterValue(Utils.CorrectNegativeAngleValue(rotation + 90)));
        meshFlipArrowAnimator.SetRotation(Utils.RoundAngleToQuarterValue(Utils.CorrectNegativeAngleValue(rotation + 90)));
        // With flip false the quads are mirrored along X (scale -1, 1); with flip true they keep
        // identity scale.
        meshFlipArrowAnimator.SetLocalScale(!flip ? new Vector2(-1, 1) : Vector2.one);
        if (!nodeAttacher.isHighSpeed)
        {
            meshFlipBeltAnimator.SetRotation(Utils.RoundAngleToQuarterValue(Utils.CorrectNegativeAngleValue(rotation + 90)));
            meshFlipBeltAnimator.SetLocalScale(!flip ? new Vector2(-1, 1) : Vector2.one);
        }
    }

    /// <summary>
    /// Applies a piece type and rotation, but only once the model is placed; before that the call
    /// changes nothing. Order matters here: quad scale and rotation are reset before the switch,
    /// and the sprite child is rotated last using the flip value set by SetTurn or cleared just
    /// below.
    /// </summary>
    public void SetBuilderPiece(BuilderPieceType pieceType, int rotation)
    {
        if (nodeAttacher.plo.isPlaced)
        {
            // Stores the piece type in the field inherited from Builder.
            this.pieceType = pieceType;
            // Any non-Turn piece drops the mirror state, so its sprite is turned by rotation + 90.
            if (pieceType != BuilderPieceType.Turn) flip = false;
            // Undoes mirroring from an earlier turn; SetTurn applies its own scale again
            // afterwards.
            meshFlipArrowAnimator.SetLocalScale(Vector2.one);
            if (!nodeAttacher.isHighSpeed) meshFlipBeltAnimator.SetLocalScale(Vector2.one);
            SetBeltAndArrowValues(rotation);
            (nodeAttacher.plo as ConveyorBeltModel).SetRotation(rotation);
            // Each case pairs animator start frames with a frame sprite. Only a DoubleEnd on a
            // normal-speed belt gets a sprite of its own. High-speed belts use the straight
            // high-speed base sprite for every type except Turn.
            switch (pieceType)
            {
                case BuilderPieceType.Straight:
                    SetBeltAnimator(BuilderPieceType.Straight);
                    SetArrowAnimator(BuilderPieceType.Straight);

                    if (nodeAttacher.node.isHighSpeed)
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.straightConveyorBeltHighSpeedBaseSprite;
                    }
                    else
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.straightConveyorBeltSprite;
                    }

                    break;
                case BuilderPieceType.Turn:
                    SetBeltAnimator(BuilderPieceType.Turn);
                    SetArrowAnimator(BuilderPieceType.Turn);
                    // Turn is the only case that writes node.isTurn. Neighbours read it in their
                    // own UpdatePiece checks, for example in cases A2, A6 and A8.
                    nodeAttacher.node.isTurn = true;
                    if (nodeAttacher.node.isHighSpeed)
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.turnConveyorBeltHighSpeedBaseSprite;
                    }
                    else
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.turnConveyorBeltSprite;
                    }

                    break;
                case BuilderPieceType.End:
                    SetBeltAnimator(BuilderPieceType.Straight);
                    SetArrowAnimator(BuilderPieceType.Straight);
                    if (nodeAttacher.node.isHighSpeed)
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.straightConveyorBeltHighSpeedBaseSprite;
                    }
                    else
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.straightConveyorBeltSprite;
                    }

                    break;
                case BuilderPieceType.DoubleEnd:
                    SetBeltAnimator(BuilderPieceType.Straight);
                    SetArrowAnimator(BuilderPieceType.Straight);
                    if (nodeAttacher.node.isHighSpeed)
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.straightConveyorBeltHighSpeedBaseSprite;
                    }
                    else
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.doubleEndConveyorBeltSprite;
                    }

                    break;
                default:
                    SetBeltAnimator(BuilderPieceType.Straight);
                    SetArrowAnimator(BuilderPieceType.Straight);
                    if (nodeAttacher.node.isHighSpeed)
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.straightConveyorBeltHighSpeedBaseSprite;
                    }
                    else
                    {
                        frame.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.straightConveyorBeltSprite;
                    }

                    break;
            }

            // Arrow tint follows the node's speed: light blue for high-speed, light green
            // otherwise.
            meshFlipArrowAnimator.SetColor(nodeAttacher.node.isHighSpeed ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
            

            // A flipped turn uses rotation as it is, and anything else adds 90. So Straight at 0
            // gives a sprite angle of 90, and SetTurn(180, true) gives 180.
            spriteTransform.eulerAngles = Utils.SetZ(spriteTransform.eulerAngles, flip ? rotation : rotation + 90);

            // Sends rotation to the quads again after the switch; SetTurn then replaces it with
            // its rotation + 90 value.
            meshFlipArrowAnimator.SetRotation(rotation);
            if (!nodeAttacher.isHighSpeed) meshFlipBeltAnimator.SetRotation(rotation);
        }
    }

    /// <summary>
    /// Recomputes the piece from its four neighbours, refreshing the connector flags first because
    /// every case tests them. Cases are tried top to bottom and the first match wins. Cases 01–08
    /// and the A cases need particular neighbour rotations. B covers two adjacent sides, C three
    /// sides, D two opposite sides, E a single side and F none. A specific rotation pattern must
    /// therefore stay above any broader flag pattern that would also match it.
    /// </summary>
    public void UpdatePiece()
    {
        nodeAttacher.GetConnectors();
        bool f = nodeAttacher.GetConnectorStatus(DirectionNonCompass.Front);
        bool r = nodeAttacher.GetConnectorStatus(DirectionNonCompass.Right);
        bool b = nodeAttacher.GetConnectorStatus(DirectionNonCompass.Back);
        bool l = nodeAttacher.GetConnectorStatus(DirectionNonCompass.Left);

        // enableBuilder, from Builder, switches the shape logic off, and TiltTray nodes keep
        // whatever shape they have. The connector flags above are refreshed in either case.
        if (enableBuilder && nodeAttacher.node.conveyorBeltNodeType != ConveyorBeltNodeType.TiltTray)
        {
            // Stops when the model is not a ConveyorBeltModel or is not yet placed, matching the
            // placed check in SetBuilderPiece.
            var plo = nodeAttacher.plo as ConveyorBeltModel;
            if (plo == null) return;
            if (!plo.isPlaced) return;

            // Neighbour slots 4, 6, 3 and 1 are used as front, right, back and left. Each case
            // reads a neighbour's fields only on a side whose flag tested true, either in the same
            // condition or in an enclosing one.
            Nodes.ConveyorBeltNode fn = nodeAttacher.neighbours[4];
            Nodes.ConveyorBeltNode rn = nodeAttacher.neighbours[6];
            Nodes.ConveyorBeltNode bn = nodeAttacher.neighbours[3];
            Nodes.ConveyorBeltNode ln = nodeAttacher.neighbours[1];

            // Case 01: front points 270 and both left and right point 180 without being
            // escalators. This gives Straight 180, with a sprite angle of 270.
            if (f && fn.rotation == 270 && l && ln.rotation == 180 && ln.conveyorBeltNodeType != ConveyorBeltNodeType.Escalator && r && rn.rotation == 180 && rn.conveyorBeltNodeType != ConveyorBeltNodeType.Escalator)
            {
                SetBuilderPiece(BuilderPieceType.Straight, 180);
                SetDebugText("01: SetT(180)");
            }
            else if (f && fn.rotation == 270 && l && ln.rotation == 0 && r && rn.rotation == 0)
            {
                SetBuilderPiece(BuilderPieceType.Straight, 0);
                SetDebugText("02: SetT(0)");
            }
            else if (b && bn.rotation == 90 && l && ln.rotation == 0 && r && rn.rotation == 0)
            {
                SetBuilderPiece(BuilderPieceType.Straight, 0);
                SetDebugText("03: SetT(0)");
            }
            else if (b && bn.rotation == 90 && l && ln.rotation == 180 && r && rn.rotation == 180)
            {
                SetBuilderPiece(BuilderPieceType.Straight, 180);
                SetDebugText("04: SetT(180)");
            }
            else if (r && rn.rotation == 180 && f && (fn.rotation == 90 || (fn.rotation == 180 && fn.isTurn)) && b && bn.rotation == 90)
            {
                // Case 05 also accepts a front neighbour at 180 when that neighbour is a turn.
                SetBuilderPiece(BuilderPieceType.Straight, 90);
                SetDebugText("05: SetT(90)");
            }
            else if (r && rn.rotation == 180 && f && fn.rotation == 270 && b && bn.rotation == 270)
            {
                SetBuilderPiece(BuilderPieceType.Straight, 270);
                SetDebugText("06: SetT(270)");
            }
            else if (l && ln.rotation == 0 && f && fn.rotation == 270 && b && bn.rotation == 270)
            {
                SetBuilderPiece(BuilderPieceType.Straight, 270);
                SetDebugText("07: SetT(270)");
            }
            else if (l && ln.rotation == 0 && f && fn.rotation == 90 && b && bn.rotation == 90)
            {
                SetBuilderPiece(BuilderPieceType.Straight, 90);
                SetDebugText("08: SetT(90)");
            }
            else if  (r && rn.rotation == 0 && b && bn.rotation == 90)
            {
                // A1: right at 0 and back at 90, with the front neighbour breaking the tie. Front
                // at 270 gives Straight 0 and front at 90 gives Straight 90. Anything else gives a
                // flipped turn at 0, whose quads get a rotation input of 90.
                if (f && fn.rotation == 270)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 0);
                    SetDebugText("A1: Straight, 0");
                }
                else if (f && fn.rotation == 90)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 90);
                    SetDebugText("A1: Straight, 90");
                }
                else
                {
                    SetTurn(0, true);
                    SetDebugText("A1: SetTurn(0, true)");
                }
            }
            else if (r && rn.rotation == 180 && b && bn.rotation == 270)
            {
                // A2: right at 180 and back at 270. A non-turn left at 180 continues the line as
                // Straight 180, and a left at 0 gives Straight 270. Otherwise the piece becomes a
                // plain turn at 270.
                if (l && ln.isTurn == false && ln.rotation == 180)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 180);
                    SetDebugText("A2: Straight, 180");
                }
                else if (l && ln.rotation == 0)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 270);
                    SetDebugText("A2: Straight, 270");
                }
                else
                {
                    SetTurn(270);
                    SetDebugText("A2: SetTurn(270)");
                }
            }
            else if (f && fn.rotation == 90 && r && rn.rotation == 180)
            {
                // A3: front at 90 and right at 180. A left at 0 keeps the line straight at 90, and
                // a non-turn left at 180 gives Straight 180. Anything else gives a flipped turn at
                // 90.
                if (l && ln.rotation == 0)
                {
                    if (b == false) SetBuilderPiece(BuilderPieceType.Straight, 90);
                    SetBuilderPiece(BuilderPieceType.Straight, 90);
                    SetDebugText("A3: Straight, 90");
                }
                else if (l && ln.isTurn == false && ln.rotation == 180)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 180);
                    SetDebugText("A3: Straight, 180");
                }
                else
                {
                    SetTurn(90, true);
                    SetDebugText("A3: SetTurn(90, true)");
                }
            }
            else if (f && fn.rotation == 270 && r && rn.rotation == 0)
            {
                // A4: front at 270 and right at 0. Only a non-turn back at 270 keeps the piece
                // straight at 270; otherwise it becomes a turn at 0.
                if (b && bn.isTurn == false && bn.rotation == 270)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 270);
                    SetDebugText("A4: Straight, 270");
                }
                else
                {
                    SetTurn(0);
                    SetDebugText("A4: SetTurn(0)");
                }
            }
            else if (l && ln.rotation == 0 && b && bn.rotation == 270)
            {
                // A5: left at 0 and back at 270. A right also at 0 makes the piece Straight 0;
                // otherwise it becomes a flipped turn at 270.
                if (r && rn.rotation == 0)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 0);
                    SetDebugText("A5: (Straight, 0)");
                }
                else
                {
                    SetTurn(270, true);
                    SetDebugText("A5: SetTurn(270, true)");
                }
            }
            else if (l && ln.rotation == 180 && b && bn.rotation == 90)
            {
                // A6: left at 180 and back at 90. If the front is not a turn and the left is one,
                // a front at 90 picks Straight 90 and any other front picks Straight 0. Otherwise
                // front at 270 gives Straight 180, front at 90 gives Straight 90, and no match
                // gives a turn at 180.
                if (f && fn.isTurn == false && ln.isTurn)
                {
                    if (fn.rotation == 90)
                    {
                        SetBuilderPiece(BuilderPieceType.Straight, 90);
                        SetDebugText("A6: (Straight, 90)");
                    }
                    else
                    {
                        SetBuilderPiece(BuilderPieceType.Straight, 0);
                        SetDebugText("A6: (Straight, 0)");
                    }
                }
                else if (f && fn.rotation == 270)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 180);
                    SetDebugText("A6: (Straight, 180)");
                }  
                else if (f && fn.rotation == 90)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 90);
                    SetDebugText("A6: (Straight, 90)");
                }
                else
                {
                    SetTurn(180);
                    SetDebugText("A6: SetTurn(180)");
                }
            }
            else if (f && fn.rotation == 270 && l && ln.rotation == 180)
            {
                // A7: front at 270 and left at 180. A back at 270 keeps the piece Straight 270;
                // otherwise it becomes a flipped turn at 180.
                if (b && bn.rotation == 270)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 270);
                    SetDebugText("A7: (Straight, 270)");
                }
                else
                {
                    SetTurn(180, true);
                    SetDebugText("A7: SetTurn(180, true)");
                }
            }
            else if (f && fn.rotation == 90 && l && ln.rotation == 0)
            {
                // A8: front at 90 and left at 0. Only a non-turn right at 0 gives Straight 0;
                // otherwise the piece becomes a turn at 90.
                if (r == true && rn.isTurn == false && rn.rotation == 0)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 0);
                    SetDebugText("A8: (Straight, 0)");
                }
                else
                {
                    SetTurn(90);
                    SetDebugText("A8: SetTurn(90)");
                }
            }
            
            //*************************  B CASES **************************
            else if (!f && r && b && !l)
            {
                // B1, right and back only: a right at 0 or a back at 90 gives a flipped turn at 0,
                // and anything else gives a plain turn at 270.
                if (rn.rotation == 0 || bn.rotation == 90)
                {
                    SetTurn(0, true);
                    SetDebugText("B1: SetTurn(0, true)");
                }
                else
                {
                    SetTurn(270);
                    SetDebugText("B1: SetTurn(270)");
                }
            }
            else if (f && r && !b && !l)
            {
                // B2, front and right only. If the right is at neither 180 nor 0 and the front at
                // neither 90 nor 270, no branch matches and the piece keeps its previous shape.
                if (rn.rotation == 180 || fn.rotation == 90)
                {
                    SetTurn(90, true);
                    SetDebugText("B2: SetTurn(90, true)");
                }
                else if (rn.rotation == 0 || fn.rotation == 270)
                {
                    SetTurn(0);
                    SetDebugText("B2: SetTurn(0)");
                }
            }
            else if (f && r == false && b == false && l)
            {
                // B3, front and left only. A left at 180 gives a flipped turn at 180, and a left
                // at 0 or a front at 90 gives a plain turn at 90. Every other case also ends as a
                // flipped turn at 180.
                if (ln.rotation == 180)
                {
                    SetTurn(180, true);
                    SetDebugText("B3: SetTurn(180, true)");
                }
                else if (ln.rotation == 0 || fn.rotation == 90)
                {
                    SetTurn(90);
                    SetDebugText("B3: SetTurn(90)");
                }
                else if (ln.rotation == 90)
                {
                    SetTurn(180, true);
                    SetDebugText("B3: SetTurn(180, true)");
                }
                else
                {
                    SetTurn(180, true);
                    SetDebugText("B3: SetTurn(180, true)");
                }
            }
            else if (f == false && r == false && b && l) //B4
            {
                // B4, back and left only. In the 180 and 270 branches ln.rotation is not 0, so the
                // flip argument is false. Both therefore give an unflipped turn at 180, the same
                // result as the final else.
                if (ln.rotation == 0 || bn.rotation == 270)
                {
                    SetTurn(270, true);
                    SetDebugText("B4: SetTurn(270, true)");
                }
                else if (ln.rotation == 180)
                {
                    SetTurn(180, ln.rotation == 0);
                    SetDebugText("B4: SetTurn(270, 180, false)");
                }
                else if (ln.rotation == 270)
                {
                    {
                        SetTurn(180, ln.rotation == 0);
                        SetDebugText("B4: SetTurn(180, false)");
                    }
                }
                else
                {
                    SetTurn(180);
                }
            }
            else if (f && r && l)
            {
                // C1: front, right and left, with back possibly set too. A right at 180 gives
                // Straight 180 unless the left is a CheckInExit. The second branch still catches a
                // CheckInExit left at 180 when front is 270 and right is 180. Right and front at
                // 270 with left not at 0 give a turn at 0. Otherwise the piece is a straight at
                // the node's own rotation.
                if (rn.rotation == 180 && ln.conveyorBeltNodeType != ConveyorBeltNodeType.CheckInExit)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 180);
                    SetDebugText("C1: (Straight, 180)");
                }
                else if (fn.rotation == 270 && ln.rotation == 180 && rn.rotation == 180)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 180);
                    SetDebugText("C1: (Straight, 180) (2)");
                }
                else if (rn.rotation == 270 && fn.rotation == 270 && ln.rotation != 0)
                {
                    SetTurn(0);
                    SetDebugText("C1: SetTurn( 0)");
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.Straight, (int) nodeAttacher.node.rotation);
                    SetDebugText("C1: (Straight, " + (int) nodeAttacher.node.rotation + "90)");
                }
            }
   
            else if (r && b && l)
            {
                // C2: right, back and left. Right at 270, back at 90 and left not at 0 give a
                // flipped turn at 0. A right at 180 gives Straight 270 when the left is at 0, and
                // Straight 180 otherwise. Any other case keeps the node's rotation.
                if (rn.rotation == 270 && bn.rotation == 90 && ln.rotation != 0)
                {
                    SetTurn(0, true);
                    SetDebugText("C2: SetTurn(0, true)");
                }
                else if (rn.rotation == 180 && ln.rotation == 0)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 270);
                    SetDebugText("C2: (Straight, 270)");
                }
                else if (rn.rotation == 180)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 180);
                    SetDebugText("C2: (Straight, 180)");
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.Straight, (int) nodeAttacher.node.rotation);
                    SetDebugText("C2: (Straight, " + (int) nodeAttacher.node.rotation + ")");
                }
            }
            else if (f && r && b)
            {
                // C3: front, right and back, with left unset because C1 would have caught it. A
                // back at 90 gives Straight 90; otherwise the node's rotation is kept.
                if (bn.rotation == 90)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 90);
                    SetDebugText("C3: (Straight, 90)");
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.Straight, (int) nodeAttacher.node.rotation);
                    SetDebugText("C3: (Straight, " + (int) nodeAttacher.node.rotation + ")");
                }
            }
            else if (f && b && l)
            {
                // C4: front, back and left, with right unset because the C cases above take every
                // set including it. Back at 270, left at 0 and front not at 270 give a flipped
                // turn at 270, and left at 180 with front at 270 gives a flipped turn at 180.
                // Front at 90 gives Straight 90, and front at 270 with left at 0 gives Straight
                // 270. Anything else keeps the node's rotation.
                if (bn.rotation == 270 && ln.rotation == 0 && fn.rotation != 270)
                {
                    SetTurn(270, true);
                    SetDebugText("C4: SetTurn(270, true)");
                }
                else if (ln.rotation == 180 && fn.rotation == 270)
                {
                    SetTurn(180, true);
                    SetDebugText("C4: SetTurn(180, true)");
                }
                else if (fn.rotation == 90)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 90);
                    SetDebugText("C4: (Straight, 90)");
                }
                else if (fn.rotation == 270 && ln.rotation == 0)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 270);
                    SetDebugText("C4: (Straight, 270)");
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.Straight, (int) nodeAttacher.node.rotation);
                    SetDebugText("C4: (Straight, " + (int) nodeAttacher.node.rotation + ")");
                }
            }
            
            else if (f && r == false && b && l == false) //D1
            {
                // D1, front and back only. A TiltTray back with neither back nor front at 270
                // gives Straight 90, as does a back at 90. A front at 270 gives Straight 270;
                // otherwise the node's rotation stays.
                if (bn.conveyorBeltNodeType == ConveyorBeltNodeType.TiltTray && bn.rotation != 270 && (fn.rotation != 270))
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 90);
                    SetDebugText("D1: (Straight, 90)");
                }
                else if (bn.rotation == 90)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 90);
                    SetDebugText("D1: (Straight, 90)");
                }
                else if (fn.rotation == 270)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 270);
                    SetDebugText("D1: (Straight, 270)");
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.Straight, (int) nodeAttacher.node.rotation);
                    SetDebugText("D1: (Straight, " + (int) nodeAttacher.node.rotation + ")");
                }
            }
            else if (f == false && r && b == false && l) //D2
            {
                // D2, right and left only. A left at 0 gives Straight 0, and left and right both
                // at 180 give Straight 180, taken from the left's rotation. Anything else keeps
                // the node's rotation.
                if (ln.rotation == 0)
                {
                    SetBuilderPiece(BuilderPieceType.Straight, 0);
                    SetDebugText("D2: (Straight, 0)");
                }
                else if ((ln.rotation == 0 && rn.rotation == 0) || (ln.rotation == 180 && rn.rotation == 180))
                {
                    SetBuilderPiece(BuilderPieceType.Straight, (int) ln.rotation);
                    SetDebugText("D2: (Straight, " + (int) ln.rotation + ")");
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.Straight, (int) nodeAttacher.node.rotation);
                    SetDebugText("D2: (Straight, " + (int) nodeAttacher.node.rotation + ")");
                }
            }


            else if (f && !r && !b && !l)
            {
                // From here on only one side is connected, so the piece is an End. For a
                // non-TiltTray front, a neighbour at 90, 0 or 180 gives End 90 and one at 270
                // gives End 270. A TiltTray front keeps the node's rotation.
                if (fn.conveyorBeltNodeType != ConveyorBeltNodeType.TiltTray)
                {
                    if (fn.rotation == 90 || fn.rotation == 0 || fn.rotation == 180)
                    {
                        SetBuilderPiece(BuilderPieceType.End, 90);
                        SetDebugText("E1: (End, 90)");
                    }
                    else
                    {
                        SetBuilderPiece(BuilderPieceType.End, 270);
                        SetDebugText("E1: (End, 270)");
                    }
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.End, (int) nodeAttacher.node.rotation);
                }
                
            }
            else if (f == false && r == false && b && l == false)
            {
                // Back only: a non-TiltTray back at 270, 0 or 180 gives End 270, and one at 90
                // gives End 90.
                if (bn.conveyorBeltNodeType != ConveyorBeltNodeType.TiltTray)
                {
                    if (bn.rotation == 270 || bn.rotation == 0 || bn.rotation == 180)
                    {
                        SetBuilderPiece(BuilderPieceType.End, 270);
                        SetDebugText("E2: (End, 270)");
                    }
                    else
                    {
                        SetBuilderPiece(BuilderPieceType.End, 90);
                        SetDebugText("E2: (End, 90)");
                    }
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.End, (int) nodeAttacher.node.rotation);
                }
               
            }

            else if (f == false && r && b == false && l == false)
            {
                // Right only: a non-TiltTray right at 180 gives End 180, and any other rotation
                // gives End 0.
                if (rn.conveyorBeltNodeType != ConveyorBeltNodeType.TiltTray)
                {
                    if (rn.rotation == 0 || rn.rotation == 90 || rn.rotation == 270)
                    {
                        SetBuilderPiece(BuilderPieceType.End, 0);
                        SetDebugText("E1: (End, 0)");
                    }
                    else
                    {
                        SetBuilderPiece(BuilderPieceType.End, 180);
                        SetDebugText("E1: (End, 180)");
                    }
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.End, (int) nodeAttacher.node.rotation);
                }

            }
            else if(f == false && r == false && b == false && l)
            {
                // Left only: a non-TiltTray left at 0 gives End 0, and any other rotation gives
                // End 180.
                if (ln.conveyorBeltNodeType != ConveyorBeltNodeType.TiltTray)
                {
                    if (ln.rotation == 180 || ln.rotation == 90 || ln.rotation == 270)
                    {
                        SetBuilderPiece(BuilderPieceType.End, 180);
                        SetDebugText("E2: (End, 180)");
                    }
                    else
                    {
                        SetBuilderPiece(BuilderPieceType.End, 0);
                        SetDebugText("E2: (End, 0)");
                    }
                }
                else
                {
                    SetBuilderPiece(BuilderPieceType.End, (int) nodeAttacher.node.rotation);
                }
               
            }
            else if (f == false && r == false && b == false && l == false)
            {
                // With no connections the piece becomes a straight at the node's current rotation.
                SetBuilderPiece(BuilderPieceType.Straight, (int) nodeAttacher.node.rotation);
                SetDebugText("F1: (Straight " + (int) nodeAttacher.node.rotation + ")");
            }

        }
    }

    /// <summary>
    /// Arrow start frame is 0 for Straight and 5 for any other type; Turn is the only other type
    /// passed to it in this file.
    /// </summary>
    void SetArrowAnimator(BuilderPieceType direction)
    {
        meshFlipArrowAnimator.SetStartFrame(direction == BuilderPieceType.Straight ? 0 : 5);
    }

    void SetBeltAnimator(BuilderPieceType direction)
    {
        // Belt start frame is 4 for Straight and 0 otherwise. It is skipped on high-speed belts,
        // which have no belt animator.
        if (!nodeAttacher.isHighSpeed) meshFlipBeltAnimator.SetStartFrame(direction == BuilderPieceType.Straight ? 4 : 0);
    }

    /// <summary>
    /// Gives both quads the same rotation, with the belt behind the same speed check as every other
    /// belt-animator use.
    /// </summary>
    void SetBeltAndArrowValues(int rotation)
    {
        meshFlipArrowAnimator.SetRotation(rotation);
        if (!nodeAttacher.isHighSpeed) meshFlipBeltAnimator.SetRotation(rotation);
    }

    void SetDebugText(string text)
    {
    }
}
