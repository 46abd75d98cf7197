/*
 * Groups path nodes into a numbered area, held both as an indexed array and as a hash set for fast
 * membership checks. The base class only reads these collections: Add and RemoveNode do nothing
 * here, so derived area types decide how nodes are stored. MergeInAreas pulls other areas' nodes
 * in through Add and then hands each of those areas to AreaManager<T> for removal. Equality uses
 * only the area number.
 */
using Nodes;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Area : System.IEquatable<Area>, System.IComparable<Area>
{
    public enum AreaType
    {
        Zone, Terminal
    }

    /// <summary>
    /// Area number and the sole key for Equals; it also appears in ToString, so prefix "Area" with
    /// nbr 3 gives "Area 3".
    /// </summary>
    public int nbr = 0;
    public DynamicSimpleArray<PersonNode> nodes = new DynamicSimpleArray<PersonNode>(32);
    /// <summary>
    /// Set copy of the nodes, used by ContainsNode. Nothing in this class keeps it in step with
    /// nodes, so Size and SizeSet can differ.
    /// </summary>
    public HashSet<PersonNode> nodesSet = new HashSet<PersonNode>();

    public int Size { get { return nodes.Length; } }
    public int SizeSet { get { return nodesSet.Count; } }
    public virtual string AreaPrefix { get { return "Area"; } }

    public Area(int nbr)
    {
        this.nbr = nbr;
    }

    public void AddRange(DynamicSimpleArray<PersonNode> nodes)
	{
        for (int i = 0; i < nodes.Length; i++)
        {
            Add(nodes.array[i]);
        }
    }

    public void AddRange(List<PersonNode> nodes)
	{
		for (int i = 0; i < nodes.Count; i++)
		{
			Add(nodes[i]);
		}
	}

    public virtual void Add(PersonNode node)
    {
    }

	/// <summary>
	/// Each area's nodes are added before that area is passed to AreaManager&lt;T&gt;.RemoveArea,
	/// along with callOnAreaRemove.
	/// </summary>
	public virtual void MergeInAreas<T>(List<T> areas, bool callOnAreaRemove = true) where T : Area
    {
		for (int i = 0; i < areas.Count; i++)
		{
			AddRange(areas[i].nodes);
			AreaManager<T>.RemoveArea(areas[i], callOnAreaRemove);
		}
    }

    public bool ContainsNode(PersonNode node)
    {
        return nodesSet.Contains(node);
    }

    public virtual bool RemoveNode(PersonNode node)
    {
        return false;
    }

    public virtual void OnAreaRemove()
    {
    }

    public virtual void ClearAllObjects()
    {
    }

    /// <summary>
    /// Scans only nodes on the given floor and stops at the first one closer than 10 units, so the
    /// result is not always the very nearest. If no node is on that floor, the first node in the
    /// array is returned. Only an empty area returns null.
    /// </summary>
    public PersonNode GetNearestNode(Vector2 startPos, int floor)
    {
		if(nodes.Length <= 0)
        {
			return null;
        }

        PersonNode closest = nodes.array[0];
        float distance = float.MaxValue;
        for (int i = 0; i < nodes.Length; i++)
        {
            if (floor == nodes.array[i].Floor)
            {
                float distanceToNode = Utils.GetDistance2D(nodes.array[i].worldPosition, startPos);

                if (distanceToNode < distance)
                {
                    distance = distanceToNode;
                    closest = nodes.array[i];

                    //If smaller than reference, stop looping
                    if (distanceToNode < 10)
                    {
                        break;
                    }
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Midpoint of the nodes' bounding box: x values 2 and 8 with y values 1 and 5 give (5, 3).
    /// </summary>
    public Vector2 GetAreaCenter()
    {
        float xMax = 0;
        float yMax = 0;
        float xMin = float.MaxValue;
        float yMin = float.MaxValue;

        for (int i = 0; i < nodes.Length; i++)
        {
            Vector2 point = nodes.array[i].worldPosition;

            if (point.x > xMax)
            {
                xMax = point.x;
            }

            if (point.y > yMax)
            {
                yMax = point.y;
            }

            if (point.x < xMin)
            {
                xMin = point.x;
            }

            if (point.y < yMin)
            {
                yMin = point.y;
            }
        }

        return new Vector2(Mathf.Lerp(xMin, xMax, 0.5f), Mathf.Lerp(yMin, yMax, 0.5f));
    }

	public bool Equals(Area other)
	{
        return other == null ? false : nbr == other.nbr;
	}

	public int CompareTo(Area other)
	{
        if(other.nbr != nbr)
        {
			return 1;
		}

		return 0;
	}

	public override string ToString()
	{
		return AreaPrefix + " " + nbr.ToString();
	}
}
