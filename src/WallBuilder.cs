/*
 * Chooses the wall piece type and rotation for one tile from which of its eight neighbours
 * connect. The constructor builds an eight-slot point array: slots 0–3 come from SetStartPositions
 * and slots 4–7 are the diagonal corners. It also stores the connectability predicate. UpdatePiece
 * reads the eight flags from GetConnectors and works through a fixed order of pattern checks. The
 * first match passes a BuilderPieceType and a rotation of 0, 90, 180 or 270 to SetBuilderPiece and
 * returns. Straight pieces also set pieceRotation.
 */
using System;
using static Enums;
using UnityEngine;

public class WallBuilder : TileBuilder, IBuilderObject, IPosition
{
    // Constructor
    public WallBuilder(Vector3 position, float offset, Func<Vector3, bool> isConnectable) : base(position)
    {
        // Eight slots match the eight connector flags. SetStartPositions fills the first four, and
        // the lines below fill slots 4–7.
        this.vectorArray = new Vector3[8];
        this.SetStartPositions(offset);
        // Corner points sit at plus or minus offset on both axes, with z carrying Floor. For
        // example, Position (2,3) and offset 0.5 give slot 4 (2.5,3.5), slot 5 (2.5,2.5), slot 6
        // (1.5,2.5) and slot 7 (1.5,3.5). This is the same order as the upRight, downRight,
        // downLeft and upLeft flags read in UpdatePiece.
        this.vectorArray[4] = new Vector3(this.Position.x + offset, this.Position.y + offset, (float)this.Floor);
        this.vectorArray[5] = new Vector3(this.Position.x + offset, this.Position.y - offset, (float)this.Floor);
        this.vectorArray[6] = new Vector3(this.Position.x - offset, this.Position.y - offset, (float)this.Floor);
        this.vectorArray[7] = new Vector3(this.Position.x - offset, this.Position.y + offset, (float)this.Floor);
        // The predicate is kept as given, taking a Vector3 and answering whether it counts as
        // connectable.
        this.isConnectable = isConnectable;
    }

