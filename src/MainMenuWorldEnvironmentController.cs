/*
 * Sets up the main menu backdrop. In Awake it publishes itself as Instance, applies the saved
 * resolution, window mode and cursor, finds the Sky, Clouds and Aircraft children, and keeps only
 * the aircraft whose availability roll succeeds. Start then stretches the sky to the camera,
 * colors it by local time of day and spawns the clouds, which read colors and the spawn offset
 * back through Instance. Aircraft stay idle until LaunchAircraftSimulation or
 * LaunchAircraftFormationSimulation is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuWorldEnvironmentController : MonoBehaviour
{
    public static MainMenuWorldEnvironmentController Instance;

    private SpriteRenderer sky;
    [Header("Sky")]
    public Color skyMorningColor;
    public Color skyDayColor;
    public Color skyDawnColor;
    public Color skyNightColor;
    public float environmentAreaSpawnOffset;

    [Header("Cloud")]
    public int circaNbrOfClouds;
    public GameObject cloudPrefab;
    private Transform cloudFolder;
    public Sprite[] cloudSprites;
    public Color regularCloudColor;
    public Color slightlyTransparentCloudColor;
    public Color veryTransparentCloudColor;

    [Header("Aircraft")]
    private List<MainMenuWorldAircraftController> availableAircrafts;

    private void Awake()
    {
        Instance = this;

        // This overrides any Inspector value. Clouds read this offset in their own Awake.
        environmentAreaSpawnOffset = 100;
        // The third argument is fullscreen, hence the negated windowed setting.
        Screen.SetResolution(GameSettingManager.ScreenResolution.width, GameSettingManager.ScreenResolution.height, !GameSettingManager.WindowedMode);
        Cursor.SetCursor(DataPlaceholder.Instance.normalCursors[(int)GameSettingManager.CursorColorIndex], Vector2.zero, CursorMode.Auto);

        sky = transform.Find("Sky").GetComponent<SpriteRenderer>();
        cloudFolder = transform.Find("Clouds").transform;

        availableAircrafts = new List<MainMenuWorldAircraftController>();
        Transform aircraftFolder = transform.Find("Aircraft");
        for (int i = 0; i < aircraftFolder.childCount; i++)
        {
            MainMenuWorldAircraftController loadedAircraft = aircraftFolder.GetChild(i).GetComponent<MainMenuWorldAircraftController>();
            // Availability is rolled once here, so an aircraft that fails is never launched in
            // this scene.
            if (loadedAircraft.IsAvailable())
                availableAircrafts.Add(loadedAircraft);
        }
    }

    private void Start()
    {
        Utils.AdjustTransformSizeToMatchCamera(sky.transform);
        SetSkyColor();
        SpawnClouds();
    }


    private void SetSkyColor()
    {
        switch (Utils.GetDayStateFromDateTime(DateTime.Now))
        {
            case Enums.DayState.Morning:
                sky.color = skyMorningColor;
                break;
            case Enums.DayState.Noon:
                sky.color = skyDayColor;
                break;
            case Enums.DayState.Evening:
                // Evening maps to the dawn color. Any other state falls back to the day color.
                sky.color = skyDawnColor;
                break;
            case Enums.DayState.Night:
                sky.color = skyNightColor;
                break;
            default:
                sky.color = skyDayColor;
                break;
        }
    }

    private void SpawnClouds()
    { 
        // Replaces circaNbrOfClouds with a random count around it. For example, 20 with random
        // offsets of 3 and 7 gives RandomRangeI(17, 27).
        circaNbrOfClouds = Utils.RandomRangeI(circaNbrOfClouds - Utils.RandomRangeI(0, 10), circaNbrOfClouds + Utils.RandomRangeI(0, 10));
        for (int i = 0; i < circaNbrOfClouds; i++)
            SpawnCloud(new Vector2(Utils.RandomRangeF(0, Screen.width), Utils.RandomRangeF(0, Screen.height)));

        // About a quarter as many extra clouds are placed 100 units past the right edge, so new
        // clouds keep drifting in. With 22 clouds the bound is 5.5, giving 6 extras (i = 0 to 5).
        for (int i = 0; i < Math.Abs(circaNbrOfClouds * 0.25f); i++)
            SpawnCloud(new Vector2(Screen.width + 100, Utils.RandomRangeF(0, Screen.height)));
    }
    private void SpawnCloud(Vector2 startPosition)
    {
        GameObject cloudObject = Instantiate(cloudPrefab, cloudFolder);
        cloudObject.GetComponent<SpriteRenderer>().sprite = Utils.RandomItemInCollection(cloudSprites);
        cloudObject.transform.position = startPosition;
        // The cloud's Start runs after this, and its first reset keeps the position set here.
        cloudObject.SetActive(true);
    }



    public void LaunchAircraftSimulation()
    {
        for (int i = 0; i < availableAircrafts.Count; i++)
            availableAircrafts[i].StartNormalFlight();
    }



    /// <summary>
    /// Launches every available aircraft, in shuffled order, in a formation flying left to right at
    /// zero rotation. Each step moves further left and alternates above and below the middle M. A
    /// trace gives (-100, M), (-200, M+50), (-200, M-100), (-300, M+100), (-300, M-200), (-400,
    /// M+200). Every target is Screen.width + 100 at the aircraft's own y, so each path is
    /// horizontal.
    /// </summary>
    public void LaunchAircraftFormationSimulation()
    {
        int verticalDistanceSpacingBetweenAircrafts = 50;
        int horizontalDistanceSpacingBetweenAircrafts = 100; // Only works for horizontal flying position relative to center of screen
        
        // The full screen width, used as the right-hand exit point.
        int rightEdgeOfScreen = Screen.width;
        int verticalMiddlePointOfScreen = Screen.height / 2;

        bool firstPointSideIsLeftSide = true;
        bool aircraftIsAboveCenterMiddlePoint = true;

        int tmpVerticalSpawnDistanceFromMiddlePoint = 0;
        int tmpVerticalDistanceSpacingBetweenAircrafts = verticalDistanceSpacingBetweenAircrafts;

        Vector2 aircraftStartPosition = new Vector2(-100, verticalMiddlePointOfScreen);
        Vector2 aircraftTargetPosition = new Vector2(rightEdgeOfScreen + 100, verticalMiddlePointOfScreen);
        Vector3 aircraftRotation = new Vector3(0, 0, 0);

        Utils.ShuffleList(availableAircrafts);
        for (int i = 1; i <= availableAircrafts.Count; i++)
        {
            availableAircrafts[i-1].StartFormationFlight(aircraftStartPosition, aircraftTargetPosition, aircraftRotation);

            if (firstPointSideIsLeftSide)
            {
                aircraftStartPosition = new Vector2(aircraftStartPosition.x - horizontalDistanceSpacingBetweenAircrafts, aircraftStartPosition.y);
                aircraftTargetPosition = new Vector2(rightEdgeOfScreen + 100, aircraftStartPosition.y);
                tmpVerticalSpawnDistanceFromMiddlePoint = 0;
                firstPointSideIsLeftSide = false;
            }
            tmpVerticalSpawnDistanceFromMiddlePoint++;
            // Every second step re-arms the 100-unit leftward shift and sets the vertical spacing
            // to 50 times the current index i.
            if (tmpVerticalSpawnDistanceFromMiddlePoint == 2)
            {
                firstPointSideIsLeftSide = true;
                tmpVerticalDistanceSpacingBetweenAircrafts = verticalDistanceSpacingBetweenAircrafts * i;
            }
            if (aircraftIsAboveCenterMiddlePoint)
            {
                aircraftStartPosition = new Vector2(aircraftStartPosition.x, verticalMiddlePointOfScreen + tmpVerticalDistanceSpacingBetweenAircrafts);
                aircraftTargetPosition = new Vector2(rightEdgeOfScreen + 100, aircraftStartPosition.y);
                aircraftIsAboveCenterMiddlePoint = false;
            }
            else
            {
                aircraftStartPosition = new Vector2(aircraftStartPosition.x, verticalMiddlePointOfScreen - tmpVerticalDistanceSpacingBetweenAircrafts);
                aircraftTargetPosition = new Vector2(rightEdgeOfScreen + 100, aircraftStartPosition.y);
                aircraftIsAboveCenterMiddlePoint = true;
            }
        }
    }
}
