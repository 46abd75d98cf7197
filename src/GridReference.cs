/*
 * Holds the data for one cell of the person navigation grid: a PersonNode at the cell position
 * plus a list of references to placed objects that cover the cell. Objects add or remove their
 * byte ID references. UpdateWalkableStatus and UpdateZone then rebuild the node's walkability and
 * zone types by looking up each referenced object and its boundaries at this position. The
 * Information struct resolves an ID to its placed object through BuildingController on every read.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using static Enums;
using Nodes;
using System.Collections.Generic;

public class GridReference
{
	public Vector3 Position { get { return personNode.worldPosition; } }

	public DynamicArray<Information> information;
	public PersonNode personNode;

	public GridReference(Vector3 position)
	{
		personNode = new PersonNode { worldPosition = position };
	}

	/// <summary>
	/// InstantiateList has to run first so that Clear has a list to clear when the reference was
	/// created without one.
	/// </summary>
	public void ResetGridReference()
    {
		InstantiateList();
		personNode.Reset();
        information.Clear();
	}

	public void InstantiateList()
    {
        if(information == null)
        {
			information = new DynamicArray<Information>(1, true);
        }
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void AddToInformation(byte[] referenceID, int penalty = 0)
    {
		InstantiateList();

		// A penalty of 0 or less leaves the node's movement penalty unchanged. Any positive value
		// replaces it, even a lower one.
		if (penalty > 0)
        {
			personNode.MovementPenalty = penalty;
        }

		// Duplicates are detected by array reference, so a different array holding the same bytes
		// is added as a new entry.
		bool informationAlreadyExist = false;
        for (int i = 0; i < information.Length; i++)
        {
			if(information.array[i].referenceIDBytes == referenceID)
            {
				informationAlreadyExist = true;
				break;
            }
        }

        if (!informationAlreadyExist)
        {
            information.Add(new Information { referenceIDBytes = referenceID });
        }
    }

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void RemoveFromInformation(byte[] referenceID)
    {
		InstantiateList();

        for (int i = 0; i < information.Length; i++)
        {
			if(information.array[i].referenceIDBytes == referenceID)
            {
				information.Remove(information.array[i]);
				return;
            }
        }
    }

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void UpdateWalkableStatus()
    {
		// The node starts walkable and becomes unwalkable at the first built object whose boundary
		// at this position lies on the unwalkable layer. With no information list, it stays
		// walkable.
		personNode.IsWalkable = true;

		if(information == null)
        {
			return;
        }

        for (int i = 0; i < information.Length; i++)
        {
            PlaceableObject placementObject = information.array[i].CategoryObj;

			if(placementObject == null)
            {
				continue;
            }

			DynamicArray<Boundary> boundaries = placementObject.boundary.GetAllPersonGridAtPos(Position);

			for (int j = 0; j < boundaries.Length; j++)
            {
				Boundary currentBoundary = boundaries.array[j];

				if(currentBoundary != null && currentBoundary.gameObject != null)
                {
					if(placementObject.isBuilt && currentBoundary.Layer == GridManager.UnWalkableLayer)
                    {
						personNode.IsWalkable = false;
						return;
                    }
                }
            }
        }
    }

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void UpdateZone()
    {
		InstantiateList();

        // Zone types are only raised here, never reset. Across entries, SecureZone always wins,
        // OpenZone replaces anything except SecureZone, and RestrictedZone replaces only
        // GlobalZone.
        for (int i = 0; i < information.Length; i++)
        {
            PlaceableObject placementObject = information.array[i].CategoryObj;

			if(placementObject == null)
            {
				continue;
            }

            DynamicArray<Boundary> boundaries = placementObject.boundary.GetAllPersonGridAtPos(Position);

            for (int j = 0; j < boundaries.Length; j++)
            {
                Boundary currentBoundary = boundaries.array[j];

                if (currentBoundary != null && currentBoundary.gameObject != null)
                {
					//Generic, higher priority equals no overwriting
					if (currentBoundary.gameObject.CompareTag("SecureZone"))
                    {
						personNode.GenericZoneType = GenericZoneType.SecureZone;
                    }
					else if(currentBoundary.gameObject.CompareTag("OpenZone"))
                    {
						if(personNode.GenericZoneType != GenericZoneType.SecureZone)
                        {
							personNode.GenericZoneType = GenericZoneType.OpenZone;
						}
					}
					else if(currentBoundary.gameObject.CompareTag("RestrictedZone"))
                    {
						if(personNode.GenericZoneType == GenericZoneType.GlobalZone)
                        {
							personNode.GenericZoneType = GenericZoneType.RestrictedZone;
						}
					}

					//Specific
					if (currentBoundary.gameObject.CompareTag("StaffZone"))
                    {
						personNode.SpecificZoneType = SpecificZoneType.StaffZone;
                    }
					else if (currentBoundary.gameObject.CompareTag("InternationalZone"))
                    {
						if(personNode.GenericZoneType == GenericZoneType.SecureZone)
                        {
							personNode.SpecificZoneType = SpecificZoneType.InternationalZone;
						}
						else
                        {
							personNode.SpecificZoneType = SpecificZoneType.None;
                        }
                    }
                }
            }
        }
	}
}

public struct Information : System.IComparable<Information>
{
	/// <summary>
	/// Each read asks BuildingController for the object with this ID. Callers treat a null result
	/// as no object.
	/// </summary>
	public PlaceableObject CategoryObj { get { return Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(referenceIDBytes); } }
	public byte[] referenceIDBytes;

	public int CompareTo(Information other)
	{
		for (int i = 0; i < other.referenceIDBytes.Length; i++)
		{
			if(other.referenceIDBytes[i] != referenceIDBytes[i])
            {
				return -1;
            }
		}

		return 0;
	}
}