    // Methods
    public void UpdatePiece()
    {
        // The array must hold at least eight entries. Indices 0–3 are the orthogonal sides and 4–7
        // the diagonals, in the order unpacked below.
        bool[] connectors = GetConnectors();
        bool up = connectors[0];
        bool right = connectors[1];
        bool down = connectors[2];
        bool left = connectors[3];
        bool upRight = connectors[4];
        bool downRight = connectors[5];
        bool downLeft = connectors[6];
        bool upLeft = connectors[7];
        // The reset means every piece except the straight variants ends with pieceRotation 0
        // rather than a value left from an earlier call.
        this.pieceRotation = 0;
        // With all four sides connected, the diagonals pick the piece. This covers fifteen of the
        // sixteen diagonal combinations. All four diagonals false matches nothing here and falls
        // through to XTurn.
        if (up && right && down && left)
        {
            if (upRight && downRight && downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.Center, 0);
                return;
            }
            // FullInnerTurn is used when exactly one diagonal is missing, and the missing corner
            // sets the rotation. A missing downRight gives 0, and a missing upRight gives 90.
            if (upRight && !downRight && downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullInnerTurn, 0);
                return;
            }
            if (upRight && downRight && !downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullInnerTurn, 270);
                return;
            }
            if (upRight && downRight && downLeft && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullInnerTurn, 180);
                return;
            }
            if (!upRight && downRight && downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullInnerTurn, 90);
                return;
            }
            // FullTTurn is used when two diagonals on the same side are present. Both bottom
            // diagonals give 180, and both top diagonals give 0.
            if (!upRight && downRight && downLeft && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullTTurn, 180);
                return;
            }
            if (upRight && !downRight && !downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullTTurn, 0);
                return;
            }
            if (upRight && downRight && !downLeft && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullTTurn, 270);
                return;
            }
            if (!upRight && !downRight && downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullTTurn, 90);
                return;
            }
            // FullThreePoint is used when a single diagonal is present, rotated by which one:
            // upLeft 0, downLeft 90, downRight 180, upRight 270.
            if (!upRight && !downRight && !downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullThreePoint, 0);
                return;
            }
            if (!upRight && !downRight && downLeft && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullThreePoint, 90);
                return;
            }
            if (!upRight && downRight && !downLeft && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullThreePoint, 180);
                return;
            }
            if (upRight && !downRight && !downLeft && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullThreePoint, 270);
                return;
            }
            // FullDiagonal covers the two patterns where only opposite corners are present.
            if (upRight && !downRight && downLeft && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullDiagonal, 0);
                return;
            }
            if (!upRight && downRight && !downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullDiagonal, 90);
                return;
            }
        }
        else
        {
            // FullStraight needs three sides plus both diagonals that flank them. For example, up,
            // down and left with downLeft and upLeft gives rotation 90. Each of the four
            // orientations also writes its own pieceRotation value of -2, 1, -1 or 2.
            if (up && !right && down && left && downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullStraight, 90);
                this.pieceRotation = -2;
                return;
            }
            if (!up && right && down && left && downRight && downLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullStraight, 180);
                this.pieceRotation = 1;
                return;
            }
            if (up && right && down && !left && upRight && downRight)
            {
                base.SetBuilderPiece(BuilderPieceType.FullStraight, 270);
                this.pieceRotation = -1;
                return;
            }
            if (up && right && !down && left && upRight && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullStraight, 0);
                this.pieceRotation = 2;
                return;
            }
            // FullCornerStraight and the flipped version below match three sides with exactly one
            // flanking diagonal. The two are mirror cases of the same side set. For example, up,
            // right and down with upRight but not downRight gives FullCornerStraight 90.
            if (up && right && down && !left && upRight && !downRight)
            {
                base.SetBuilderPiece(BuilderPieceType.FullCornerStraight, 90);
                return;
            }
            if (up && right && !down && left && !upRight && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullCornerStraight, 180);
                return;
            }
            if (up && !right && down && left && downLeft && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullCornerStraight, 270);
                return;
            }
            if (!up && right && down && left && downRight && !downLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullCornerStraight, 0);
                return;
            }
            if (up && !right && down && left && !downLeft && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullCornerStraightFlipped, 270);
                return;
            }
            if (!up && right && down && left && !downRight && downLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullCornerStraightFlipped, 0);
                return;
            }
            if (up && right && down && !left && !upRight && downRight)
            {
                base.SetBuilderPiece(BuilderPieceType.FullCornerStraightFlipped, 90);
                return;
            }
            if (up && right && !down && left && upRight && !upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullCornerStraightFlipped, 180);
                return;
            }
            // FullOuterTurn needs two adjacent sides and the diagonal between them. The other
            // diagonals are not checked.
            if (!up && right && down && !left && downRight)
            {
                base.SetBuilderPiece(BuilderPieceType.FullOuterTurn, 0);
                return;
            }
            if (!up && !right && down && left && downLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullOuterTurn, 270);
                return;
            }
            if (up && !right && !down && left && upLeft)
            {
                base.SetBuilderPiece(BuilderPieceType.FullOuterTurn, 180);
                return;
            }
            if (up && right && !down && !left && upRight)
            {
                base.SetBuilderPiece(BuilderPieceType.FullOuterTurn, 90);
                return;
            }
        }
        // These plain pieces catch whatever the diagonal-aware checks above did not match. All
        // four sides with no diagonals give XTurn. Three sides with neither flanking diagonal give
        // the matching TTurn.
        if (up && right && down && left)
        {
            base.SetBuilderPiece(BuilderPieceType.XTurn, 0);
            return;
        }
        if (!up && right && down && left)
        {
            base.SetBuilderPiece(BuilderPieceType.TTurn, 0);
            return;
        }
        if (up && right && !down && left)
        {
            base.SetBuilderPiece(BuilderPieceType.TTurn, 180);
            return;
        }
        if (up && right && down && !left)
        {
            base.SetBuilderPiece(BuilderPieceType.TTurn, 90);
            return;
        }
        if (up && !right && down && left)
        {
            base.SetBuilderPiece(BuilderPieceType.TTurn, 270);
            return;
        }
        // Turn is used for two adjacent sides without the diagonal between them. Up and right with
        // upRight false give Turn 90, while upRight true would have given FullOuterTurn 90 above.
        if (up && right && !down && !left)
        {
            base.SetBuilderPiece(BuilderPieceType.Turn, 90);
            return;
        }
        if (up && !right && !down && left)
        {
            base.SetBuilderPiece(BuilderPieceType.Turn, 180);
            return;
        }
        if (!up && right && down && !left)
        {
            base.SetBuilderPiece(BuilderPieceType.Turn, 0);
            return;
        }
        if (!up && !right && down && left)
        {
            base.SetBuilderPiece(BuilderPieceType.Turn, 270);
            return;
        }
        // Both straight orientations pass rotation 0 to SetBuilderPiece, so pieceRotation is what
        // tells them apart: 0 for up–down and 1 for left–right.
        if (up && !right && down && !left)
        {
            base.SetBuilderPiece(BuilderPieceType.Straight, 0);
            this.pieceRotation = 0;
            return;
        }
        if (!up && right && !down && left)
        {
            base.SetBuilderPiece(BuilderPieceType.Straight, 0);
            this.pieceRotation = 1;
            return;
        }
        // End is used for a single connected side, with the rotation chosen by that side.
        if (up && !right && !down && !left)
        {
            base.SetBuilderPiece(BuilderPieceType.End, 180);
            return;
        }
        if (!up && right && !down && !left)
        {
            base.SetBuilderPiece(BuilderPieceType.End, 90);
            return;
        }
        if (!up && !right && down && !left)
        {
            base.SetBuilderPiece(BuilderPieceType.End, 0);
            return;
        }
        if (!up && !right && !down && left)
        {
            base.SetBuilderPiece(BuilderPieceType.End, 270);
            return;
        }
        // The result is DoubleEnd when no side connects, whatever the diagonal flags are.
        base.SetBuilderPiece(BuilderPieceType.DoubleEnd, 0);
    }
}
