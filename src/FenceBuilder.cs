/*
 * Picks a fence tile's shape and rotation from which of its four neighbours connect. The
 * constructor prepares four neighbour positions and reads from TileBuilderManager whether fences
 * connect. UpdatePiece then maps the front, right, back and left flags from GetConnectors onto the
 * Builder piece types.
 */
using UnityEngine;


public class FenceBuilder : TileBuilder, IBuilderObject, IPosition
{
    public FenceBuilder(Vector3 position) : base(position)
    {
        // Four slots, matching the four connector flags read in UpdatePiece.
        vectorArray = new Vector3[4];
        SetStartPositions(1f);
        isConnectable = Singleton<TileBuilderManager>.Instance.ContainsFence;
    }

    /// <summary>
    /// Covers all sixteen flag combinations. All four sides give XTurn, three give a TTurn, two
    /// adjacent sides give a Turn, two opposite sides a Straight and one side an End. The final
    /// else is reached only with no connections and gives DoubleEnd. pieceRotation starts at 0 and
    /// is set to -1 for T pieces missing right or left, and to 1 for a left-right straight.
    /// </summary>
    public void UpdatePiece()
    {
        // Entries 0 to 3 are read as front, right, back and left.
        bool[] con = GetConnectors();
        bool f = con[0];
        bool r = con[1];
        bool b = con[2];
        bool l = con[3];
        
        pieceRotation = 0;
        if (f && r && b && l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.XTurn, 0);
        }
        else if (f == false && r && b && l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.TTurn, 0);
            pieceRotation = 0;
        }
        else if (f && r && b == false && l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.TTurn, 180);
            pieceRotation = 0;
        }
        else if (f && r && b && l == false)
        {
            SetBuilderPiece(Enums.BuilderPieceType.TTurn, 90);
            pieceRotation = -1;
        }
        else if (f && r == false && b && l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.TTurn, 270);
            pieceRotation = -1;
        }
        else if (f && r && !b && !l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Turn, 90);
        }
        else if (f && r == false && b == false && l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Turn, 180);
        }
        else if (f == false && r && b && l == false)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Turn, 0);
        }
        else if (f == false && r == false && b && l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Turn, 270);
        }
        else if (f && r == false && b && l == false)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Straight, 0);
            pieceRotation = 0;
        }
        else if (f == false && r && b == false && l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.Straight, 0);
            pieceRotation = 1;
        }
        else if (f && r == false && b == false && l == false)
        {
            SetBuilderPiece(Enums.BuilderPieceType.End, 180);
        }
        else if (f == false && r && b == false && l == false)
        {
            SetBuilderPiece(Enums.BuilderPieceType.End, 90);
        }
        else if (f == false && r == false && b && l == false)
        {
            SetBuilderPiece(Enums.BuilderPieceType.End, 0);
        }
        else if (f == false && r == false && b == false && l)
        {
            SetBuilderPiece(Enums.BuilderPieceType.End, 270);
        }
        else
        {
            SetBuilderPiece(Enums.BuilderPieceType.DoubleEnd, 0);
        }
    }
}
