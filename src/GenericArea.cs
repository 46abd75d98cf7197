/*
 * Holds the nodes of one generic-zone area and reports its floor from the first node, or 0 when it
 * has none.
 */
using System.Collections.Generic;

[System.Serializable]
public class GenericArea : Area, IFloor
{
    public int Floor
    {
        get
        {
            if (nodes.Length > 0)
            {
                return nodes.array[0].Floor;
            }

            return 0;
        }

        set { }
    }

    public GenericArea(int nbr) : base(nbr)
    {
    }

    private static System.Tuple<string, string> previousRemove = new System.Tuple<string, string>("", "");
    /// <summary>
    /// Duplicates are skipped through nodesSet, and the index returned by nodes.Add is kept in
    /// genericIndex so RemoveNode can drop the node by index.
    /// </summary>
    public override void Add(Nodes.PersonNode node)
    {
        if (!nodesSet.Contains(node))
        {
            node.genericIndex = nodes.Add(node);
            nodesSet.Add(node);
            node.areaNbr = nbr;
        }
    }

    public override bool RemoveNode(Nodes.PersonNode node)
    {
        if (nodesSet.Contains(node))
        {
            nodes.Remove(node.genericIndex);
            nodesSet.Remove(node);
            return true;
        }

        return false;
    }
}
