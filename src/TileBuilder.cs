/*
 * Holds plain tile-building state: a position whose z is the floor, neighbour positions, and the
 * chosen piece type and rotation. Derived types must allocate vectorArray and provide
 * isConnectable before GetConnectors runs. Each slot is then tested and a new result array is
 * returned.
 */
using UnityEngine;
using static Enums;

public class TileBuilder
{
	public BuilderPieceType pieceType;
	public int pieceRotation;
	public int rotation;
	public int Floor { get; set; }

	public Vector3 Position { get; set; }

	protected Vector3[] vectorArray;

	protected System.Func<Vector3, bool> isConnectable;

	public TileBuilder(Vector3 position)
	{
		Position = position;
		// The cast truncates, so a z of 2.7 gives floor 2.
		Floor = (int)position.z;
	}

	/// <summary>
	/// Fills only the four straight neighbours: up, right, down, left. The floor is used as z, not
	/// Position.z.
	/// </summary>
	protected void SetStartPositions(float offset)
	{
		vectorArray[0] = new Vector3(Position.x, Position.y + offset, Floor);
		vectorArray[1] = new Vector3(Position.x + offset, Position.y, Floor);
		vectorArray[2] = new Vector3(Position.x, Position.y - offset, Floor);
		vectorArray[3] = new Vector3(Position.x - offset, Position.y, Floor);
	}

	public void SetBuilderPiece(BuilderPieceType pieceType, int rotation)
	{
		this.pieceType = pieceType;
		this.rotation = rotation;
	}

	/// <summary>
	/// Returns a new array of the same length as vectorArray, so extra slots filled by a subclass
	/// are also tested.
	/// </summary>
	public bool[] GetConnectors()
	{
		var connectors = new bool[vectorArray.Length];

		for (int i = 0; i < vectorArray.Length; i++)
		{
			connectors[i] = isConnectable(vectorArray[i]);
		}

		return connectors;
	}
}
