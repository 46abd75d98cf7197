/*
 * Base for pieces that choose their own shape from their neighbours. Awake sizes vectorArray and
 * connectors to 4 slots, or 8 with hasCenterPiece, and Start fills vectorArray with probe points
 * around the current position. A subclass then calls DefaultBuilder with one callback that fills
 * connectors and one that applies the result. DefaultBuilder reads the flags as c1 to c8, walks
 * fixed patterns in order and hands the first match's piece type and rotation in degrees to
 * SetBuilderPiece.
 */
using System;
using UnityEngine;

public abstract class Builder : MonoBehaviour
{
    public Enums.BuilderPieceType pieceType;
    public Vector2[] vectorArray;
    public bool[] connectors;
    /// <summary>
    /// Distance from this piece's position to each probe point, applied on x and y.
    /// </summary>
    public float offset;
    /// <summary>
    /// When false, DefaultBuilder still refreshes connectors but never calls SetBuilderPiece.
    /// </summary>
    public bool enableBuilder;
    public bool hasCenterPiece;
    public bool hasDiagonals;

    protected virtual void Awake()
    {
        // Arrays are sized here but filled in Start, so anything reading vectorArray before Start
        // sees only zero vectors.
        vectorArray = new Vector2[hasCenterPiece ? 8 : 4];
        connectors = new bool[hasCenterPiece ? 8 : 4];
    }

    protected virtual void Start()
    {
        // Slots 0 to 3 lie above, right, below and left; slots 4 to 7 are the corners clockwise
        // from upper-right. Example: at (2, 3) with offset 1, slot 1 is (3, 3) and slot 6 is (1,
        // 2).
        vectorArray[0] = new Vector2(transform.position.x, transform.position.y + offset);
        vectorArray[1] = new Vector2(transform.position.x + offset, transform.position.y);
        vectorArray[2] = new Vector2(transform.position.x, transform.position.y - offset);
        vectorArray[3] = new Vector2(transform.position.x - offset, transform.position.y);
        if (hasCenterPiece)
        {
            vectorArray[4] = new Vector2(transform.position.x + offset, transform.position.y + offset);
            vectorArray[5] = new Vector2(transform.position.x + offset, transform.position.y - offset);
            vectorArray[6] = new Vector2(transform.position.x - offset, transform.position.y - offset);
            vectorArray[7] = new Vector2(transform.position.x - offset, transform.position.y + offset);
        }
    }

    /// <summary>
    /// GetConnectors must fill connectors before the pattern checks. SetBuilderPiece gets an angle
    /// of 0, 90, 180 or 270, or the current z angle for DoubleEnd. If connectors follow
    /// vectorArray's order, c1 to c4 are up, right, down and left, and c5 to c8 are upper-right,
    /// lower-right, lower-left and upper-left.
    /// </summary>
    protected void DefaultBuilder(Action GetConnectors, Action<Enums.BuilderPieceType, int> SetBuilderPiece)
    {
        // Runs before the enableBuilder check, so the flags refresh even when no piece is set.
        GetConnectors();

        var c1 = connectors[0];
        var c2 = connectors[1];
        var c3 = connectors[2];
        var c4 = connectors[3];
        // Corner flags are read only when the arrays have eight slots; without a centre piece
        // connectors has just four entries.
        var c5 = false;
        var c6 = false;
        var c7 = false;
        var c8 = false;

        if (hasCenterPiece)
        {
            c5 = connectors[4];
            c6 = connectors[5];
            c7 = connectors[6];
            c8 = connectors[7];
        }

        if (!enableBuilder) return;

        // Centre pieces try the eight-slot patterns first; if none matches, control falls through
        // to the four-side table below. Example: all sides set and no corners matches nothing here
        // and ends as XTurn.
        if (hasCenterPiece)
        {
            // All
            // ╬
            if (c1 && c2 && c3 && c4)
            {
                // All
                // ╬
                if (c5 && c6 && c7 && c8)
                {
                    // With all sides set, the first matching corner pattern wins. One missing
                    // corner gives FullInnerTurn, two adjacent missing give FullTTurn, three
                    // missing give FullThreePoint and two opposite missing give FullDiagonal.
                    SetBuilderPiece(Enums.BuilderPieceType.Center, 0);
                    return;
                }

                //       L      
                /// ┳
                if (c5 && !c6 && c7 && c8)
                {
                    // Example: c5, c7 and c8 set with c6 clear gives FullInnerTurn at 0; clearing
                    // c7 instead of c6 gives the 270 rotation.
                    SetBuilderPiece(Enums.BuilderPieceType.FullInnerTurn, 0);
                    return;
                }

                //      ┛
                // L   
                if (c5 && c6 && !c7 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullInnerTurn, 270);
                    return;
                }

                // R    ┛
                // 
                if (c5 && c6 && c7 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullInnerTurn, 180);
                    return;
                }

                // R   ┏  
                //   
                if (!c5 && c6 && c7 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullInnerTurn, 90);
                    return;
                }

