/*
 * Searches the building's item arrays for interaction items a person can use. Candidates that pass
 * the filters go into one shared static heap keyed by cost, and the heap's first package is
 * returned with an interaction point taken from its item. Other helpers pick a secure-area exit,
 * usually the closest but sometimes a nearby alternative, and collect the items inside a room or
 * rectangle.
 */
using static Enums;
using System.Collections.Generic;
using UnityEngine;

public class ItemsManager : MonoBehaviour
{
	/// <summary>
	/// Shared by every search method, and each one clears it first. A search started while another
	/// is still using it would therefore wipe that search's candidates.
	/// </summary>
	private static readonly Heap<InteractionItemAndPointPackage> heap = new Heap<InteractionItemAndPointPackage>(64);

	/// <summary>
	/// Scratch state for GetSecureZoneExit, replaced on each call.
	/// </summary>
	private static SecurityAreaExitController[] availableSecureZoneExits;
	private static List<SecurityAreaExitController> allSecureZoneExits;

	/// <summary>
	/// Applies its filters in this order: activation when requested, an exact match on both generic
	/// and specific zone, no owning room unless ownership is ignored, accessibility, cost within
	/// maxRange (0 means unlimited), and free for this person type when a free point is wanted.
	/// Last come matching security, international and terminal area numbers, where a terminal of -1
	/// accepts any terminal. Cost is the 2D distance plus a floor penalty, with the request
	/// position's z taken as its floor.
	/// </summary>
	public static bool TryGetNearestInteractionItems(ItemType itemType, Vector3 requestPosition, PersonType personType, GenericZoneType genericZoneType, SpecificZoneType specificZoneType, string personReferenceID, int personTerminalAreaNumber, int personSecurityAreaNumber, int personInternationalAreaNumber, bool shouldBeActivated, bool fetchOccupiablePoint, bool shouldOccupy, float maxRange, bool ignoreRoomOwnership, out InteractionItemAndPointPackage interactionItemAndPointPackage)
	{
		interactionItemAndPointPackage = null;

        if (!Singleton<BuildingController>.Instance.buildingArrayManager.TryGetItemArrayByType(itemType, out DynamicSimpleArray<PlaceableItem> items))
        {
			return false;
        }

		heap.Clear();

		int remainingCount = 0;
		int itemsCount = items.Length;
		// The scan starts one past a random index and wraps around, visiting each slot once. With
		// 4 items and random index 2, the order is 3, 0, 1, 2, which varies the order in which
		// equal-cost candidates enter the heap.
		int currentIndex = items.GetRandomIndex();
		while (remainingCount < itemsCount)
		{
			remainingCount++;
			currentIndex++;

            if (currentIndex >= itemsCount)
            {
                currentIndex = 0;
            }

            PlaceableItem currentItem = items.array[currentIndex];

			if (currentItem is InteractionItemModel interactionItem)
            {
				if (!shouldBeActivated || interactionItem.isActivated)
                {
					RoomType roomType = interactionItem.currentRoomType;
					GenericZoneType itemGenericZoneType = interactionItem.currentGenericZoneType;
					SpecificZoneType itemSpecificZoneType = interactionItem.currentSpecificZoneType;

					if (itemGenericZoneType == genericZoneType && itemSpecificZoneType == specificZoneType)
                    {
						if(ignoreRoomOwnership || roomType == RoomType.None)
                        {
							// An inaccessible item gets one refresh of its access points and is
							// skipped only if it is still inaccessible afterwards.
							if (!interactionItem.isAccessible)
							{
								interactionItem.UpdateAccessPoints();

								if (!interactionItem.isAccessible)
								{
									continue;
								}
							}

							float fCost = Utils.GetDistance2D(requestPosition, interactionItem.Transform.position) + Utils.GetFloorPenalty((int)requestPosition.z, interactionItem.Floor, 10);

							if (maxRange == 0 || fCost <= maxRange)
							{
								if (!fetchOccupiablePoint || !interactionItem.IsOccupied(personType))
								{
									if (personSecurityAreaNumber == interactionItem.ZoneAreaNumber)
									{
										if (personInternationalAreaNumber == interactionItem.InternationalAreaNumber)
										{
											if (personTerminalAreaNumber == -1 || interactionItem.TerminalNumber == personTerminalAreaNumber)
											{
												// Each passing item is assigned to the out
												// parameter, but the value returned with success is
												// the package removed from the heap below.
												interactionItemAndPointPackage = new InteractionItemAndPointPackage(interactionItem, null) { FCost = fCost };
												heap.Add(interactionItemAndPointPackage);
											}
										}
									}
								}
							}
						}
					}
                }
            }
        }

		if(heap.Count > 0)
        {
			// Only the package taken from the heap asks its item for an interaction point, passing
			// the occupy flags and the person's ID through.
			interactionItemAndPointPackage = heap.RemoveFirst();
			interactionItemAndPointPackage.interactionPoint = interactionItemAndPointPackage.interactionItem.GetRandomAvailableInteractionPoint(personType, fetchOccupiablePoint, shouldOccupy, personReferenceID);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Short form with no zone, room, activation or area-number filters. It requires an item that
	/// is free for this person type and asks for an occupiable point with shouldOccupy set.
	/// </summary>
	public static bool TryGetNearestInteractionItems(ItemType itemType, Vector3 requestPosition, PersonType personType, string personReferenceID, float maxRange, out InteractionItemAndPointPackage interactionItemAndPointPackage)
    {
		interactionItemAndPointPackage = null;

		if (!Singleton<BuildingController>.Instance.buildingArrayManager.TryGetItemArrayByType(itemType, out DynamicSimpleArray<PlaceableItem> items))
		{
			return false;
		}

		heap.Clear();

		int remainingCount = 0;
		int itemsCount = items.Length;
		int currentIndex = items.GetRandomIndex();
		while (remainingCount < itemsCount)
		{
			remainingCount++;
			currentIndex++;

			if (currentIndex >= itemsCount)
			{
				currentIndex = 0;
			}

			PlaceableItem currentItem = items.array[currentIndex];

			if (currentItem is InteractionItemModel interactionItem)
			{
				if (!interactionItem.isAccessible)
				{
					interactionItem.UpdateAccessPoints();

					if (!interactionItem.isAccessible)
					{
						continue;
					}
				}

				if (!interactionItem.IsOccupied(personType))
				{
					float fCost = Utils.GetDistance2D(requestPosition, interactionItem.Transform.position) + Utils.GetFloorPenalty((int)requestPosition.z, interactionItem.Floor, 10);

					if (maxRange == 0 || fCost <= maxRange)
					{
						interactionItemAndPointPackage = new InteractionItemAndPointPackage(interactionItem, null) { FCost = fCost };
						heap.Add(interactionItemAndPointPackage);
					}
				}
			}
		}

		if (heap.Count > 0)
		{
			interactionItemAndPointPackage = heap.RemoveFirst();
			interactionItemAndPointPackage.interactionPoint = interactionItemAndPointPackage.interactionItem.GetRandomAvailableInteractionPoint(personType, true, true, personReferenceID);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Restricts the search to one floor and to a room rectangle whose start is the top-left
	/// corner: x runs from start to end and y from end up to start. Start (0, 10) and end (10, 0)
	/// therefore accept an item at (5, 5). Escalator conveyor belts are skipped, and cost is the
	/// plain 2D distance because the floor already matches.
	/// </summary>
	public static bool TryGetNearestAvailableRoomItem(ItemType itemType, Vector3 referencePosition, Vector2 roomStartPos, Vector2 roomEndPos, PersonType personType, string personReferenceID, bool fetchOccupiablePoint, bool shouldOccupy, bool shouldBeActivated, int floor, out InteractionItemAndPointPackage interactionItemAndPointPackage)
	{
		interactionItemAndPointPackage = null;

		if (!Singleton<BuildingController>.Instance.buildingArrayManager.TryGetItemArrayByType(itemType, out DynamicSimpleArray<PlaceableItem> items))
		{
			return false;
		}

		heap.Clear();

		for (int i = 0; i < items.Length; i++)
		{
			if (items.array[i] is InteractionItemModel interactionItem)
			{
				if (!shouldBeActivated || interactionItem.isActivated)
				{
					if(itemType == ItemType.ConveyorBelt)
                    {
						ConveyorBeltModel model = interactionItem as ConveyorBeltModel;

						if(model != null && model.ConveyorBeltNode.conveyorBeltNodeType == ConveyorBeltNodeType.Escalator)
                        {
							continue;
                        }
					}

					Vector2 itemFloorPosition = interactionItem.Transform.position;

					//If floor matches
					if (interactionItem.Floor == floor)
					{
						//If item is within room boundaries
						if (!(itemFloorPosition.x < roomStartPos.x || itemFloorPosition.x > roomEndPos.x || itemFloorPosition.y < roomEndPos.y || itemFloorPosition.y > roomStartPos.y))
						{
							//If we should NOT fetch occupiable point and item is not occupied OR we SHOULD fetch an occupiable point then proceed to next object
							if (!fetchOccupiablePoint || !interactionItem.IsOccupied(personType))
							{
								// Accessibility is checked after occupancy here. When a free point
								// is wanted, an occupied item is skipped without refreshing its
								// access points.
								if (!interactionItem.isAccessible)
								{
									interactionItem.UpdateAccessPoints();

									if (!interactionItem.isAccessible)
									{
										continue;
									}
								}

								float fCost = Utils.GetDistance2D(referencePosition, itemFloorPosition);

								interactionItemAndPointPackage = new InteractionItemAndPointPackage(interactionItem, null) { FCost = fCost };
								heap.Add(interactionItemAndPointPackage);
							}
						}
					}
				}
			}
		}

		if (heap.Count > 0)
		{
			interactionItemAndPointPackage = heap.RemoveFirst();
			interactionItemAndPointPackage.interactionPoint = interactionItemAndPointPackage.interactionItem.GetRandomAvailableInteractionPoint(personType, fetchOccupiablePoint, shouldOccupy, personReferenceID);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Finds an exit from the person's secure area, skipping exits in the failed set; guests do not
	/// use exits in a staff zone.
	/// </summary>
	public static SecurityAreaExitController GetSecureZoneExit(PersonType personType, Vector3 personPosition, HashSet<byte[]> failedSecureZoneExitReferenceIDs)
	{
		allSecureZoneExits = ZoneAreaManager.GetItemsInSameArea<SecurityAreaExitController>(ItemType.SecureAreaExit, personPosition, false, false);
		// Filled at the same index as in allSecureZoneExits, so slots for rejected exits stay null
		// and fail the type check further down.
		availableSecureZoneExits = new SecurityAreaExitController[allSecureZoneExits.Count];

		SecurityAreaExitController closestSecurityController = null;
		float lowestDistance = float.MaxValue;
		// The failed set uses default array equality, so an exit matches only when its
		// ReferenceBytes is the very same array instance held in the set.
		bool containsFailedSecureZoneExitReferenceIDs = failedSecureZoneExitReferenceIDs.Count > 0;

		int remainingIndex = 0;
		int count = allSecureZoneExits.Count;
		int index = Utils.RandomIndexInCollection(allSecureZoneExits);

		while (remainingIndex < count)
		{
			remainingIndex++;
			index++;

			if(index >= count)
            {
				index = 0;
            }

			if (allSecureZoneExits[index] is SecurityAreaExitController securityController && securityController.IsAvailable())
			{
				if (securityController.currentSpecificZoneType != SpecificZoneType.StaffZone || personType == PersonType.Employee)
				{
					if (!containsFailedSecureZoneExitReferenceIDs || !failedSecureZoneExitReferenceIDs.Contains(securityController.ReferenceBytes))
					{
						// The floor penalty argument is 50 here, compared with 10 in the item
						// searches.
						float distanceFCost = Utils.GetDistance2D(securityController.Position, personPosition) + Utils.GetFloorPenalty((int)personPosition.z, securityController.Floor, 50);

						// The strict comparison keeps the first exit seen among equal costs, so
						// the random start decides ties.
						if (distanceFCost < lowestDistance)
						{
							lowestDistance = distanceFCost;
							closestSecurityController = securityController;
						}

						availableSecureZoneExits[index] = securityController;
					}
				}
			}
		}

		if (closestSecurityController != null)
		{
			// With a 75% chance, another available exit may replace the closest one. Each
			// candidate draws a threshold between a lower bound in 0–10 and an upper bound in
			// 20–30, and the first one in array order whose distance to the closest exit plus
			// floor penalty falls under its threshold is returned. An exit 15 units from the
			// closest with no floor penalty, for example, qualifies only when its draw exceeds 15.
			if (Utils.ChanceOccured(0.75f))
            {
				Vector3 closestPosition = closestSecurityController.Position;
				float randomLowerBoundary = Utils.RandomRangeF(0f, 10f);
				float randomUpperBoundary = Utils.RandomRangeF(20f, 30f);

				for (int i = 0; i < availableSecureZoneExits.Length; i++)
				{
					if (availableSecureZoneExits[i] is SecurityAreaExitController securityExitController && securityExitController != closestSecurityController)
					{
						if (Utils.GetDistance2D(securityExitController.Position, closestPosition) + Utils.GetFloorPenalty((int)personPosition.z, securityExitController.Floor, 50) < Utils.RandomRangeF(randomLowerBoundary, randomUpperBoundary))
                        {
							return securityExitController;
                        }
					}
				}
            }
		}

		// Null when no exit passed the filters.
		return closestSecurityController;
	}

	/// <summary>
	/// Runs the room filter once per item type and joins the results in itemTypes order.
	/// </summary>
	public static List<T> GetListOfRoomItems<T>(PlaceableRoom room, bool shouldBeActivated, params ItemType[] itemTypes) where T : PlaceableItem
    {
		List<T> itemList = new List<T>();

		for (int i = 0; i < itemTypes.Length; i++)
		{
			itemList.AddRange(GetListOfItemsWithinRoom<T>(Singleton<BuildingController>.Instance.buildingArrayManager.GetItemArrayByType(itemTypes[i]), shouldBeActivated, room));
		}

		return itemList;
    }

	public static List<T> GetListOfRoomItems<T>(ItemType itemType, bool shouldBeActivated, PlaceableRoom room) where T : PlaceableItem
	{
		return GetListOfItemsWithinRoom<T>(Singleton<BuildingController>.Instance.buildingArrayManager.GetItemArrayByType(itemType), shouldBeActivated, room);
	}

	/// <summary>
	/// Bounds are inclusive and use the room's top-left start and bottom-right end, as in
	/// TryGetNearestAvailableRoomItem, but they are tested against FloorPosition.
	/// </summary>
	private static List<T> GetListOfItemsWithinRoom<T>(DynamicSimpleArray<PlaceableItem> items, bool shouldBeActivated, PlaceableRoom room) where T : PlaceableItem
    {
		List<T> itemList = new List<T>();

		for (int i = 0; i < items.Length; i++)
		{
            PlaceableItem item = items.array[i];

			if (!shouldBeActivated || item.isActivated)
			{
				if (item.Floor == room.Floor)
				{
					Vector2 itemFloorPosition = item.FloorPosition;

					if (itemFloorPosition.x >= room.roomStartPos.x && itemFloorPosition.x <= room.roomEndPos.x && itemFloorPosition.y >= room.roomEndPos.y && itemFloorPosition.y <= room.roomStartPos.y)
					{
						itemList.Add(item as T);
					}
				}
			}
		}

		return itemList;
	}

	/// <summary>
	/// Here startPos is the lower-left corner and endPos the upper-right corner, both inclusive:
	/// start (0, 0) and end (10, 10) accept an item at (10, 4). Returns null when the item type has
	/// no array, but an empty list when the array exists and nothing matches.
	/// </summary>
	public static List<T> GetListOfItemsInsidePosition<T>(ItemType itemType, bool shouldBeActivated, Vector2 startPos, Vector2 endPos, int floor) where T : PlaceableItem
	{
		List<T> itemList = new List<T>();

		if (Singleton<BuildingController>.Instance.buildingArrayManager.TryGetItemArrayByType(itemType, out DynamicSimpleArray<PlaceableItem> items))
		{
			for (int i = 0; i < items.Length; i++)
			{
                PlaceableItem item = items.array[i];

				//If should be activated and item is not activated then proceed to next object
				if (!shouldBeActivated || item.isActivated)
				{
					//If floor matches
					if (item.Floor == floor)
					{
						Vector2 itemFloorPosition = item.Position;

						//If item is within room boundaries
						if (!(itemFloorPosition.x < startPos.x || itemFloorPosition.x > endPos.x || itemFloorPosition.y < startPos.y || itemFloorPosition.y > endPos.y))
						{
							itemList.Add(item as T);
						}
					}
				}
			}

			return itemList;
		}

		return null;
	}
}
