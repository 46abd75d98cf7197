/*
 * Saves a terminal as columns of integer x with their y values, and rebuilds it by looking each
 * point up in the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nodes;
using UnityEngine;

[Serializable]
public class TerminalData
{
    public int nbr;
    public List<XRow> xRow;

    public TerminalData(TerminalArea area)
    {
        nbr = area.nbr;

        Dictionary<int, XRow> allXNodes = new Dictionary<int, XRow>();

        for (int i = 0; i < area.nodes.Length; i++)
        {
            // Coordinates are cast to int, which truncates toward zero, so 3.7 is stored as 3.
            // Nodes sharing an x are gathered into one row.
            int x = (int)area.nodes.array[i].worldPosition.x;
            int y = (int)area.nodes.array[i].worldPosition.y;
            
            if (allXNodes.TryGetValue(x, out _))
            {
                allXNodes[x].y.Add(y);
            }
            else
            {
                allXNodes.Add(x, new XRow(x, y));
            }
        }

        xRow = allXNodes.Values.ToList();
    }

    #region Complex builds
    public TerminalArea GetTerminalArea()
    {
        TerminalArea area = new TerminalArea(nbr);
    
        for (int i = 0; i < xRow.Count; i++)
        {
            int x = xRow[i].x;
            
            for (int j = 0; j < xRow[i].y.Count; j++)
            {
                int y = xRow[i].y[j];
                
                // Points with no node at load time are skipped rather than failing. The new
                // TerminalArea subscribes itself to FloorManager in its constructor.
                if (GridManager.TryGetPersonNodeFromPosition(new Vector3(x, y, 0), out PersonNode node, true))
                {
                    area.Add(node);
                }
            }
        }

        return area;
    } 

    [Serializable]
    public class XRow
    {
        public int x;
        public List<int> y;
        
        public XRow (int x, int y)
        {
            this.x = x;
            this.y = new List<int> { y };
        }
    }
    #endregion
}
