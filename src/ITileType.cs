/*
 * Exposes an object's tile type.
 */
using static Enums;

public interface ITileType
{
    TileType TileType { get; }
}
