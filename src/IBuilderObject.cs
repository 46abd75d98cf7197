/*
 * Sets a builder piece type and rotation, and refreshes the piece on request.
 */
using static Enums;

public interface IBuilderObject
{
    void SetBuilderPiece(BuilderPieceType _pieceType, int rotation);
    void UpdatePiece();
}
