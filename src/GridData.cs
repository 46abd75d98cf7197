/*
 * Named byte codes for grid cell contents, each with a display name: Empty 0, Terminal 1, Terminal
 * Wall 2 and Side Walk 100.
 */
using UnityEngine;

public class GridData : ByteEnumeration
{
	public GridData(byte id, string name) : base(id, name)
	{
	}

	public static GridData Empty = new GridData(0, nameof(Empty));
	public static GridData Terminal = new GridData(1, "Terminal");
	public static GridData TerminalWall = new GridData(2, "Terminal Wall");
	public static GridData SideWalk = new GridData(100, "Side Walk");
}
