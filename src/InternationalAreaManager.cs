/*
 * Sets the shared area manager's callbacks so that nodes group by international zone, with the
 * number stored in internationalZoneAreaNbr. It also turns on allowTransitionAreas, which the
 * other managers here leave unset.
 */
using Nodes;

public class InternationalAreaManager : AreaManager<InternationalArea>
{
    public static void InitializeInternationalAreaManager()
    {
        nodesCompatible = NodesCompatible;
        getAreaNbr = GetAreaNbr;
        setAreaNbr = SetAreaNbr;
        isCorrectType = IsCorrectType;

        allowTransitionAreas = true;
    }

    private static bool NodesCompatible (PersonNode currentNode, PersonNode neighbourNode)
    {
        // Any two international-zone nodes are compatible; no generic zone type is compared.
        return IsCorrectType(currentNode) && IsCorrectType(neighbourNode);
    }

    private static bool IsCorrectType (PersonNode node)
    {
        return node.SpecificZoneType == Enums.SpecificZoneType.InternationalZone;
    }

    private static int GetAreaNbr (PersonNode currentNode)
    {
        return currentNode.internationalZoneAreaNbr;
    }

    private static void SetAreaNbr (PersonNode currentNode, int areaNbr)
    {
        currentNode.internationalZoneAreaNbr = areaNbr;
    }
}
