/*
 * Decides whether a transition object may be placed, running the checks in order: a transition
 * count limit, a landing area upstairs that is free of items and structures and fully floored, and
 * a footprint that lies entirely inside or entirely outside the secure zone. The first failing
 * check writes a localized message into helperText and returns false. On success helperText is
 * left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransitionObjectIsLegal
{
    public static bool IsLegalPosition(Vector3[] positionArray, ref string helperText, Transform[] upperBorder, int escalatorFloor, string objectName)
    {
        //Start by checking if the location is legal
        if (GenericAreaManager.GetTransitionItemCount(positionArray[0]) > 30 && !GameSettingManager.OverrideTransitionCount)
        {
            // Reached when more than 30 transition items are counted for positionArray[0] and the
            // override setting is off.
            helperText = LocalizationManager.GetLocalizedValue("generic.key.too-many-transition");
            return false;
        }

        // Cells between the two upper border markers on escalatorFloor; each must be free of items
        // and structures and hold a Floor tile.
        Vector3[] upperPoints = Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, escalatorFloor);
        bool isLegal = true;

        //Check for objects in the upper traffic margin
        List<PlaceableObject> buildingsOnPositions = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(upperPoints);

        for (int i = 0; i < buildingsOnPositions.Count; i++)
        {
            if (buildingsOnPositions[i] is PlaceableItem || buildingsOnPositions[i] is PlaceableStructure)
            {
                isLegal = false;
                helperText = LocalizationManager.GetLocalizedValue("Escalator.cs.key.clear-above");
                break;
            }
        }

        //Check if there is floor upstairs
        int floorCheck = 0;
        if (isLegal)
        {
            for (int i = 0; i < upperPoints.Length; i++)
            {
                if (Singleton<TiledObjectsManager>.Instance.ContainsTileable(upperPoints[i], Enums.TileType.Floor))
                {
                    floorCheck++;
                }
            }
        }
        else
        {
            return false;
        }

        // Example: 6 upper points with only 5 Floor tiles fail here.
        if (floorCheck != upperPoints.Length)
        {
            helperText = LocalizationManager.GetLocalizedValue("Escalator.cs.key.under-terminal");
            return false;
        }

        //Check if there are traffic violations (going from one zone to another)
        int secureZoneCheck = 0;
        // Lower footprint and upper points are counted together as one set.
        List<GridReference> grs = new List<GridReference>(SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions(positionArray));
        grs.AddRange(SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions(upperPoints));
        for (int i = 0; i < grs.Count; i++)
        {
            // A null grid reference counts as outside the secure zone. With 8 references, 0 or 8
            // secure pass, and any count in between fails.
            if (grs[i]?.personNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
            {
                secureZoneCheck++;
            }
        }

        if (secureZoneCheck != 0 && secureZoneCheck != grs.Count)
        {
            helperText = LocalizationManager.GetLocalizedValueVariables("Escalator.cs.key.cross-zones", new string[] { objectName });
            return false;
        }

        return true;
    }
}
