/*
 * Sets the shared area manager's callbacks so that nodes group by terminal, using isPartOfTerminal
 * for membership and TerminalNbr as the area number.
 */
using Nodes;
using UnityEngine;
using UnityEngine.Events;

public class TerminalAreaManager : AreaManager<TerminalArea>
{
    public static void InitializeTerminalManager()
    {
        nodesCompatible = NodesCompatible;
        getAreaNbr = GetAreaNbr;
        setAreaNbr = SetAreaNbr;
        isCorrectType = IsCorrectType;
    }

    private static bool NodesCompatible(PersonNode currentNode, PersonNode neighbourNode)
    {
        return IsCorrectType(currentNode) && IsCorrectType(neighbourNode);
    }

    private static bool IsCorrectType(PersonNode node)
    {
        return node.isPartOfTerminal;
    }

    private static void SetAreaNbr(PersonNode currentNode, int terminalNbr)
    {
        currentNode.TerminalNbr = terminalNbr;
    }

    private static int GetAreaNbr(PersonNode currentNode)
    {
        return currentNode.TerminalNbr;
    }

    /// <summary>
    /// True only when the matching terminal holds at least two transit structures. One structure,
    /// or no terminal with that number, gives false.
    /// </summary>
    public static bool DoesTerminalHaveTransitStructures(int terminalNbr)
    {
        for (int i = 0; i < areasList.Count; i++)
        {
            if (areasList[i].nbr == terminalNbr)
            {
                return areasList[i].GetCount<TransitStructureController>() > 1;
            }
        }

        return false;
    }
}