                //    ┃
                // R   ┛  
                if (!c5 && c6 && c7 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullTTurn, 180);
                    return;
                }

                //       L      
                // R  ┳
                if (c5 && !c6 && !c7 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullTTurn, 0);
                    return;
                }

                //      ┛
                // L   ┫
                if (c5 && c6 && !c7 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullTTurn, 270);
                    return;
                }

                // L   ┃
                //   ┏  
                if (!c5 && !c6 && c7 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullTTurn, 90);
                    return;
                }

                //    ┣
                //   ┗
                if (!c5 && !c6 && !c7 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullThreePoint, 0);
                    return;
                }

                // L  ┻
                //   
                if (!c5 && !c6 && c7 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullThreePoint, 90);
                    return;
                }

                //     ┫
                // R  ┛
                if (!c5 && c6 && !c7 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullThreePoint, 180);
                    return;
                }

                // R   ┳
                //      ┓
                if (c5 && !c6 && !c7 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullThreePoint, 270);
                    return;
                }

                // R 
                //     ┛
                if (c5 && !c6 && c7 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullDiagonal, 0);
                    return;
                }

                //      ┛
                //    ┏
                if (!c5 && c6 && !c7 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullDiagonal, 90);
                    return;
                }
            }
            else
            {
                //    ┛    ┛  
                // L    L
                if (c1 && !c2 && c3 && c4 && c7 && c8)
                {
                    // With three sides, each layout first tries FullStraight, which needs both
                    // corners beside the side facing the gap. It then tries FullCornerStraight or
                    // its flipped form when only one of those corners is set. With neither,
                    // nothing here matches and the four-side table gives a TTurn. Example: c1, c3,
                    // c4 and c7 set with c2 and c8 clear gives FullCornerStraight at 270.
                    SetBuilderPiece(Enums.BuilderPieceType.FullStraight, 90);
                    return;
                }

                // L    ┏    ┏
                //        R
                if (!c1 && c2 && c3 && c4 && c6 && c7)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullStraight, 180);
                    return;
                }

                //        R  ┓    ┓
                // R 
                if (c1 && c2 && c3 && !c4 && c5 && c6)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullStraight, 270);
                    return;
                }

                // L  ┗    ┗
                //        L
                if (c1 && c2 && !c3 && c4 && c5 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullStraight, 0);
                    return;
                } 
                
                //        ┛    ┛
                // R     R
                if (c1 && c2 && c3 && !c4 && c5 && !c6)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullCornerStraight, 90);
                    return;
                }

                // R   ┗    ┗
                //        
                if (c1 && c2 && !c3 && c4 && !c5 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullCornerStraight, 180);
                    return;
                }

                // L   ┏    ┏
                //             L
                if (c1 && !c2 && c3 && c4 && c7 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullCornerStraight, 270);
                    return;
                }

                //        ┓    ┓
                // R     R
                if (!c1 && c2 && c3 && c4 && c6 && !c7)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullCornerStraight, 0);
                    return;
                }

                // R   ┏    ┏
                //             R 
                if (c1 && !c2 && c3 && c4 && !c7 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullCornerStraightFlipped, 270);
                    return;
                }

                //      ┛     ┛
                //    ┏
                if (!c1 && c2 && c3 && c4 && !c6 && c7)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullCornerStraightFlipped, 0);
                    return;
                }

                // L   ┗    ┗
                //         R
                if (c1 && c2 && c3 && !c4 && !c5 && c6)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullCornerStraightFlipped, 90);
                    return;
                }

                //        R
                // L   ┛    ┛
                if (c1 && c2 && !c3 && c4 && c5 && !c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullCornerStraightFlipped, 180);
                    return;
                }

                //      ┻  L
                //    ┏
                if (!c1 && c2 && c3 && !c4 && c6)
                {
                    // Two adjacent sides give FullOuterTurn when the corner between them is set,
                    // whatever the other corners hold; without it the four-side table gives a
                    // plain Turn. Example: c2, c3 and c6 set with c1 and c4 clear gives
                    // FullOuterTurn at 0.
                    SetBuilderPiece(Enums.BuilderPieceType.FullOuterTurn, 0);
                    return;
                }

                // L        ┳
                //  L    ┓
                if (!c1 && !c2 && c3 && c4 && c7)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullOuterTurn, 270);
                    return;
                }

                // L 
                //   L  ┳
                if (c1 && !c2 && !c3 && c4 && c8)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullOuterTurn, 180);
                    return;
                }

                // R    ┓
                //      ┗  R
                if (c1 && c2 && !c3 && !c4 && c5)
                {
                    SetBuilderPiece(Enums.BuilderPieceType.FullOuterTurn, 90);
                    return;
                }
            }
        }

        // All
        // ╬
        if (c1 && c2 && c3 && c4)
        {
            // All four sides set gives XTurn; centre pieces whose corners matched no pattern also
            // end here.
            SetBuilderPiece(Enums.BuilderPieceType.XTurn, 0);
        }
        // ┣
        else if (!c1 && c2 && c3 && c4)
        {
            // A single clear side gives TTurn, rotated by which side is clear: c1 clear gives 0,
            // c4 clear gives 90.
            SetBuilderPiece(Enums.BuilderPieceType.TTurn, 0);
            return;
        }

        // ┫
        else if (c1 && c2 && !c3 && c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.TTurn, 180);
            return;
        }

        // ┳
        else if (c1 && c2 && c3 && !c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.TTurn, 90);
            return;
        }

        // ┻
        else if (c1 && !c2 && c3 && c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.TTurn, 270);
            return;
        }

        // ┗
        else if (c1 && c2 && !c3 && !c4)
        {
            // Two adjacent sides give Turn; two opposite sides give Straight, at 0 for c1 with c3
            // and at 90 for c2 with c4.
            SetBuilderPiece(Enums.BuilderPieceType.Turn, 90);
            return;
        }

        // ┛
        else if (c1 && !c2 && !c3 && c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Turn, 180);
            return;
        }

        // ┏
        else if (!c1 && c2 && c3 && !c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Turn, 0);
            return;
        }

        // ┓
        else if (!c1 && !c2 && c3 && c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Turn, 270);
            return;
        }

        // ┃
        else if (c1 && !c2 && c3 && !c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Straight, 0);
            return;
        }

        // ━
        else if (!c1 && c2 && !c3 && c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Straight, 90);
            return;
        }

        // ╹
        else if (c1 && !c2 && !c3 && !c4)
        {
            // A lone side gives End, rotated by which side it is.
            SetBuilderPiece(Enums.BuilderPieceType.End, 180);
            return;
        }

        // ╸
        else if (!c1 && c2 && !c3 && !c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.End, 90);
            return;
        }

        // ╻
        else if (!c1 && !c2 && c3 && !c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.End, 0);
            return;
        }

        // ╺
        else if (!c1 && !c2 && !c3 && c4)
        {
            SetBuilderPiece(Enums.BuilderPieceType.End, 270);
            return;
        }
        else
        {
            // With no side set, DoubleEnd keeps the current z rotation truncated to a whole
            // degree, e.g. 89.7 becomes 89.
            SetBuilderPiece(Enums.BuilderPieceType.DoubleEnd, (int)transform.eulerAngles.z);
        }
    }
}
