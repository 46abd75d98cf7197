/*
 * Tracks the floor currently in view and tells subscribed objects and the light and environment
 * controllers when it changes. ChangeFloor moves at most one floor per call, while SetFloor jumps
 * with clamping. Both update the underground colour, call ShowHide on every observer and set the
 * sunlight. Observers register through Subscribe and keep the returned IndexWrapper so they can
 * unsubscribe later.
 */
using UnityEngine;

public class FloorManager
{
	public static readonly int MIN_FLOOR = -2;
	public static readonly int MAX_FLOOR = 2;
	/// <summary>
	/// Viewing may go one floor above MAX_FLOOR: ChangeFloor and SetFloor stop at 3, while
	/// IsValidFloor stops at 2.
	/// </summary>
	public static readonly int MAX_VIEWABLE_FLOOR = 3;
	public static readonly float TERMINAL_FLOOR_SHIFT = -0.11f;

	public static int currentFloor = 0;
	public static uint genericCount = 0;
	/// <summary>
	/// Each read returns the counter and then advances it, so two reads in a row give n and then n
	/// + 1.
	/// </summary>
	public static uint GenericCount { get { return genericCount++; } }

	private static readonly DynamicSimpleArray<IMultipleFloorToggler> multipleFloorObservers = new DynamicSimpleArray<IMultipleFloorToggler>(1024);

	public static bool IsMaxViewableFloor { get { return currentFloor == MAX_VIEWABLE_FLOOR; } }
	public static bool allowFloorChange = true;

	public static bool IsValidFloor(int floor)
	{
		return floor >= MIN_FLOOR && floor <= MAX_FLOOR;
	}

	/// <summary>
	/// Any positive direction moves up and zero or a negative direction moves down, by one step at
	/// most. At a limit the floor stays the same but the sunlight is still reapplied; at floor 3
	/// with direction 1, for example, the result stays 3. When allowFloorChange is false nothing
	/// changes and the current floor is returned.
	/// </summary>
	public static int ChangeFloor(int direction)
	{
        if (allowFloorChange)
        {
			if (direction > 0) //Move Up
			{
				if (currentFloor < MAX_VIEWABLE_FLOOR)
				{
					MoveUp();
				}
			}
			else //Move Down
			{
				if (currentFloor > MIN_FLOOR)
				{
					MoveDown();
				}
			}

			Singleton<LightController>.Instance.SetSunLightByFloor(currentFloor);
		}

		return currentFloor;
	}

	public static void SetFloor(int floor)
	{
		currentFloor = Utils.Clamp(floor, MIN_FLOOR, MAX_VIEWABLE_FLOOR);
		UpdateUndergroundColor();
		UpdateSubscribedObjects();
		Singleton<LightController>.Instance.SetSunLightByFloor(currentFloor);
		Singleton<InteractionPanelUI>.Instance.UpdateFloorText();
	}

	private static void MoveUp()
	{
		currentFloor += 1;
		UpdateUndergroundColor();
		UpdateSubscribedObjects();
	}

	private static void MoveDown()
	{
		currentFloor -= 1;
		UpdateUndergroundColor();
		UpdateSubscribedObjects();
	}

	/// <summary>
	/// Floors at or above 0 leave the colour as it was; floor -2 passes a depth of 2.
	/// </summary>
	private static void UpdateUndergroundColor()
	{
		//if we are below 0
		if (currentFloor < 0)
		{
			Singleton<EnvironmentController>.Instance.SetUndergroundColor(Mathf.Abs(currentFloor));
		}
	}


	private static System.Tuple<string, string> previousRemove = new System.Tuple<string, string>("", "");

	public static void UpdateSubscribedObjects()
	{
		for (int i = 0; i < multipleFloorObservers.Length; i++)
		{
			multipleFloorObservers.array[i].ShowHide(currentFloor);
		}
	}

	/// <summary>
	/// The finally block runs after Add has produced the wrapper. It shows or hides the new object
	/// for the current floor only when updateFloor is set and loading has completed.
	/// </summary>
	public static IndexWrapper Subscribe(IMultipleFloorToggler floorObject, bool updateFloor = true)
	{
		try
        {
			return multipleFloorObservers.Add(floorObject);
        }
        finally
        {
			if (updateFloor && SaveLoadGameDataController.loadComplete)
			{
				floorObject.ShowHide(currentFloor);
			}
		}
	}

	public static void UnSubscribe(IndexWrapper indexWrapper)
	{
		multipleFloorObservers.Remove(indexWrapper);
	}

	public static void ClearFloorList()
	{
		multipleFloorObservers.Clear();
	}
}
