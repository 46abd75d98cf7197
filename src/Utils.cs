/*
 * Shared static helpers for the game: coroutine waits (fixed, plus pre-rolled random ones), random
 * numbers from Unity's generator and from a locked System.Random, vector, angle and grid-cell math
 * for placement and paths, rich-text string builders, file and JSON I/O, time-of-day formatting,
 * and debug logging. Most methods are stateless and independent. The shared state is the lazily
 * built wait tables with one rotating cursor, the System.Random instance, one StringBuilder reused
 * by the enum-name converter, and the mood strings set by the static constructor. The placement
 * helpers chain together: GetAlteredPositionForDrag turns a drag made in any direction into a max
 * corner and a min corner, and GetAllPositionsBetween walks down from the max corner. Several
 * helpers read game singletons (camera, airport, colour palette, save controller, settings,
 * localization), so they depend on those being available when called.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Profiling;
using UnityEngine.EventSystems;

using Unity.Mathematics;

using TMPro;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

using static Enums;

/// <summary>
/// Static, so every member is reached as Utils.X or as an extension method on its first parameter's
/// type. The static constructor near the mood strings runs before the first access to any static
/// member.
/// </summary>
public static class Utils
{
    #region Statistics

    /// <summary>
    /// Key strings for remotely reported statistics, most paired with an int cap whose name ends in
    /// _MAX. The three landed-type keys have no cap. GetAllStats lists these keys by hand, so a new
    /// key must be added there too.
    /// </summary>
    public struct RemoteStats
    {
        //VERSION
        public const string STATS_VERSION = "StatsVersion";

        //AIRCRAFT DATA
        public const string SMALL_TYPES_LANDED = "SmallTypesLanded";
        public const string MEDIUM_TYPES_LANDED = "MediumTypesLanded";
        public const string LARGE_TYPES_LANDED = "LargeTypesLanded";

        public const string GA_DEPARTED = "GAAircraftDeparted";
        public const int GA_DEPARTED_MAX = 5000;

        public const string COM_DEPARTED = "ComAircraftDeparted";
        public const int COM_DEPARTED_MAX = 10000;

        public const string PAX_DEPARTED = "PaxDeparted";
        public const int PAX_DEPARTED_MAX = 50000000;

        //BAGGAGE DATA
        public const string BAGS_REROUTED = "BagsRerouted";
        public const int BAGS_REROUTED_MAX = 10000;

        public const string BAGS_MANUALLY_SCANNED = "BagsManuallyScanned";
        public const int BAGS_MANUALLY_SCANNED_MAX = 75000000;

        //ERROR LOGGING
        public const string FLIGHTS_DELAYED = "FlightsDelayed";
        public const int FLIGHTS_DELAYED_MAX = 50;

        //ECONOMY DATA
        public const string AIRPORTS_STARTED = "AirportsStarted";
        public const int AIRPORTS_STARTED_MAX = 50;
    }

    #endregion

    #region RandomValues

    /// <summary>
    /// Used by the thread-safe helpers, which lock on it, and also by ShuffleList and ShuffleArray.
    /// </summary>
    private static readonly System.Random random = new System.Random();

    #region WaitForSeconds

    /// <summary>
    /// Shared instances let a coroutine yield these fixed durations, from 0.01 to 10 seconds,
    /// without allocating a new WaitForSeconds on each yield.
    /// </summary>
    public static readonly WaitForSeconds extremelyShortWait = new WaitForSeconds(0.01f);
    public static readonly WaitForSeconds veryShortWait = new WaitForSeconds(0.1f);
    public static readonly WaitForSeconds shortWait = new WaitForSeconds(0.25f);
    public static readonly WaitForSeconds halfSecondWait = new WaitForSeconds(0.5f);
    public static readonly WaitForSeconds oneSecondWait = new WaitForSeconds(1);
    public static readonly WaitForSeconds twoSecondWait = new WaitForSeconds(2);
    public static readonly WaitForSeconds threeSecondWait = new WaitForSeconds(3);
    public static readonly WaitForSeconds fourSecondWait = new WaitForSeconds(4);
    public static readonly WaitForSeconds fiveSecondWait = new WaitForSeconds(5);
    public static readonly WaitForSeconds sixSecondWait = new WaitForSeconds(6);
    public static readonly WaitForSeconds tenSecondWait = new WaitForSeconds(10);

    /// <summary>
    /// Fade length for UIController.FadeComponentColor, which counts frames, not seconds.
    /// </summary>
    public const int fadeTimeLength500 = 500;

    /// <summary>
    /// Thirty pre-rolled durations per band, filled once by GenerateRandomWaits.
    /// </summary>
    private static float[] veryShortWaitingTimes;
    private static float[] shortWaitingTimes;
    private static float[] mediumWaitingTimes;
    private static float[] longWaitingTimes;
    private static float[] veryLongWaitingTimes;

    /// <summary>
    /// Slot i here wraps the float in slot i of the same band's float array, so the float and
    /// WaitForSeconds getters give matching durations for the same cursor position.
    /// </summary>
    private static WaitForSeconds[] veryShortWaitingWaitForSeconds;
    private static WaitForSeconds[] shortWaitingWaitForSeconds;
    private static WaitForSeconds[] mediumWaitingWaitForSeconds;
    private static WaitForSeconds[] longWaitingWaitForSeconds;
    private static WaitForSeconds[] veryLongWaitingWaitForSeconds;

    #endregion

    /// <summary>
    /// One cursor shared by all ten random-wait getters, so a call to any of them moves the
    /// position that the next call to any other reads.
    /// </summary>
    private static int waitIndex;
    /// <summary>
    /// Set at the end of GenerateRandomWaits. Every getter checks it first, so the tables are built
    /// on first use.
    /// </summary>
    private static bool waitsGenerated;

    #region Random Float / Random Int

    /// <summary>
    /// Increments the shared cursor before reading and wraps it at 10, so successive reads visit
    /// slots 1 to 9 and then 0. Values in this band were drawn between 0.05 and 0.15 seconds.
    /// </summary>
    public static float RandomVeryShortWait
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return veryShortWaitingTimes[waitIndex];
        }
    }

    /// <summary>
    /// Same cursor pattern as RandomVeryShortWait. Values lie between 0.25 and 0.6 seconds.
    /// </summary>
    public static float RandomShortWait
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return shortWaitingTimes[waitIndex];
        }
    }

    /// <summary>
    /// Same cursor pattern. Values lie between 0.5 and 2 seconds.
    /// </summary>
    public static float RandomMediumWait
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return mediumWaitingTimes[waitIndex];
        }
    }

    /// <summary>
    /// Same cursor pattern. Values lie between 1.5 and 4 seconds.
    /// </summary>
    public static float RandomLongWait
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return longWaitingTimes[waitIndex];
        }
    }

    /// <summary>
    /// Same cursor pattern. Values lie between 3 and 6 seconds.
    /// </summary>
    public static float RandomVeryLongWait
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return veryLongWaitingTimes[waitIndex];
        }
    }

    /// <summary>
    /// Returns the cached WaitForSeconds for the very-short value in the current cursor slot, so a
    /// coroutine can yield it without allocating.
    /// </summary>
    public static WaitForSeconds RandomVeryShortWaitForSeconds
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return veryShortWaitingWaitForSeconds[waitIndex];
        }
    }

    /// <summary>
    /// WaitForSeconds twin of RandomShortWait, 0.25 to 0.6 seconds, sharing the same cursor.
    /// </summary>
    public static WaitForSeconds RandomShortWaitForSeconds
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return shortWaitingWaitForSeconds[waitIndex];
        }
    }

    /// <summary>
    /// WaitForSeconds twin of RandomMediumWait, 0.5 to 2 seconds.
    /// </summary>
    public static WaitForSeconds RandomMediumWaitForSeconds
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return mediumWaitingWaitForSeconds[waitIndex];
        }
    }

    /// <summary>
    /// WaitForSeconds twin of RandomLongWait, 1.5 to 4 seconds.
    /// </summary>
    public static WaitForSeconds RandomLongWaitForSeconds
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();

            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return longWaitingWaitForSeconds[waitIndex];
        }
    }

    /// <summary>
    /// WaitForSeconds twin of RandomVeryLongWait, 3 to 6 seconds.
    /// </summary>
    public static WaitForSeconds RandomVeryLongWaitForSeconds
    {
        get
        {
            if (!waitsGenerated) GenerateRandomWaits();
            waitIndex++;

            if (waitIndex == 10)
                waitIndex = 0;

            return veryLongWaitingWaitForSeconds[waitIndex];
        }
    }

    #endregion

    /// <summary>
    /// Fills all five bands in one pass. For each of the 30 slots it draws a float within the
    /// band's range and wraps it in a WaitForSeconds. The values are drawn once, so the same
    /// durations repeat for the rest of the session. It uses UnityEngine.Random through
    /// RandomRangeF, which belongs to Unity's main thread.
    /// </summary>
    private static void GenerateRandomWaits()
    {
        int waitTimesSize = 30;

        veryShortWaitingTimes = new float[waitTimesSize];
        shortWaitingTimes = new float[waitTimesSize];
        mediumWaitingTimes = new float[waitTimesSize];
        longWaitingTimes = new float[waitTimesSize];
        veryLongWaitingTimes = new float[waitTimesSize];

        veryShortWaitingWaitForSeconds = new WaitForSeconds[waitTimesSize];
        shortWaitingWaitForSeconds = new WaitForSeconds[waitTimesSize];
        mediumWaitingWaitForSeconds = new WaitForSeconds[waitTimesSize];
        longWaitingWaitForSeconds = new WaitForSeconds[waitTimesSize];
        veryLongWaitingWaitForSeconds = new WaitForSeconds[waitTimesSize];

        for (int i = 0; i < waitTimesSize; i++)
        {
            veryShortWaitingTimes[i] = RandomRangeF(0.05f, 0.15f);
            veryShortWaitingWaitForSeconds[i] = new WaitForSeconds(veryShortWaitingTimes[i]);

            shortWaitingTimes[i] = RandomRangeF(0.25f, 0.6f);
            shortWaitingWaitForSeconds[i] = new WaitForSeconds(shortWaitingTimes[i]);

            mediumWaitingTimes[i] = RandomRangeF(0.5f, 2f);
            mediumWaitingWaitForSeconds[i] = new WaitForSeconds(mediumWaitingTimes[i]);

            longWaitingTimes[i] = RandomRangeF(1.5f, 4f);
            longWaitingWaitForSeconds[i] = new WaitForSeconds(longWaitingTimes[i]);

            veryLongWaitingTimes[i] = RandomRangeF(3f, 6f);
            veryLongWaitingWaitForSeconds[i] = new WaitForSeconds(veryLongWaitingTimes[i]);
        }

        waitsGenerated = true;
    }

    /// <summary>
    /// Both ends are inclusive. max is raised by one because System.Random.Next excludes its upper
    /// bound, so (0, 3) calls Next(0, 4) and yields 0, 1, 2 or 3. The lock keeps concurrent callers
    /// off the shared generator at the same moment.
    /// </summary>
    public static int RandomRangeThreadSafe(int min, int max)
    {
        lock (random) // synchronize
        {
            max++;
            return random.Next(min, max);
        }
    }

    /// <summary>
    /// A value in [0, 1) from the shared generator, drawn under the same lock.
    /// </summary>
    public static double RandomThreadSafe()
    {
        lock (random) // synchronize
        {
            return random.NextDouble();
        }
    }

    /// <summary>
    /// Scales NextDouble into [min, max). With min 2 and max 5, a draw of 0.5 gives 0.5 * 3 + 2 =
    /// 3.5. The result is a double even though the bounds are floats.
    /// </summary>
    public static double RandomRangeThreadSafe(float min, float max)
    {
        lock (random) // synchronize
        {
            return random.NextDouble() * (max - min) + min;
        }
    }

    #endregion

    /// <summary>
    /// Asks Unity to quit and then kills the current process straight away, so no code after this
    /// call can be relied on to run.
    /// </summary>
    public static void QuitGame()
    {
        Application.Quit();

        using (Process currentProcess = Process.GetCurrentProcess())
        {
            currentProcess.Kill();
        }
    }

    #region GETTERS

    /// <summary>
    /// Maps a sorting layer name to a number. Default through Walls get 0 to 12, in the same order
    /// as the sortingLayers array. AboveObjects, Aircraft, Weather, SpriteOverlay and Grid also
    /// return 12. Any unknown name, including one that differs only in letter case, returns -1.
    /// </summary>
    public static int GetSortingLayerIndex(string sortingLayerName)
    {
        switch (sortingLayerName)
        {
            case "Default":
                return 0;
            case "Background":
                return 1;
            case "Ground":
                return 2;
            case "BelowStructures":
                return 3;
            case "AboveStructures":
                return 4;
            case "Zones":
                return 5;
            case "SeatingObjects":
                return 6;
            case "PersonBelow":
                return 7;
            case "VehicleBelow":
                return 8;
            case "BelowObjects":
                return 9;
            case "PersonAbove":
                return 10;
            case "VehicleAbove":
                return 11;
            case "Walls":
                return 12;
            case "AboveObjects":
                return 12;
            case "Aircraft":
                return 12;
            case "Weather":
                return 12;
            case "SpriteOverlay":
                return 12;
            case "Grid":
                return 12;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Appends the floor number to a fixed prefix: floor 2 gives "Items_F2" and floor -1 gives
    /// "Items_F-1". It is an extension on int, so it reads as floor.GetItemsLayer().
    /// </summary>
    public static string GetItemsLayer(this int floor)
    {
        return "Items_F" + floor;
    }

    /// <summary>
    /// Same naming scheme for foundation layers, e.g. floor 0 gives "Foundation_F0". Unlike
    /// GetItemsLayer, it is not an extension method.
    /// </summary>
    public static string GetFoundationLayer(int floor)
    {
        return "Foundation_F" + floor;
    }

    /// <summary>
    /// Low, Medium and High map to Grass, Asphalt and Concrete. Any other QualityType value falls
    /// through to Asphalt.
    /// </summary>
    public static FoundationType GetFoundationByQuality(QualityType quality)
    {
        switch (quality)
        {
            case QualityType.Low:
                return FoundationType.Grass;
            case QualityType.Medium:
                return FoundationType.Asphalt;
            case QualityType.High:
                return FoundationType.Concrete;
        }

        return FoundationType.Asphalt;
    }

    /// <summary>
    /// Inverse of GetFoundationByQuality for those three pairs. Any other FoundationType falls
    /// through to Medium.
    /// </summary>
    public static QualityType GetQualityFromFoundation(FoundationType foundation)
    {
        switch (foundation)
        {
            case FoundationType.Grass:
                return QualityType.Low;
            case FoundationType.Asphalt:
                return QualityType.Medium;
            case FoundationType.Concrete:
                return QualityType.High;
        }

        return QualityType.Medium;
    }

    /// <summary>
    /// Case-insensitive substring test on Unity's OS description. "windows" is tested before "mac",
    /// and anything else is Other.
    /// </summary>
    public static Enums.OperatingSystem GetOperatingSystem()
    {
        if (SystemInfo.operatingSystem.ToLower().Contains("windows"))
            return Enums.OperatingSystem.Windows;
        else if (SystemInfo.operatingSystem.ToLower().Contains("mac"))
            return Enums.OperatingSystem.MacOS;
        else
            return Enums.OperatingSystem.Other;
    }

    #endregion

    #region TRANSFORM METHODS

    /// <summary>
    /// A destroyed Unity object compares equal to null through Unity's overloaded operator, so it
    /// is skipped along with a real null.
    /// </summary>
    public static void AttemptEnableDisableGameObject(this GameObject gameObject, bool value) //Check if value is different from current objects to not force an extra hierarchy change
    {
        if (gameObject != null)
        {
            if (value)
            {
                if (!gameObject.activeSelf)
                    gameObject.SetActive(true);
            }
            else
            {
                if (gameObject.activeSelf)
                    gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only the transform's gameObject is null-checked, so callers must pass a non-null transform.
    /// </summary>
    public static void AttemptEnableDisableGameObject(this Transform transform, bool value) //Check if value is different from current objects to not force an extra hierarchy change
    {
        if (transform.gameObject != null)
        {
            if (value)
            {
                if (!transform.gameObject.activeSelf)
                    transform.gameObject.SetActive(true);
            }
            else
            {
                if (transform.gameObject.activeSelf)
                    transform.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Skips null entries and applies the same value to every other object. An empty params array
    /// does nothing.
    /// </summary>
    public static void AttemptEnableDisableGameObjects(bool value, params GameObject[] gameObjects) //Check if value is different from current objects to not force an extra hierarchy change
    {
        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (gameObjects[i] != null)
                AttemptEnableDisableGameObject(gameObjects[i], value);
        }
    }

    /// <summary>
    /// Reaches each object through its transform. Null transforms are skipped before .gameObject is
    /// read.
    /// </summary>
    public static void AttemptEnableDisableTransforms(bool value, params Transform[] transforms) //Check if value is different from current objects to not force an extra hierarchy change
    {
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i] != null)
                AttemptEnableDisableGameObject(transforms[i].gameObject, value);
        }
    }

    /// <summary>
    /// List overload of the params version, so callers can pass a List without copying it into an
    /// array.
    /// </summary>
    public static void AttemptEnableDisableTransforms(bool value, List<Transform> transforms) //Check if value is different from current objects to not force an extra hierarchy change
    {
        for (int i = 0; i < transforms.Count; i++)
        {
            if (transforms[i] != null)
                AttemptEnableDisableGameObject(transforms[i].gameObject, value);
        }
    }

    /// <summary>
    /// For each direct child, records activeSelf, forces the child active and then restores the
    /// recorded state. Inactive children are switched on and straight back off, which raises their
    /// enable and disable callbacks. Every child ends in the state it started in.
    /// </summary>
    public static void AttemptEnableDisableAllChildrenInTransform(this Transform transform)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject childGameObject = transform.GetChild(i).gameObject;
            bool enabled = childGameObject.activeSelf;

            AttemptEnableDisableGameObject(childGameObject, true);

            AttemptEnableDisableGameObject(childGameObject, enabled);
        }
    }

    #endregion

    #region QUATERION MATH

    /// <summary>
    /// Multiplies two quaternions and stores the result in the first one
    /// </summary>
    /// <param name="quat">Quaternion to store the value in</param>
    /// <param name="a">Quaternion to be multiplied</param>
    /// <param name="b">Quaternion to be multiplied</param>
    public static void MultiplyQuaterions(ref Quaternion quat, ref Quaternion a, ref Quaternion b)
    {
        // Hamilton product a * b, the same formula as Unity's quaternion multiply. quat is written
        // one component at a time while a and b are still being read, so quat must be a different
        // variable from a and b.
        quat.w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z;
        quat.x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y;
        quat.y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x;
        quat.z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w;
    }

    /// <summary>
    /// Performs a quaterion multiplication with a Vector3 and stores the results in the result parameter
    /// </summary>
    /// <param name="result">Result Vector3</param>
    /// <param name="rotation">Rotation to project on vector</param>
    /// <param name="vector">Vector3 to be multiplied</param>
    public static void MultiplyQuaterionWithVector(ref Vector3 result, ref Quaternion rotation, ref Vector3 vector)
    {
        // Calculations
        float x = rotation.x * 2f;
        // The doubled components and their products are the terms of the unit quaternion's
        // rotation matrix. xx, yy and zz feed the diagonal, and the mixed products feed the
        // off-diagonal entries.
        float y = rotation.y * 2f;
        float z = rotation.z * 2f;
        float xx = rotation.x * x;
        float yy = rotation.y * y;
        float zz = rotation.z * z;
        float xy = rotation.x * y;
        float xz = rotation.x * z;
        float yz = rotation.y * z;
        float wx = rotation.w * x;
        float wy = rotation.w * y;
        float wz = rotation.w * z;

        // Assign Variables
        result.x = (1f - (yy + zz)) * vector.x + (xy - wz) * vector.y + (xz + wy) * vector.z;
        // result must be a different variable from vector, because result.x is written above while
        // vector.x is still read here and on the next line. The output is a pure rotation only
        // when the quaternion has unit length.
        result.y = (xy + wz) * vector.x + (1f - (xx + zz)) * vector.y + (yz - wx) * vector.z;
        result.z = (xz - wy) * vector.x + (yz + wx) * vector.y + (1f - (xx + yy)) * vector.z;
    }

    #endregion

    #region CIRCLE RENDERING

    /// <summary>
    /// Returns segments + 1 points on a circle of the given radius around center, in the x-y plane,
    /// keeping center.z. x uses sine and y uses cosine, so angles run clockwise from straight up,
    /// starting at 20 degrees. The extra point repeats the first one and closes the loop. With 4
    /// segments the angles are 20, 110, 200, 290 and 380, which is the same position as 20.
    /// </summary>
    public static Vector3[] GetRadius(Vector3 center, float radius, int segments)
    {
        float angle = 20f;
        float x;
        float y;

        Vector3[] allCirclePiecesPositions = new Vector3[segments + 1];

        for (int i = 0; i < allCirclePiecesPositions.Length; i++)
        {
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * radius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * radius;

            allCirclePiecesPositions[i] = new Vector3(center.x + x, center.y + y, center.z);

            angle += (360f / segments);
        }

        return allCirclePiecesPositions;
    }

    #endregion

    #region POSITIONS / ANGLES

    /// <summary>
    /// Projects from's world position to the screen with a null camera, which fits a Screen Space
    /// Overlay canvas. It then finds that screen point inside to's rectangle and returns
    /// to.anchoredPosition shifted by that local point.
    /// </summary>
    public static Vector2 SwitchToRectTransform(RectTransform from, RectTransform to)
    {
        Vector2 localPoint;
        Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
        Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);

        screenP += fromPivotDerivedOffset;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPoint);

        Vector2 pivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
        return to.anchoredPosition + localPoint - pivotDerivedOffset;
    }

    /// <summary>
    /// Direct children only, in sibling order. Grandchildren are not included, and a parent with no
    /// children gives an empty array.
    /// </summary>
    public static Transform[] GetTransformsFromParent(this Transform parent)
    {
        Transform[] allChildTransforms = new Transform[parent.childCount];

        for (int i = 0; i < allChildTransforms.Length; i++)
            allChildTransforms[i] = parent.GetChild(i);

        return allChildTransforms;
    }

    /// <summary>
    /// Same as GetTransformsFromParent, but collects each child's GameObject. Not an extension
    /// method.
    /// </summary>
    public static GameObject[] GetGameObjectsFromParent(Transform parent)
    {
        GameObject[] allChildTransforms = new GameObject[parent.childCount];

        for (int i = 0; i < allChildTransforms.Length; i++)
            allChildTransforms[i] = parent.GetChild(i).gameObject;

        return allChildTransforms;
    }

    /// <summary>
    /// Keeps x and y and drops z.
    /// </summary>
    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector3 ToVector3(this Vector2 v, float z = 0)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static Vector4 ToVector4(this Vector2 v, float z = 0, float w = 0)
    {
        return new Vector4(v.x, v.y, z, w);
    }

    public static Vector4 ToVector4(this Vector3 v, float w = 0)
    {
        return new Vector4(v.x, v.y, v.z, w);
    }

    /// <summary>
    /// Vectors are structs, so this and the other SetX, SetY, SetZ and SetW overloads return a
    /// changed copy and leave the caller's value as it was. Assign the result back to keep it.
    /// </summary>
    public static Vector2 SetX(this Vector2 v, float x = 0)
    {
        return new Vector2(x, v.y);
    }

    public static Vector3 SetX(this Vector3 v, float x = 0)
    {
        return new Vector3(x, v.y, v.z);
    }

    public static Vector4 SetX(this Vector4 v, float x = 0)
    {
        return new Vector4(x, v.y, v.z, v.w);
    }

    public static Vector2 SetY(this Vector2 v, float y = 0)
    {
        return new Vector2(v.x, y);
    }

    public static Vector3 SetY(this Vector3 v, float y = 0)
    {
        return new Vector3(v.x, y, v.z);
    }

    public static Vector4 SetY(this Vector4 v, float y = 0)
    {
        return new Vector4(v.x, y, v.z, v.w);
    }

    public static Vector3 SetZ(this Vector3 v, float z = 0)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static Vector3 SetZ(this Vector2 v, float z = 0)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static Vector4 SetZ(this Vector4 v, float z = 0)
    {
        return new Vector4(v.x, v.y, z, v.w);
    }

    /// <summary>
    /// Unlike the single-vector overloads, this writes into the array in place and returns the same
    /// array, so the caller's array changes.
    /// </summary>
    public static Vector3[] SetZ(this Vector3[] v, float z = 0)
    {
        for (int i = 0; i < v.Length; i++)
        {
            v[i] = v[i].SetZ(z);
        }

        return v;
    }

    public static Vector4 SetW(this Vector3 v, float w = 0)
    {
        return new Vector4(v.x, v.y, v.z, w);
    }

    public static Vector4 SetW(this Vector4 v, float w = 0)
    {
        return new Vector4(v.x, v.y, v.z, w);
    }

    /// <summary>
    /// Swaps x and y, so (3, 7) gives (7, 3). It does not negate anything.
    /// </summary>
    public static Vector2 Reverse(this Vector2 v)
    {
        return new Vector2(v.y, v.x);
    }

    public static Vector2[] ConvertToVector2Array(this Vector3[] v)
    {
        Vector2[] returnArray = new Vector2[v.Length];

        for (int i = 0; i < returnArray.Length; i++)
            returnArray[i] = new Vector2(v[i].x, v[i].y);

        return returnArray;
    }

    /// <summary>
    /// Each Vector3 position is narrowed implicitly to Vector2, dropping z. The result is a new
    /// list in the same order.
    /// </summary>
    public static List<Vector2> ConvertTransformToVectorList(this List<Transform> v)
    {
        List<Vector2> returnList = new List<Vector2>();

        for (int i = 0; i < v.Count; i++)
            returnList.Add(v[i].position);

        return returnList;
    }

    /// <summary>
    /// Same narrowing for an array. .transform on a Transform returns the transform itself.
    /// </summary>
    public static Vector2[] ConvertTransformToVector(this Transform[] v)
    {
        Vector2[] returnArray = new Vector2[v.Length];

        for (int i = 0; i < v.Length; i++)
            returnArray[i] = v[i].transform.position;

        return returnArray;
    }

    /// <summary>
    /// Skips the first startIndex nodes. With 5 nodes and startIndex 2, the result holds the world
    /// positions of nodes 2, 3 and 4. startIndex must lie between 0 and nodes.Length.
    /// </summary>
    public static Vector2[] ConvertNodesToVectors2<T>(this T[] nodes, int startIndex = 0) where T : Nodes.Node
    {
        Vector2[] returnArray = new Vector2[nodes.Length - startIndex];

        int counter = 0;

        for (int i = startIndex; i < nodes.Length; i++)
        {
            returnArray[counter] = nodes[i].worldPosition;
            counter++;
        }

        return returnArray;
    }

    /// <summary>
    /// Compares two z rotations through quaternions, so wrap-around is handled: 359.5 and 0 differ
    /// by 0.5 degrees and count as aligned. The limit is strictly under 1 degree.
    /// </summary>
    public static bool AnglesAlign(float value1, float value2)
    {
        Quaternion utilityRotationValue = Quaternion.Euler(0, 0, value1);
        Quaternion controllerRotationValue = Quaternion.Euler(0, 0, value2);

        float angle = Quaternion.Angle(utilityRotationValue, controllerRotationValue);
        return Math.Abs(angle) < 1;
    }

    public static Vector3 GetAngleFromPositions(Vector2 origin, Vector2 target)
    {
        float diference_x = origin.x - target.x;
        float diference_y = origin.y - target.y;

        // Math.Atan2 gives -180 to 180 degrees. The int cast truncates toward zero before the
        // value is widened back to float, so 45.9 becomes 45 and -45.9 becomes -45. The direction
        // runs from target to origin: origin (0, 0) and target (1, 0) give 180.
        float angle = (float)(int)(Math.Atan2(diference_y, diference_x) * 180.0 / Math.PI);
        return new Vector3(0, 0, angle);
    }

    /// <summary>
    /// Vector3.Angle is unsigned, from 0 to 180, so it tells how far the facing is from the
    /// direction but not on which side. difference points from target back to origin.
    /// </summary>
    public static float GetAngleTowardPosition(Vector3 originAngle, Vector3 originPosition, Vector3 targetPosition)
    {
        Vector3 difference = (originPosition - targetPosition);
        return Vector3.Angle(originAngle, difference);
    }

    /// <summary>
    /// Math.Round uses banker's rounding by default: 2.5 becomes 2, 3.5 becomes 4 and -0.5 becomes
    /// 0.
    /// </summary>
    public static Vector2 RoundVectorToInt(this Vector2 v)
    {
        return new Vector2((float)(int)Math.Round(v.x), (float)(int)Math.Round(v.y));
    }

    public static Vector3 RoundVectorToInt(this Vector3 v)
    {
        return new Vector3((float)(int)Math.Round(v.x), (float)(int)Math.Round(v.y), (float)(int)Math.Round(v.z));
    }

    public static Vector4 RoundVectorToInt(this Vector4 v)
    {
        return new Vector4((float)(int)Math.Round(v.x), (float)(int)Math.Round(v.y), (float)(int)Math.Round(v.z), (float)(int)Math.Round(v.w));
    }

    /// <summary>
    /// Snaps x and y to the nearest multiple of roundValue, e.g. 1.3 with 0.5 gives 1.5.
    /// </summary>
    public static Vector2 RoundVectorByValue(this Vector2 v, float roundValue)
    {
        return new Vector2(RoundToNearestGivenNumber(v.x, roundValue), RoundToNearestGivenNumber(v.y, roundValue));
    }

    public static Vector3 RoundVectorByValue(this Vector3 v, float roundValue)
    {
        // Only x and y snap to roundValue. z is truncated toward zero by the int cast, so 2.9
        // becomes 2.
        return new Vector3(RoundToNearestGivenNumber(v.x, roundValue), RoundToNearestGivenNumber(v.y, roundValue), (int)v.z);
    }

    /// <summary>
    /// Rounds each component by adding 0.5 and truncating, so 2.5 becomes 3 rather than banker's 2.
    /// RoundToIntLikeANormalPerson shows how negative values come out.
    /// </summary>
    public static Vector3 RoundVectorLikeANormalPerson(this Vector3 v)
    {
        return new Vector3(v.x.RoundToIntLikeANormalPerson(), v.y.RoundToIntLikeANormalPerson(), v.z.RoundToIntLikeANormalPerson());
    }

    /// <summary>
    /// Mathf ceiling on each component, stored back as floats: (1.2, -1.2, 0) gives (2, -1, 0).
    /// </summary>
    public static Vector3 CeilToInt(this Vector3 v)
    {
        return new Vector3(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y), Mathf.CeilToInt(v.z));
    }

    /// <summary>
    /// Mathf floor on each component: (1.8, -1.2, 0) gives (1, -2, 0).
    /// </summary>
    public static Vector3 FloorToInt(this Vector3 v)
    {
        return new Vector3(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
    }

    /// <summary>
    /// Expects startPos to be the larger corner, because it steps down from it by i in x and j in
    /// y. The end row and column are excluded, except that a difference of zero is raised to 1 so a
    /// single row or column still yields cells. Example: start (5, 5) and end (3, 4) give widths 2
    /// and 1, producing (5, 5, floor) and (4, 5, floor).
    /// </summary>
    public static Vector3[] GetAllPositionsBetween(Vector2 startPos, Vector2 endPos, int floor)
    {
        // The start is floored here, but the end below is truncated by int casts. For negative
        // coordinates the two differ: floor(-0.5) is -1, while (int)-0.5 is 0.
        int startPosX = Mathf.FloorToInt(startPos.x);
        int startPosY = Mathf.FloorToInt(startPos.y);

        int xDifference = Math.Abs(startPosX - (int)endPos.x);

        if (xDifference <= 0)
            xDifference = 1;

        int yDifference = Math.Abs(startPosY - (int)endPos.y);

        if (yDifference <= 0)
            yDifference = 1;

        Vector3[] allPositions = new Vector3[xDifference * yDifference];

        int vectorIndex = 0;

        for (int i = 0; i < xDifference; i++)
        {
            for (int j = 0; j < yDifference; j++)
            {
                allPositions[vectorIndex] = new Vector3(startPosX - i, startPosY - j, floor);
                vectorIndex++;
            }
        }

        return allPositions;
    }

    /// <summary>
    /// Inclusive variant of GetAllPositionsBetween: both widths get +1. Start (5, 5) and end (3, 4)
    /// give 3 * 2 = 6 cells, x from 5 to 3 and y from 5 to 4, column by column. Both points are
    /// truncated, and start must again be the larger corner.
    /// </summary>
    public static Vector3[] GetAllPositionsBetweenForPlacement(Vector2 startPos, Vector2 endPos, int floor)
    {
        // Equal points return the single start position with z set to floor, without the
        // truncation below.
        if (startPos == endPos)
            return new Vector3[] { startPos.SetZ(floor) };

        int startPosX = (int)startPos.x;
        int startPosY = (int)startPos.y;

        int xDifference = Math.Abs(startPosX - (int)endPos.x) + 1;
        int yDifference = Math.Abs(startPosY - (int)endPos.y) + 1;

        Vector3[] allInBetweenPositions = new Vector3[xDifference * yDifference];

        int vectorIndex = 0;

        for (int i = 0; i < xDifference; i++)
        {
            for (int j = 0; j < yDifference; j++)
            {
                allInBetweenPositions[vectorIndex] = new Vector3(startPosX - i, startPosY - j, floor);
                vectorIndex++;
            }
        }

        return allInBetweenPositions;
    }

    /// <summary>
    /// Moves one cell per x step and shifts y by one toward endPos on each step, so the line is
    /// diagonal whatever the y distance; the count comes from the x distance alone. Start (2, 2)
    /// and end (5, 0) give 4 points: (2, 2), (3, 1), (4, 0) and (5, -1). Coordinates use startPos's
    /// original floats, not the truncated ints.
    /// </summary>
    public static Vector3[] GetAllDiagonalPositionsBetween(Vector2 startPos, Vector2 endPos, int floor)
    {
        if (startPos == endPos)
            return new Vector3[] { startPos.SetZ(floor) };

        int startPosX = (int)startPos.x;
        int startPosY = (int)startPos.y;

        int endPosX = (int)endPos.x;
        int endPosY = (int)endPos.y;

        Vector3[] allInBetweenPositions;

        if (startPosX < endPosX)
        {
            allInBetweenPositions = new Vector3[(endPosX - startPosX) + 1];

            // Equal y values fail this test and take the downward branch.
            if (startPosY < endPosY)
                for (int i = 0; i < allInBetweenPositions.Length; i++)
                    allInBetweenPositions[i] = new Vector3(startPos.x + i, startPos.y + i, floor);
            else
                for (int i = 0; i < allInBetweenPositions.Length; i++)
                    allInBetweenPositions[i] = new Vector3(startPos.x + i, startPos.y - i, floor);
        }
        else
        {
            allInBetweenPositions = new Vector3[(startPosX - endPosX) + 1];

            if (startPosY < endPosY)
                for (int i = 0; i < allInBetweenPositions.Length; i++)
                    allInBetweenPositions[i] = new Vector3(startPos.x - i, startPos.y + i, floor);
            else
                for (int i = 0; i < allInBetweenPositions.Length; i++)
                    allInBetweenPositions[i] = new Vector3(startPos.x - i, startPos.y - i, floor);
        }

        return allInBetweenPositions;
    }

    /// <summary>
    /// Turns a drag made in any direction into a start argument that is the max corner and an end
    /// argument that is the min corner, which is what GetAllPositionsBetween expects. This overload
    /// uses floor 0.
    /// </summary>
    public static Vector3[] GetAllPositionsBetweenPositions(Vector2 startPosInput, Vector2 endPosInput)
    {
        return GetAllPositionsBetween(GetAlteredPositionForDrag(startPosInput, endPosInput, true), GetAlteredPositionForDrag(startPosInput, endPosInput, false), 0);
    }
    /// <summary>
    /// Same normalization with an explicit floor.
    /// </summary>
    public static Vector3[] GetAllPositionsBetweenPositions(Vector2 startPosInput, Vector2 endPosInput, int floor)
    {
        return GetAllPositionsBetween(GetAlteredPositionForDrag(startPosInput, endPosInput, true), GetAlteredPositionForDrag(startPosInput, endPosInput, false), floor);
    }

    /// <summary>
    /// Same normalization, feeding the inclusive placement walk.
    /// </summary>
    public static Vector3[] GetAllPositionsBetweenPositionsForPlacement(Vector2 startPosInput, Vector2 endPosInput, int floor)
    {
        return GetAllPositionsBetweenForPlacement(GetAlteredPositionForDrag(startPosInput, endPosInput, true), GetAlteredPositionForDrag(startPosInput, endPosInput, false), floor);
    }

    /// <summary>
    /// Whatever the order of the points, the result is their midpoint: x + width / 2 = (start.x +
    /// end.x) / 2, and likewise y + height / 2 = (start.y + end.y) / 2.
    /// </summary>
    public static Vector2 GetCenterPoint(Vector2 startPos, Vector2 endPos)
    {
        float width = endPos.x - startPos.x;
        float x = startPos.x;

        float height = startPos.y - endPos.y;
        float y = endPos.y;

        return new Vector2(x + width / 2, y + height / 2);
    }

    /// <summary>
    /// Swaps x and y and keeps z.
    /// </summary>
    public static Vector3 Reverse(this Vector3 v)
    {
        return new Vector3(v.y, v.x, v.z);
    }

    /// <summary>
    /// Needs the CameraController singleton and its mainCamera. The z of the result is the point's
    /// distance from the camera in world units.
    /// </summary>
    public static Vector3 ConvertWorldPointToScreen(Vector3 positionToConvert)
    {
        return Singleton<CameraController>.Instance.mainCamera.WorldToScreenPoint(positionToConvert);
    }

    /// <summary>
    /// Sets the scale to twice the screen's pixel size and centres the transform at half the screen
    /// size in local units.
    /// </summary>
    public static void AdjustTransformSizeToMatchCamera(Transform transformToAdjust)
    {
        transformToAdjust.localScale = new Vector3(Screen.width * 2, Screen.height * 2, 1);
        transformToAdjust.localPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T GetNearestFromList<T>(List<T> list, Vector3 startPosition) where T : IPosition
    {
        // Compares only x and y. An empty list returns default(T), which is null for reference
        // types. Among equally near entries the earliest wins, because the test is a strict
        // less-than.
        T returnValue = default(T);
        float currentShortest = float.MaxValue;

        for (int i = 0; i < list.Count; i++)
        {
            float currentDistance = GetDistance2D(startPosition, list[i].Position);

            if (currentDistance < currentShortest)
            {
                currentShortest = currentDistance;
                returnValue = list[i];
            }
        }

        return returnValue;
    }

    //SQRT is a performance-heavy method to compare 3+-digit values
    //Consider new comparisons when using this method

    public static float GetFloorPenalty(int floorA, int floorB, float multiplier = 10f)
    {
        // The cost grows linearly with the floor gap: floors 2 and -1 with the default multiplier
        // give 3 * 10 = 30.
        return Math.Abs(floorA - floorB) * multiplier;
    }

    /// <summary>
    /// Euclidean distance computed in double by Math.Sqrt and narrowed to float.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float GetDistance(Vector2 vector1, Vector2 vector2)
    {
        float dx = vector1.x - vector2.x;
        float dy = vector1.y - vector2.y;

        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Full three-axis distance, z included.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float GetDistance(Vector3 vector1, Vector3 vector2)
    {
        float dx = vector1.x - vector2.x;
        float dy = vector1.y - vector2.y;
        float dz = vector1.z - vector2.z;

        return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
    }

    /// <summary>
    /// Ignores z, so objects on different floors at the same x and y are at distance 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float GetDistance2D(Vector3 vector1, Vector3 vector2)
    {
        float dx = vector1.x - vector2.x;
        float dy = vector1.y - vector2.y;

        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Mixed overload. The Vector3's z is ignored.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float GetDistance(Vector3 vector1, Vector2 vector2)
    {
        float dx = vector1.x - vector2.x;
        float dy = vector1.y - vector2.y;

        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Mixed overload. The Vector3's z is ignored.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float GetDistance(Vector2 vector1, Vector3 vector2)
    {
        float dx = vector1.x - vector2.x;
        float dy = vector1.y - vector2.y;

        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// The ranges share their boundary values and the first test that matches wins, so 45 gives E,
    /// 135 gives N, 225 gives W and 315 gives E. Values below 0 or above 360 match no range and
    /// fall through to N.
    /// </summary>
    public static Direction GetDirectionBasedOnRotation(int rotation)
    {
        if ((rotation >= 315 && rotation <= 360) || (rotation >= 0 && rotation <= 45))
            return Direction.E;

        if (rotation >= 45 && rotation <= 135)
            return Direction.N;

        if (rotation >= 135 && rotation <= 225)
            return Direction.W;

        if (rotation >= 225 && rotation <= 315)
            return Direction.S;

        return Direction.N;
    }

    /// <summary>
    /// Creates a Quaternion to look at the given position from the objects position
    /// </summary>
    /// <param name="agentPosition">Agent's position</param>
    /// <param name="targetPosition">Target position</param>
    public static Quaternion FacePosition(Vector2 agentPosition, Vector2 targetPosition)
    {
        // The returned rotation turns the object's +x axis toward the target, so a target straight
        // above gives 90 degrees. Equal positions give Atan2(0, 0) = 0.
        Vector2 direction = targetPosition - agentPosition;

        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        return Quaternion.Euler(new Vector3(0f, 0f, angle));
    }

    public static DirectionNonCompass GetDirectionBasedOnPosition(Vector2 referencePosition, Vector2 comparePosition)
    {
        // y is checked before x, so any vertical difference decides the result before x is looked
        // at. Identical positions fall through to Front.
        if (comparePosition.y > referencePosition.y)
            return DirectionNonCompass.Front;
        else if (comparePosition.y < referencePosition.y)
            return DirectionNonCompass.Back;
        else if (comparePosition.x > referencePosition.x)
            return DirectionNonCompass.Right;
        else if (comparePosition.x < referencePosition.x)
            return DirectionNonCompass.Left;
        else
            return DirectionNonCompass.Front;
    }

    /// <summary>
    /// E and W swap, and S becomes N. Every other value, N included, becomes S.
    /// </summary>
    public static Direction ReverseDirection(this Direction direction)
    {
        if (direction == Direction.E)
            return Direction.W;
        else if (direction == Direction.W)
            return Direction.E;
        else if (direction == Direction.S)
            return Direction.N;
        else
            return Direction.S;
    }

    public static Vector3 GetPositionInLocalDirectionAndRange(DirectionNonCompass direction, Vector3 position, Quaternion rotation, float range)
    {
        // Normalizes the z angle into 0 to 360 and sorts it into four quadrants around 0, 90, 180
        // and 270. 315 itself lands in the 225 to 315 quadrant, because the first test uses
        // greater-than. In each quadrant Front is the facing axis and Right is 90 degrees
        // clockwise from it, so at rotation 0 Front is +x and Right is -y.
        float rotationValue = CorrectNegativeAngleValueAlt(rotation.eulerAngles.z);

        if ((rotationValue > 315 && rotationValue <= 360) || (rotationValue >= 0 && rotationValue <= 45))
        {
            switch (direction)
            {
                case DirectionNonCompass.Right:
                    return new Vector3(position.x, position.y - range, position.z);
                case DirectionNonCompass.Front:
                    return new Vector3(position.x + range, position.y, position.z);
                case DirectionNonCompass.Left:
                    return new Vector3(position.x, position.y + range, position.z);
                case DirectionNonCompass.Back:
                    return new Vector3(position.x - range, position.y, position.z);
            }
        }
        else if (rotationValue > 45 && rotationValue <= 135)
        {
            switch (direction)
            {
                case DirectionNonCompass.Right:
                    return new Vector3(position.x + range, position.y, position.z);
                case DirectionNonCompass.Front:
                    return new Vector3(position.x, position.y + range, position.z);
                case DirectionNonCompass.Left:
                    return new Vector3(position.x - range, position.y, position.z);
                case DirectionNonCompass.Back:
                    return new Vector3(position.x, position.y - range, position.z);
            }
        }
        else if (rotationValue > 135 && rotationValue <= 225)
        {
            switch (direction)
            {
                case DirectionNonCompass.Right:
                    return new Vector3(position.x, position.y + range, position.z);
                case DirectionNonCompass.Front:
                    return new Vector3(position.x - range, position.y, position.z);
                case DirectionNonCompass.Left:
                    return new Vector3(position.x, position.y - range, position.z);
                case DirectionNonCompass.Back:
                    return new Vector3(position.x + range, position.y, position.z);
            }
        }
        else if (rotationValue > 225 && rotationValue <= 315)
        {
            switch (direction)
            {
                case DirectionNonCompass.Right:
                    return new Vector3(position.x - range, position.y, position.z);
                case DirectionNonCompass.Front:
                    return new Vector3(position.x, position.y - range, position.z);
                case DirectionNonCompass.Left:
                    return new Vector3(position.x + range, position.y, position.z);
                case DirectionNonCompass.Back:
                    return new Vector3(position.x, position.y + range, position.z);
            }
        }

        // Reached when direction is not one of the four values the switches handle. The position
        // comes back unchanged.
        return position;
    }

    /// <summary>
    /// Returns a point distanceSpan away along the transform's facing, snapped to the nearest
    /// quarter turn, or the opposite way when oppositeDirection is set. With generateOffset, the
    /// sideways coordinate gets a random shift between -distanceSpan/2 and distanceSpan/2 on the
    /// 0.5 grid. z is set to floor, not to the transform's z. Example: rotation 88 with
    /// distanceSpan 4 snaps to 90 and gives (x, y + 4, floor).
    /// </summary>
    public static Vector3 GetPositionBehind(this Transform referenceTransform, bool oppositeDirection, float distanceSpan, bool generateOffset = false, int floor = 0)
    {
        // Rounds by adding 0.5 and truncating. eulerAngles.z is already within 0 to 360, so 359.6
        // becomes 360, and the next steps map that to 0.
        int transformRotation = referenceTransform.eulerAngles.z.RoundToIntLikeANormalPerson();

        if (oppositeDirection)
            transformRotation -= 180;

        // One wrap brings -180 to -1 and 360 into range before snapping. For example, 30 with
        // oppositeDirection becomes -150, then 210, then 180.
        transformRotation = RoundAngleDirectionToQuarterValue(CorrectNegativeAngleValueAlt(transformRotation));

        float halfDistance = distanceSpan / 2;

        if (transformRotation == 0)
        {
            if (generateOffset)
                return new Vector3(referenceTransform.position.x + distanceSpan, referenceTransform.position.y + RandomRangeNode(-halfDistance, halfDistance), floor);
            else
                return new Vector3(referenceTransform.position.x + distanceSpan, referenceTransform.position.y, floor);
        }
        else if (transformRotation == 90)
        {
            if (generateOffset)
                return new Vector3(referenceTransform.position.x + RandomRangeNode(-halfDistance, halfDistance), referenceTransform.position.y + distanceSpan, floor);
            else
                return new Vector3(referenceTransform.position.x, referenceTransform.position.y + distanceSpan, floor);
        }
        else if (transformRotation == 180)
        {
            if (generateOffset)
                return new Vector3(referenceTransform.position.x - distanceSpan, referenceTransform.position.y + RandomRangeNode(-halfDistance, halfDistance), floor);
            else
                return new Vector3(referenceTransform.position.x - distanceSpan, referenceTransform.position.y, floor);
        }
        else if (transformRotation == 270)
        {
            if (generateOffset)
                return new Vector3(referenceTransform.position.x + RandomRangeNode(-halfDistance, halfDistance), referenceTransform.position.y - distanceSpan, floor);
            else
                return new Vector3(referenceTransform.position.x, referenceTransform.position.y - distanceSpan, floor);
        }

        return new Vector3(referenceTransform.position.x, referenceTransform.position.y, floor);
    }


    #region EXPENSIVE

    /// <summary>
    /// Rounds both vectors to whole numbers first, with banker's rounding, so it tests whether they
    /// fall on the same cell: (1.4, 2) equals (0.6, 2) because both become (1, 2).
    /// </summary>
    public static bool Vector2Equals(Vector2 vector, Vector2 compareVector)
    {
        vector = vector.RoundVectorToInt();
        compareVector = compareVector.RoundVectorToInt();

        return Mathf.Approximately(vector.x, compareVector.x) && Mathf.Approximately(vector.y, compareVector.y);
    }


    /// <summary>
    /// Writes out by hand the same translate-rotate-scale matrix that Matrix4x4.TRS builds. The
    /// upper 3x3 block is the quaternion's rotation matrix with column j scaled by scale's j
    /// component, and the last column is the translation. This overload takes an int2 cell and puts
    /// translation z at 0. The quaternion must have unit length for the block to be a pure
    /// rotation.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void CreateMatrix(int2 position, Quaternion quaternion, Vector3 scale, out Matrix4x4 result)
    {
        float xx = quaternion.x * quaternion.x;
        float yy = quaternion.y * quaternion.y;
        float zz = quaternion.z * quaternion.z;
        float xy = quaternion.x * quaternion.y;
        float zw = quaternion.z * quaternion.w;
        float zx = quaternion.z * quaternion.x;
        float yw = quaternion.y * quaternion.w;
        float yz = quaternion.y * quaternion.z;
        float xw = quaternion.x * quaternion.w;

        result.m00 = (1.0f - 2.0f * (yy + zz)) * scale.x;
        result.m10 = 2.0f * (xy + zw) * scale.x;
        result.m20 = 2.0f * (zx - yw) * scale.x;
        result.m30 = 0;

        result.m01 = 2.0f * (xy - zw) * scale.y;
        result.m11 = (1.0f - 2.0f * (zz + xx)) * scale.y;
        result.m21 = 2.0f * (yz + xw) * scale.y;
        result.m31 = 0;

        result.m02 = 2.0f * (zx + yw) * scale.z;
        result.m12 = 2.0f * (yz - xw) * scale.z;
        result.m22 = (1.0f - 2.0f * (yy + xx)) * scale.z;
        result.m32 = 0;

        result.m03 = position.x;
        result.m13 = position.y;
        result.m23 = 0;
        result.m33 = 1;
    }

    /// <summary>
    /// Same matrix, with a full Vector3 translation that includes z.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void CreateMatrix(Vector3 position, Quaternion quaternion, Vector3 scale, out Matrix4x4 result)
    {
        float xx = quaternion.x * quaternion.x;
        float yy = quaternion.y * quaternion.y;
        float zz = quaternion.z * quaternion.z;
        float xy = quaternion.x * quaternion.y;
        float zw = quaternion.z * quaternion.w;
        float zx = quaternion.z * quaternion.x;
        float yw = quaternion.y * quaternion.w;
        float yz = quaternion.y * quaternion.z;
        float xw = quaternion.x * quaternion.w;

        result.m00 = (1.0f - 2.0f * (yy + zz)) * scale.x;
        result.m10 = 2.0f * (xy + zw) * scale.x;
        result.m20 = 2.0f * (zx - yw) * scale.x;
        result.m30 = 0;

        result.m01 = 2.0f * (xy - zw) * scale.y;
        result.m11 = (1.0f - 2.0f * (zz + xx)) * scale.y;
        result.m21 = 2.0f * (yz + xw) * scale.y;
        result.m31 = 0;

        result.m02 = 2.0f * (zx + yw) * scale.z;
        result.m12 = 2.0f * (yz - xw) * scale.z;
        result.m22 = (1.0f - 2.0f * (yy + xx)) * scale.z;
        result.m32 = 0;

        result.m03 = position.x;
        result.m13 = position.y;
        result.m23 = position.z;
        result.m33 = 1;
    }

    /// <summary>
    /// ref parameters refer to the caller's variables instead of copying the structs. They are only
    /// read here.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void CreateMatrix(ref Vector3 position, ref Quaternion quaternion, ref Vector3 scale, out Matrix4x4 result)
    {
        var xx = quaternion.x * quaternion.x;
        var yy = quaternion.y * quaternion.y;
        var zz = quaternion.z * quaternion.z;
        var xy = quaternion.x * quaternion.y;
        var zw = quaternion.z * quaternion.w;
        var zx = quaternion.z * quaternion.x;
        var yw = quaternion.y * quaternion.w;
        var yz = quaternion.y * quaternion.z;
        var xw = quaternion.x * quaternion.w;

        result.m00 = (1.0f - 2.0f * (yy + zz)) * scale.x;
        result.m10 = 2.0f * (xy + zw) * scale.x;
        result.m20 = 2.0f * (zx - yw) * scale.x;
        result.m30 = 0;

        result.m01 = 2.0f * (xy - zw) * scale.y;
        result.m11 = (1.0f - 2.0f * (zz + xx)) * scale.y;
        result.m21 = 2.0f * (yz + xw) * scale.y;
        result.m31 = 0;

        result.m02 = 2.0f * (zx + yw) * scale.z;
        result.m12 = 2.0f * (yz - xw) * scale.z;
        result.m22 = (1.0f - 2.0f * (yy + xx)) * scale.z;
        result.m32 = 0;

        result.m03 = position.x;
        result.m13 = position.y;
        result.m23 = position.z;
        result.m33 = 1;
    }

    /// <summary>
    /// Joins the points of every path, in order, into one list. For the last Backward path seen,
    /// reverseIndex is the point count of the path just before it, or the list length so far when
    /// that Backward path is the first one. -1 means no path was Backward. A null or empty list
    /// gives a one-point path at position, with z dropped.
    /// </summary>
    public static VehicleNonNodePath GetVehicleNonNodePath(List<BezierPathHandler> paths, Vector3 position)
    {
        if (paths == null)
            return new VehicleNonNodePath(new List<Vector2> { position }, -1);
        else
        {
            if (paths.Count > 0)
            {
                List<Vector2> listToReturn = new List<Vector2>();

                int reverseIndex = -1;

                for (int i = 0; i < paths.Count; i++)
                {
                    listToReturn.AddRange(paths[i].Path.GetPoints());

                    if (paths[i].pathDirection == PathDirection.Backward)
                    {
                        if (i > 0)
                            reverseIndex = paths[i - 1].Path.GetPoints().Count;
                        else
                            reverseIndex = listToReturn.Count;
                    }
                }

                return new VehicleNonNodePath(listToReturn, reverseIndex);
            }
            else
                return new VehicleNonNodePath(new List<Vector2> { position }, -1);
        }
    }

    /// <summary>
    /// Returns the part of the path that comes after the point nearest to vehicleRequestPosition.
    /// With points A, B and C and B nearest, the index is 2 and the result is [C]. When the last
    /// point is nearest, the index stays on it and the result has one point.
    /// </summary>
    public static List<Vector2> RefinePath(List<Vector2> listToReturn, Vector3 vehicleRequestPosition)
    {
        // The starting distance is one million units, so points farther than that are never
        // chosen, leaving index 0 and the whole list. An empty list also keeps index 0 and returns
        // an empty range. Distances ignore z.
        float distanceToVector = 1000000;
        int index = 0;

        for (int i = 0; i < listToReturn.Count; i++)
        {
            float distanceResult = GetDistance(vehicleRequestPosition, listToReturn[i]);

            if (distanceResult < distanceToVector)
            {
                distanceToVector = distanceResult;
                index = i + 1 < listToReturn.Count ? i + 1 : i;
            }
        }

        return listToReturn.GetRange(index, listToReturn.Count - index);
    }
    /// <summary>
    /// Rounds rotation to whole degrees. At 90 or -270 the start moves by -size.x and the end by
    /// +size.x in x. At 270 or -90 the same happens in y with size.y. At 180 the two points swap.
    /// Any other angle, 0 included, returns the inputs unchanged.
    /// </summary>
    public static void GetRotatedBorderPositions(Vector2 startPos, Vector2 endPos, Vector2 size, float rotation, out Vector2 newStartPos, out Vector2 newEndPos)
    {
        int roundedRotation = Mathf.RoundToInt(rotation);

        switch (roundedRotation)
        {
            case 90:
            case -270:
                {
                    newStartPos = new Vector2(startPos.x - size.x, startPos.y);
                    newEndPos = new Vector2(endPos.x + size.x, endPos.y);
                    return;
                }
            case 270:
            case -90:
                {
                    newStartPos = new Vector2(startPos.x, startPos.y - size.y);
                    newEndPos = new Vector2(endPos.x, endPos.y + size.y);
                    return;
                }
            case 180:
                {
                    newStartPos = endPos;
                    newEndPos = startPos;
                    return;
                }
        }

        newStartPos = startPos;
        newEndPos = endPos;
    }

    /// <summary>
    /// Sorts coordinates into boxes only for a Normal world size; any other size gives Center. The
    /// tests run top to bottom and the first match wins, so y exactly 349 with x between 0 and 349
    /// gives Left. Anything outside every box, including a fractional x between 349 and 350, gives
    /// Back. Needs the AirportController singleton.
    /// </summary>
    public static CornerType GetUnlockableCorner(Vector2 position)
    {
        if (Singleton<AirportController>.Instance.AirportData.worldSizeType == WorldSize.Normal)
        {
            if (position.x >= 0 && position.x <= 349 && position.y >= 0 && position.y <= 349)
                return CornerType.Left;
            else if (position.x >= 0 && position.x <= 349 && position.y >= 349 && position.y <= 699)
                return CornerType.TopLeft;
            else if (position.x >= 350 && position.x <= 699 && position.y >= 0 && position.y <= 349)
                return CornerType.Center;
            else if (position.x >= 350 && position.x <= 699 && position.y >= 350 && position.y <= 699)
                return CornerType.Left;
            else
                return CornerType.Back;
        }

        return CornerType.Center;
    }

    /// <summary>
    /// Returns the component-wise max of the two points when isStartPos is true and the
    /// component-wise min otherwise. A drag from (2, 8) to (6, 3) yields corners (6, 8) and (2, 3),
    /// whichever way it was made.
    /// </summary>
    public static Vector2 GetAlteredPositionForDrag(this Vector2 startPos, Vector2 endPos, bool isStartPos)
    {
        if (isStartPos)
            return new Vector2(Math.Max(startPos.x, endPos.x), Math.Max(startPos.y, endPos.y));
        else
            return new Vector2(Math.Min(startPos.x, endPos.x), Math.Min(startPos.y, endPos.y));
    }

    /// <summary>
    /// The parse ignores letter case. Enum.TryParse also accepts numeric strings such as "3", and
    /// these succeed even when no member has that value.
    /// </summary>
    public static bool TryParseToSpecificZone(string zoneType, out SpecificZoneType specificZone)
    {
        return Enum.TryParse(zoneType, true, out specificZone);
    }

    /// <summary>
    /// Same case-insensitive parse into the generic zone enum.
    /// </summary>
    public static bool TryParseToGenericZone(string zoneType, out GenericZoneType genericZone)
    {
        return Enum.TryParse(zoneType, true, out genericZone);
    }

    /// <summary>
    /// Pads to at least two characters: 5 gives "05", 12 stays "12", and 123 stays "123", because
    /// PadLeft never truncates.
    /// </summary>
    public static string AddZeroPad<T>(T digit) where T : IComparable<T>
    {
        return digit.ToString().PadLeft(2, '0');
    }

    #region Get random and special VALUE

    /// <summary>
    /// Unity's float Random.Range, where both bounds can be returned.
    /// </summary>
    public static float RandomRangeF(float min, float max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// Rounds both bounds with banker's rounding, then adds one to max because Unity's int
    /// Random.Range excludes it. (0, 3) draws from 0 to 3, and (0.4, 2.5) becomes (0, 2) and draws
    /// from 0 to 2. When the rounded bounds are equal, that value is returned without a draw.
    /// </summary>
    public static int RandomRangeI(float min, float max)
    {
        int newMin = (int)Math.Round(min);
        int newMax = (int)Math.Round(max);

        if (newMin == newMax)
            return newMin;

        newMax++;

        return Random.Range(newMin, newMax); //Max is exclusive
    }

    /// <summary>
    /// Draws each axis on its own within its bounds.
    /// </summary>
    public static Vector3 RandomRangeVector(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
    {
        return new Vector3(RandomRangeF(minX, maxX), RandomRangeF(minY, maxY), RandomRangeF(minZ, maxZ));
    }

    /// <summary>
    /// Symmetric ranges: (1, 2, 0) gives x in [-1, 1], y in [-2, 2] and z = 0.
    /// </summary>
    public static Vector3 RandomRangeVector(float valueX, float valueY, float valueZ)
    {
        return new Vector3(RandomRangeF(-valueX, valueX), RandomRangeF(-valueY, valueY), RandomRangeF(-valueZ, valueZ));
    }

    #endregion

    #region Get random and special INDEX

    /// <summary>
    /// Picks an element with equal chance for each. The array must not be empty, because an empty
    /// one still produces index 0.
    /// </summary>
    public static T RandomItemInCollection<T>(this T[] array)
    {
        return array[RandomIndexInCollection(array)];
    }

    /// <summary>
    /// ElementAt walks Values step by step, so each call can take up to Count steps. The
    /// dictionary's enumeration order decides which value an index maps to.
    /// </summary>
    public static TV RandomItemInCollection<TK,TV>(Dictionary<TK, TV> dictionary)
    {
        return dictionary.Values.ElementAt(RandomRangeI(0, dictionary.Count - 1));
    }

    /// <summary>
    /// IList overload with the same rule: the list must not be empty.
    /// </summary>
    public static T RandomItemInCollection<T>(this IList<T> list)
    {
        return list[RandomIndexInCollection(list)];
    }

    /// <summary>
    /// Gives an index from 0 to Length - 1, both included, through RandomRangeI.
    /// </summary>
    public static int RandomIndexInCollection<T>(this T[] array)
    {
        return RandomRangeI(0, array.Length - 1);
    }

    /// <summary>
    /// Same range, drawn from the locked System.Random instead of UnityEngine.Random.
    /// </summary>
    public static int RandomIndexInCollectionThreadSafe<T>(this T[] array)
    {
        return RandomRangeThreadSafe(0, array.Length - 1);
    }

    /// <summary>
    /// IList overload of the locked index draw.
    /// </summary>
    public static int RandomIndexInCollectionThreadSafe<T>(IList<T> list)
    {
        return RandomRangeThreadSafe(0, list.Count - 1);
    }

    /// <summary>
    /// IList overload drawn with UnityEngine.Random.
    /// </summary>
    public static int RandomIndexInCollection<T>(IList<T> list)
    {
        return RandomRangeI(0, list.Count - 1);
    }

    #region NODES

    /// <summary>
    /// Snaps a random value to the 0.5 grid, so a draw of 1.3 becomes 1.5. Math.Round sends ties to
    /// the even number, so 1.25, which is 2.5 steps, becomes 1.0.
    /// </summary>
    public static float RandomRangeNode(float min, float max)
    {
        return RoundToNearestGivenNumber(RandomRangeF(min, max), 0.5f);
    }

    #endregion

    #endregion

    /// <summary>
    /// Divides by the step, rounds with ties to even, and multiplies back. 7.3 with step 2 is 3.65
    /// steps, which rounds to 4 and gives 8.
    /// </summary>
    public static float RoundToNearestGivenNumber(float nbrToRound, float roundValue)
    {
        return ((float)Math.Round(nbrToRound / roundValue)) * roundValue;
    }

    /// <summary>
    /// Extension form of RoundToNearestGivenNumber.
    /// </summary>
    public static float RoundToNearest(this float v, float roundValue)
    {
        return RoundToNearestGivenNumber(v, roundValue);
    }

    /// <summary>
    /// Adds 0.5 and truncates toward zero, so 2.5 gives 3 and 2.4 gives 2. Negative values also
    /// truncate toward zero: -0.7 gives 0 and -1.7 gives -1.
    /// </summary>
    public static int RoundToIntLikeANormalPerson(this float valueToRound)
    {
        return (int)(valueToRound + 0.5f);
    }

    /// <summary>
    /// Integer division rounded up for positive operands: 7 / 2 is 3 remainder 1, which gives 4,
    /// while 8 / 2 gives 4. A y of 0 throws DivideByZeroException.
    /// </summary>
    public static int DivideRoundingUp(int x, int y)
    {
        int result = Math.DivRem(x, y, out int remainder);

        if (remainder != 0)
            return result + 1;
        else
            return result;
    }

    #region TO BETTER DEAL WITH FLOOR <--> INDEX

    /// <summary>
    /// Floor indices are offset by 2, so floor -2 maps to index 0 and floor 0 to index 2.
    /// GetFloorByIndex undoes this.
    /// </summary>
    public static int GetIndexByFloor(this int floor)
    {
        return floor + 2;
    }

    public static int GetFloorByIndex(this int index)
    {
        return index - 2;
    }

    #endregion

    #region CONVERT POS TO INDEX & VICE VERSA

    /// <summary>
    /// Scales a world coordinate to a grid cell and truncates: pos 50 in a 100-unit world on a
    /// 200-cell grid gives 100. GetPosByIndex goes the other way and returns the cell's lower edge.
    /// </summary>
    public static int GetIndexByPos(float pos, int worldSize, int gridSize)
    {
        return (int)(gridSize * (pos / worldSize));
    }

    public static float GetPosByIndex(int index, int worldSize, int gridSize)
    {
        return (worldSize * ((float)index / gridSize));
    }

    #endregion

    #region 1D

    /// <summary>
    /// Row-major flattening with x changing fastest, then y, then z. With sizeX 10 and sizeY 5, (3,
    /// 2, 1) gives 1 * 50 + 2 * 10 + 3 = 73.
    /// </summary>
    public static int To1D(int x, int y, int z, int sizeX, int sizeY)
    {
        return z * sizeX * sizeY + y * sizeX + x;
    }

    /// <summary>
    /// Two-dimensional form: (3, 2) with sizeX 10 gives 23.
    /// </summary>
    public static int To1D(int x, int y, int sizeX)
    {
        return y * sizeX + x;
    }

    #endregion



    /// <summary>
    /// Front adds and every other direction subtracts, with one wrap into 0 to 359: 350 + 20 gives
    /// 10, and 10 - 30 gives 340. Only one wrap is applied, so changeAmount is expected to stay
    /// within 0 to 360 and the input angle within 0 to 359.
    /// </summary>
    public static int AlterAngleValueByInputValue(int originalAngleValue, int changeAmount, DirectionNonCompass direction = DirectionNonCompass.Front)
    {
        if (direction == DirectionNonCompass.Front)
        {
            int result = originalAngleValue + changeAmount;
            if(result >= 360)
                result -= 360;
            return result;
        }
        else
        {
            int result = originalAngleValue - changeAmount;
            if (result < 0)
                return result + 360;
            else
                return result;
        }
    }

    //SANITIZE---------------
    #region ROTOTION - VALUES

    public static int CorrectNegativeAngleValue(int rotation)
    {
        // Maps only the exact values 360, -90, -180 and -270 to their positive equivalents. Any
        // other angle, such as -45, comes back unchanged.
        if (rotation == 0 || rotation == 360)
            rotation = 0;
        else if (rotation == -90)
            rotation = 270;
        else if (rotation == -180)
            rotation = 180;
        else if (rotation == -270)
            rotation = 90;

        return rotation;
    }

    /// <summary>
    /// Applies one wrap: -30 becomes 330 and 400 becomes 40, but -400 only reaches -40. Inputs are
    /// therefore expected within -360 to 720.
    /// </summary>
    public static float CorrectNegativeAngleValueAlt(float rotation)
    {
        if (rotation < 0)
            rotation = 360 + rotation;
        else if (rotation >= 360)
            rotation = 0 + (rotation - 360);

        return rotation;
    }

    /// <summary>
    /// Integer twin of the float version, with the same single wrap.
    /// </summary>
    public static int CorrectNegativeAngleValueAlt(this int rotation)
    {
        if (rotation < 0)
            rotation = 360 + rotation;
        else if (rotation >= 360)
            rotation = rotation - 360;

        return rotation;
    }

    /// <summary>
    /// Rounds down to the quarter below: 89 gives 0, 90 gives 90 and 359 gives 270. Values outside
    /// 0 to 359 come back unchanged.
    /// </summary>
    public static int RoundAngleToQuarterValue(this int rotation)
    {
        if (rotation >= 0 && rotation < 90)
            return 0;
        if (rotation >= 90 && rotation < 180)
            return 90;
        if (rotation >= 180 && rotation < 270)
            return 180;
        if (rotation >= 270 && rotation < 360)
            return 270;

        return rotation;
    }

    /// <summary>
    /// Snaps to the nearest quarter, with boundaries at 45, 135, 225 and 315 going to the higher
    /// quarter: 44 gives 0, 45 gives 90 and 315 gives 0. Any value below 45, negatives included,
    /// gives 0.
    /// </summary>
    public static int RoundAngleDirectionToQuarterValue(int rotation)
    {
        if (rotation >= 315 || rotation < 45)
            return 0;
        if (rotation >= 45 && rotation < 135)
            return 90;
        if (rotation >= 135 && rotation < 225)
            return 180;
        if (rotation >= 225 && rotation < 315)
            return 270;

        Debug.Log("HEREE " + rotation);

        return rotation;
    }

    #endregion

    /// <summary>
    /// Returns a fraction, not a value times 100: 25 of 200 gives 0.125. A whole of zero returns 0
    /// instead of dividing.
    /// </summary>
    public static float CalculatePercentage(float partValue, float wholeValue)
    {
        if(wholeValue != 0)
            return partValue / wholeValue;
        return 0;
    }
    /// <summary>
    /// Complement of a 0 to 1 fraction: 0.25 gives 0.75.
    /// </summary>
    public static float ReversePercentageValue(float percentageValue)
    {
        return 1 - percentageValue;
    }

    /// <summary>
    /// Octile grid distance in which a straight step costs 10 and a diagonal step 14, which
    /// approximates 10 times the square root of 2. For dx 5 and dy 2 it is 14 * 2 + 10 * 3 = 58.
    /// The coordinate differences are truncated toward zero by the casts.
    /// </summary>
    public static int GetAStarDistance(Vector2 nodeA, Vector2 nodeB)
    {
        int distX = Abs((int)(nodeA.x - nodeB.x));
        int distY = Abs((int)(nodeA.y - nodeB.y));

        if (distX > distY)
            return 14 * distY + 10 * (distX - distY);

        return 14 * distX + 10 * (distY - distX);
    }

    /// <summary>
    /// Absolute value without a branch. x &gt;&gt; 31 is 0 for non-negative x and -1 for negative
    /// x. For -5, -5 ^ -1 is 4 and 4 - (-1) is 5; non-negative values pass through unchanged.
    /// </summary>
    private static int Abs(int x)
    {
        return (x ^ (x >> 31)) - (x >> 31);
    }

    /// <summary>
    /// Samples Unity's Perlin noise on a grid indexed [x, y], with values roughly between 0 and 1.
    /// One random offset of up to 100000 is added to both axes, so each call gives a different map.
    /// scale sets the spacing between samples; zero or negative is raised to 0.0001, since a scale
    /// of 0 would sample the same point for every cell.
    /// </summary>
    public static float[,] GenerateNoiseMap(int mapWidth, int mapHeight, float scale)
    {
        float[,] noiseMap = new float[mapWidth, mapHeight];

        if (scale <= 0)
        {
            scale = 0.0001f;
        }

        float offset = RandomRangeF(0, 100000);

        for (int y = 0; y < mapHeight; y++)
        {
            for (int x = 0; x < mapWidth; x++)
            {
                float sampleX = (x + offset) * scale;
                float sampleY = (y + offset) * scale;

                float perlinValue = Mathf.PerlinNoise(sampleX, sampleY);
                noiseMap[x, y] = perlinValue;
            }
        }

        return noiseMap;
    }

    #endregion

    #endregion

    /// <summary>
    /// Calls setValue with values[0], values[1] or values[2] for Small, Medium or Large. If the
    /// array is too short for that size, or size is some other value, setValue is not called at
    /// all.
    /// </summary>
    public static void SetValueBasedOnSize<T>(ThreeStepScale size, Action<T> setValue, params T[] values)
    {
        switch (size)
        {
            case ThreeStepScale.Small:
                {
                    if (values.Length > 0)
                        setValue(values[0]);
                    break;
                }
            case ThreeStepScale.Medium:
                {
                    if (values.Length > 1)
                        setValue(values[1]);
                    break;
                }
            case ThreeStepScale.Large:
                {
                    if (values.Length > 2)
                        setValue(values[2]);
                    break;
                }
        }
    }

    /// <summary>
    /// Compares element by element. Returns false when either array is null, even when both are,
    /// and on a length mismatch before reading any element.
    /// </summary>
    public static bool ByteEquals(this byte[] x, byte[] y)
    {
        if (x == null || y == null || x.Length != y.Length)
            return false;

        for (int i = 0; i != x.Length; i++)
            if (x[i] != y[i])
                return false;

        return true;
    }

    #region MATH

    #region Conversions

    /// <summary>
    /// Returns min when val is below it, otherwise max when val is above it. If min is greater than
    /// max, the min test runs first.
    /// </summary>
    public static byte Clamp(this byte val, byte min, byte max)
    {
        if (val.CompareTo(min) < 0) return min;
        else if (val.CompareTo(max) > 0) return max;
        else return val;
    }

    #region Clamp

    /// <summary>
    /// Wraps Mathf.Clamp, so callers can write value.Clamp(min, max).
    /// </summary>
    public static float Clamp(this float val, float min, float max)
    {
        return UnityEngine.Mathf.Clamp(val, min, max);
    }

    public static int Clamp(this int val, int min, int max)
    {
        return UnityEngine.Mathf.Clamp(val, min, max);
    }

    /// <summary>
    /// Generic clamp through CompareTo, so it works with any comparable type such as string or
    /// DateTime.
    /// </summary>
    public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
    {
        if (val.CompareTo(min) < 0) return min;
        else if (val.CompareTo(max) > 0) return max;
        else return val;
    }

    #endregion

    #region Clamp Min

    /// <summary>
    /// Lower bound only, with float.MaxValue as the upper bound: 3f.ClampMin(5) gives 5.
    /// </summary>
    public static float ClampMin(this float val, float min)
    {
        return UnityEngine.Mathf.Clamp(val, min, float.MaxValue);
    }

    public static int ClampMin(this int val, int min)
    {
        return UnityEngine.Mathf.Clamp(val, min, int.MaxValue);
    }

    /// <summary>
    /// Generic lower bound through CompareTo.
    /// </summary>
    public static T ClampMin<T>(this T val, T min) where T : IComparable<T>
    {
        if (val.CompareTo(min) < 0) return min;
        else return val;
    }

    #endregion

    #region Clamp Max

    /// <summary>
    /// Upper bound only, with int.MinValue as the lower bound.
    /// </summary>
    public static int ClampMax(this int val, int max)
    {
        return UnityEngine.Mathf.Clamp(val, int.MinValue, max);
    }

    public static float ClampMax(this float val, float max)
    {
        return UnityEngine.Mathf.Clamp(val, float.MinValue, max);
    }

    /// <summary>
    /// Generic upper bound through CompareTo.
    /// </summary>
    public static T ClampMax<T>(this T val, T max) where T : IComparable<T>
    {
        if (val.CompareTo(max) > 0) return max;
        else return val;
    }

    #endregion

    #endregion

    #region METRIC / IMPERIAL LENGTH

    /// <summary>
    /// Multiplies by the number of feet in a metre, computing in double before narrowing to float.
    /// </summary>
    public static float ConvertMToFeet(float meter)
    {
        return (float)(meter * 3.2808399);
    }

    /// <summary>
    /// Multiplies by the number of miles in a kilometre.
    /// </summary>
    public static float ConvertKMToMiles(double km)
    {
        return (float)(km * 0.621371);
    }

    /// <summary>
    /// N0 formats with no decimals and the current culture's group separator, so 1000 metres gives
    /// "3,281 FT" under an English culture. The unit setting is read on every call.
    /// </summary>
    public static string GetCorrectedLengthAsStringBasedMeter(float meter)
    {
        if (GameSettingManager.UnitSystem == UnitSystem.Metric)
            return meter.ToString("N0") + " M";
        else
            return ConvertMToFeet(meter).ToString("N0") + " FT";
    }

    #endregion

    /// <summary>
    /// Degrees to radians in double: 180 gives pi.
    /// </summary>
    public static double DegreeToRadian(double angle)
    {
        return (Math.PI * angle / 180.0);
    }

    #region Values

    /// <summary>
    /// Right angles for GetRandomQuarterAngleValue, which picks one of them with equal chance.
    /// </summary>
    private static readonly int[] angleQuarterValues = { 0, 90, 180, 270 };

    public static int GetRandomQuarterAngleValue()
    {
        return RandomItemInCollection(angleQuarterValues);
    }

    /// <summary>
    /// Whole degrees from 0 to 359, both included, through RandomRangeI.
    /// </summary>
    public static int GetRandomRotationI()
    {
        return RandomRangeI(0, 359);
    }

    /// <summary>
    /// A float draw between 0 and 359, so values between 359 and 360 never come out.
    /// </summary>
    public static float GetRandomRotationF()
    {
        return RandomRangeF(0, 359);
    }

    #endregion

    #endregion

    /// <summary>
    /// Counts calls and returns true once every maxValue + 1 calls. With maxValue 3, the first
    /// three calls return false; the fourth pushes counter to 4, resets it to 0 and returns true.
    /// The count lives in the caller's variable, which is passed by ref.
    /// </summary>
    public static bool CheckCounter(ref int counter, int maxValue)
    {
        counter++;
        if (counter > maxValue)
        {
            counter = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 1023 matches the largest instance count that one Graphics.DrawMeshInstanced call accepts.
    /// </summary>
    public readonly static int maxInstancesPerBatch = 1023;

    public static readonly Vector3 vectorUp = Vector3.up;
    public static readonly Vector3 vectorRight = Vector3.right;
    public static readonly Vector3 vectorLeft = Vector3.left;
    public static readonly Vector3 vectorCarryRight = new Vector3(0, -1, 0.3f);
    public static readonly Vector3 vectorCarryLeft = new Vector3(0, 1, 0.3f);

    /// <summary>
    /// 1 square metre is about 10.76391 square feet. The key strings below are localization keys
    /// for the unit labels.
    /// </summary>
    public readonly static float squareMeterConversion = 10.76391f;
    public readonly static string squareMeterText = "m²";
    public readonly static string squareFeetText = "ft²";
    public readonly static string squareMeterTextKey = "short-unit.key.square-meter";
    public readonly static string squareFeetTextKey = "short-unit.key.square-feet";

    /// <summary>
    /// Repeated entries act as weights when an element is picked with equal chance, e.g. with
    /// RandomItemInCollection: here 0 comes up with 7/15, 1 with 5/15 and 2 with 3/15.
    /// </summary>
    public static int[] threatLevels = new int[] { 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2 };
    /// <summary>
    /// Same weighting scheme: of the 22 entries, 4 are 0, 10 are 1, 7 are 2 and 1 is 3.
    /// </summary>
    public static int[] bagCount = new int[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 2, 3 };

    /// <summary>
    /// Boundaries of the day phases read by GetDayStateFromDateTime and GetDayStateFromTimeSpan.
    /// Each phase starts at its time and ends just before the next one, and night wraps past
    /// midnight to morning.
    /// </summary>
    public static TimeSpan morningTime = new TimeSpan(06, 00, 00);
    public static TimeSpan forenoonTime = new TimeSpan(10, 00, 00);
    public static TimeSpan noonTime = new TimeSpan(12, 00, 00);
    public static TimeSpan afternoonTime = new TimeSpan(14, 00, 00);
    public static TimeSpan eveningTime = new TimeSpan(18, 00, 00);
    public static TimeSpan nightTime = new TimeSpan(22, 00, 00);

    #region ENUM STRING CACHE

    /// <summary>
    /// Names of four Mood values, filled in by the static constructor so callers can compare or
    /// show them without calling ToString each time.
    /// </summary>
    public static string extremelySatisfiedString = "";
    public static string somewhatSatisfiedString = "";
    public static string somewhatUnsatisfiedString = "";
    public static string extremelyUnsatisfiedString = "";

    /// <summary>
    /// Runs once, after the static field initializers and before the first access to any static
    /// member of Utils, so these strings are set before any caller can read them.
    /// </summary>
    static Utils()
    {
        extremelySatisfiedString = Mood.ExtremelySatisfied.ToString();
        somewhatSatisfiedString = Mood.SomewhatSatisfied.ToString();
        somewhatUnsatisfiedString = Mood.SomewhatUnsatisfied.ToString();
        extremelyUnsatisfiedString = Mood.ExtremelyUnsatisfied.ToString();
    }

    #endregion

    /// <summary>
    /// Absolute tolerance, with the threshold included: 1 and 1.005 match under the default 0.01,
    /// while 1 and 1.02 do not.
    /// </summary>
    public static bool Approximately(float a, float b, float threshold = 0.01f)
    {
        return Math.Abs(a - b) <= threshold;
    }

    /// <summary>
    /// Mathf.Approximately, unlike Approximately above, uses a tolerance that grows with the size
    /// of the values.
    /// </summary>
    public static bool IsApproximate(this float a, float b)
    {
        return Mathf.Approximately(a, b);
    }

    /// <summary>
    /// Passes obj to action and returns nothing, so an action can be chained onto an expression,
    /// e.g. GetComponent&lt;T&gt;().Let(c =&gt; ...).
    /// </summary>
    public static void Let<T>(this T obj, Action<T> action)
    {
        action(obj);
    }

    public static readonly string noLitLayer = "NonLit";
    public static readonly string defaultLayer = "Default";
    public static readonly string belowObjectsLayer = "BelowObjects";
    public static readonly string wallsLayer = "Walls";

    /// <summary>
    /// alphabet[i] is the i-th capital letter for i from 0 to 25.
    /// </summary>
    public static readonly string[] alphabet = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

    /// <summary>
    /// Same list as hireableEmployeeTypes without Executives and Admin, in the same order.
    /// </summary>
    public static readonly EmployeeType[] nonExecutiveEmployeeTypes = new EmployeeType[] { EmployeeType.PassengerServiceAgent, EmployeeType.SecurityOfficer, EmployeeType.Janitor, EmployeeType.ServiceTechnician, EmployeeType.RampAgent };
    public static readonly EmployeeType[] hireableEmployeeTypes = new EmployeeType[] { EmployeeType.PassengerServiceAgent, EmployeeType.SecurityOfficer, EmployeeType.Janitor, EmployeeType.ServiceTechnician, EmployeeType.RampAgent, EmployeeType.Executives, EmployeeType.Admin };

    /// <summary>
    /// Holds 18 layer names. Positions match GetSortingLayerIndex through Walls at 12; after that
    /// this array goes on to 13, 14 and so on, while GetSortingLayerIndex returns 12.
    /// </summary>
    public static string[] sortingLayers = new string[] { "Default", "Background", "Ground", "BelowStructures", "AboveStructures", "Zones", "SeatingObjects", "PersonBelow", "VehicleBelow", "BelowObjects", "PersonAbove", "VehicleAbove", "Walls", "Aircraft", "AboveObjects", "Weather", "SpriteOverlay", "Grid" };

    public static readonly string[] lowUniversities = new string[] { "Hampson Community College", "Ruff Community College", "Misurra State College", "Dump & Hack High", "John Bauwer School" };
    public static readonly string[] normalUniversities = new string[] { "Schueil University", "Cantoa High", "Caloba School of Education", "Entire University", "Alohi High" };
    public static readonly string[] engineeringUniversities = new string[] { "LTG School of Engineering", "Messa Tech High", "NIT", "Redfurd MechEng", "Kuala Engineering University" };
    public static readonly string[] prestigeUniversities = new string[] { "Hurvurd University", "Stenfård University", "Uxfurd University", "Proncetun University", "Borkley University" };

    public static readonly string[] lowCompanies = new string[] { "Wullmart", "Folesom Foods", "PAP", "D&P", "ProLasp", "Sloppy Moe's", "EIN OIL", "Crude Oil Industries", "McLondahls", "H&N" };
    public static readonly string[] engineeringCompanies = new string[] { "Zalreno Flight Engineering", "a competing airport", "Böeing Engineering", "Airboss", "Dromedardier", "SpaceQ", "NYSA", "United Lunch Alliance" };
    public static readonly string[] prestigeCompanies = new string[] { "Hooli AB", "Zalreno Consulting", "Gaagle", "Mocrisoft", "McKonsey Consulting", "PVC", "Amasons", "Pructer & Gnarble" };

    /// <summary>
    /// The entries are localization keys, not display text.
    /// </summary>
    public static readonly string[] availableDegrees = new string[] { "available-degrees.key.bachelor", "available-degrees.key.master", "available-degrees.key.phd" };
    public static readonly string[] availableDegreesProfessional = new string[] { "available-degrees.key.professional" };
    public static readonly string[] availableDegreesNoDegree = new string[] { "available-degrees.key.no-degree" };

    public static readonly string[] availInformation = new string[] { "available-info.key.dancing", "available-info.key.cooking", "available-info.key.studying", "available-info.key.djing", "available-info.key.writing", "available-info.key.sheltering", "available-info.key.kernel", "available-info.key.homeless", "available-info.key.coding", "available-info.key.piloting" };

    /// <summary>
    /// A fixed culture for GetDateTimeFromString, so parsing the stored date formats does not
    /// depend on the player's own culture.
    /// </summary>
    private static readonly System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture("sv-SE");

    public static void ThisMethodIsOnlyHereToMessWithJalvavanIHopeItIsNeverFoundBecauseIMightGetFiredAndTheProblemIsMelverenIsOnMySideHelpIDontKnowWhatToDo()
    {
        Debug.Log("lol");
    }

    /// <summary>
    /// Metric shows litres with no decimals. Otherwise litres are multiplied by 0.26417205, the US
    /// gallons in a litre, and a localized unit suffix is added.
    /// </summary>
    public static string VolumeString(float value)
    {
        if (GameSettingManager.UnitSystem == UnitSystem.Metric)
            return value.ToString("N0") + "L";
        else
            return (value * 0.26417205f).ToString("N0") + LocalizationManager.GetLocalizedValue("FuelDepotController.cs.key.31");
    }

    /// <summary>
    /// Upper-cases only the first character, using the current culture, and keeps the rest. An
    /// empty string throws, because text[0] does not exist.
    /// </summary>
    public static string FirstToUpper(this string text)
    {
        return text[0].ToString().ToUpper() + text.Substring(1);
    }

    #region Rotation & Corner Methods 

    /// <summary>
    /// Returns the four corners of a rectangle centred on position and rotated by zRotation
    /// degrees. hypotenus is half the diagonal, and sinA holds the angle in radians between that
    /// half-diagonal and the x axis. At zero rotation the corners come out top-right, bottom-right,
    /// bottom-left, top-left, so corners 0 and 2 are opposite. For size (4, 2) the half-diagonal is
    /// the square root of 5 and the angle about 26.57 degrees.
    /// </summary>
    private static Vector2[] GetCorners(Vector2 position, Vector2 size, float zRotation)
    {
        zRotation *= Mathf.Deg2Rad;

        float halfSizeX = size.x / 2;
        float halfSizeY = size.y / 2;

        float hypotenus = Mathf.Sqrt(Mathf.Pow(halfSizeX, 2) + Mathf.Pow(halfSizeY, 2));
        float sinA = Mathf.Asin((halfSizeY) / hypotenus);

        Vector2 newPos0 = new Vector2(hypotenus * Mathf.Cos(sinA + zRotation) + position.x, hypotenus * Mathf.Sin(sinA + zRotation) + position.y);
        Vector2 newPos1 = new Vector2(hypotenus * Mathf.Cos(-sinA + zRotation) + position.x, hypotenus * Mathf.Sin(-sinA + zRotation) + position.y);
        Vector2 newPos2 = new Vector2(hypotenus * Mathf.Cos(sinA + Mathf.PI + zRotation) + position.x, hypotenus * Mathf.Sin(sinA + Mathf.PI + zRotation) + position.y);
        Vector2 newPos3 = new Vector2(hypotenus * Mathf.Cos(Mathf.PI - sinA + zRotation) + position.x, hypotenus * Mathf.Sin(Mathf.PI - sinA + zRotation) + position.y);

        return new Vector2[] { newPos0, newPos1, newPos2, newPos3 };
    }

    /// <summary>
    /// Rotates rotater counter-clockwise about centre: (1, 0) rotated about the origin by 90
    /// degrees gives (0, 1).
    /// </summary>
    private static Vector2 RotatePoint(Vector2 rotater, Vector2 centre, float angleInDegrees)
    {
        float angleInRadians = angleInDegrees * Mathf.Deg2Rad;

        float cos = Mathf.Cos(angleInRadians);
        float sin = Mathf.Sin(angleInRadians);

        return new Vector2
        (
            cos * (rotater.x - centre.x) - (sin) * (rotater.y - centre.y) + centre.x,
            sin * (rotater.x - centre.x) + cos * (rotater.y - centre.y) + centre.y
        );
    }
    #endregion

    public static bool IsPointInTriangle(Vector2 point, Vector2 p1, Vector2 p2, Vector2 p3, bool edgeInclusive = true)
    {
        // Barycentric weights of point relative to the triangle p1, p2, p3. The point is inside
        // exactly when all three weights lie in 0..1. A weight of exactly 0 means the point is on
        // an edge line, and that case returns edgeInclusive when all weights lie in 0..1.
        double a = ((p2.y - p3.y) * (point.x - p3.x) + (p3.x - p2.x) * (point.y - p3.y)) / ((p2.y - p3.y) * (p1.x - p3.x) + (p3.x - p2.x) * (p1.y - p3.y));
        // If the three vertices are collinear, the shared denominator is 0, a and b come out
        // infinite or NaN, and every range test below fails, so the method returns false.
        double b = ((p3.y - p1.y) * (point.x - p3.x) + (p1.x - p3.x) * (point.y - p3.y)) / ((p2.y - p3.y) * (p1.x - p3.x) + (p3.x - p2.x) * (p1.y - p3.y));
        double c = 1 - a - b;

        if ((a == 0 || b == 0 || c == 0) && a >= 0 && a <= 1 && b >= 0 && b <= 1 && c >= 0 && c <= 1)
            return edgeInclusive;

        if (a >= 0 && a <= 1 && b >= 0 && b <= 1 && c >= 0 && c <= 1)
            return true;

        return false;
    }

    #region Line Method
    
    /// <summary>
    /// Maps value1 linearly from one range to another and clamps it, returning the matching end
    /// value outside start1 to end1. Map(5, 0, 10, 100, 200) gives 150, and Map(-3, 0, 10, 100,
    /// 200) gives 100. The comparisons assume start1 is below end1.
    /// </summary>
    public static float Map(float value1, float start1, float end1, float start2, float end2)
    {
        if (value1 <= start1)
            return start2;
        else if (value1 >= end1)
            return end2;

        if(end1 == start1)
            return value1;    // avoid divide by 0

        var slope = (float)(end2 - start2) / (end1 - start1);

        return start2 + slope * (value1 - start1);
    }

    /// <summary>
    /// Clamps the input to inMin to inMax, scales it into outMin to outMax, then clamps again: (15,
    /// 10, 20, 0, 1) gives 0.5.
    /// </summary>
    public static float MapRangeClamped(float value, float inMin, float inMax, float outMin, float outMax)
    {
        value = Mathf.Clamp(value, inMin, inMax);
        return Mathf.Clamp(((value - inMin) / (inMax - inMin)) * (outMax - outMin) + outMin, outMin, outMax);
    }

    /// <summary>
    /// Computes a / (b + e^-(c * value - d)). With b = 1 this is a logistic curve rising from 0
    /// toward a, centred at value d / c with steepness c; a = 1, b = 1, c = 1, d = 0 at value 0
    /// gives 0.5.
    /// </summary>
    public static float CalculateSigmaoidal(float value, float a, float b, float c, float d)
    {
        return a / (b + Mathf.Exp(-(c * value - d)));
    }

    #endregion

    #region Distance Calc

    public static Vector2 GetRandom2DPointOutside(float xmin, float xmax, float ymin, float ymax)
    {
        // The first draw picks one of the four sides with equal chance. A second draw places the
        // point along that side, rounded to a whole number, so the point always lies on the
        // rectangle's border.
        float num = RandomRangeF(0, 1);

        if (num >= .75f)
            return new Vector2(xmin, Mathf.Round(RandomRangeF(ymin, ymax))); //LEFT
        else if (num >= .5f)
            return new Vector2(xmax, Mathf.Round(RandomRangeF(ymin, ymax))); //RIGHT
        else if (num >= .25f)
            return new Vector2(Mathf.Round(RandomRangeF(xmin, xmax)), ymin); //BOTTOM
        else
            return new Vector2(Mathf.Round(RandomRangeF(xmin, xmax)), ymax); //TOP
    }

    /// <summary>
    /// Spherical law of cosines on inputs in degrees. The central angle in degrees is multiplied by
    /// 60 nautical miles per degree, then 1.1515 statute miles per nautical mile, then 1.609344
    /// kilometres per mile, so the result is in kilometres.
    /// </summary>
    public static double GetDistanceBetweenCoordinates(double latitude1, double longitude1, double latitude2, double longitude2)
    {
        double theta = longitude1 - longitude2;
        return 60 * 1.1515 * (180 / Math.PI) * Math.Acos(Math.Sin(latitude1 * (Math.PI / 180)) * Math.Sin(latitude2 * (Math.PI / 180)) + Math.Cos(latitude1 * (Math.PI / 180)) * Math.Cos(latitude2 * (Math.PI / 180)) * Math.Cos(theta * (Math.PI / 180))) * 1.609344;
    }

    #endregion

    /// <summary>
    /// Circle test with areaSize as the radius, edge included. The Vector2 arguments widen to
    /// Vector3 with z 0 for GetDistance2D.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsPositionWithinArea(Vector2 objectPosition, float areaSize, Vector2 locationPoint)
    {
        return GetDistance2D(objectPosition, locationPoint) <= areaSize;
    }

    /// <summary>
    /// Axis-aligned box centred on objectPosition, with areaSize as the full width and height.
    /// Points on the edges count as inside.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsPositionWithinArea(Vector2 objectPosition, Vector2 areaSize, Vector2 locationPoint)
    {
        Vector2 xMinYMin = new Vector2(objectPosition.x - areaSize.x / 2, objectPosition.y - areaSize.y / 2);
        Vector2 xMaxYMax = new Vector2(objectPosition.x + areaSize.x / 2, objectPosition.y + areaSize.y / 2);

        return locationPoint.x >= xMinYMin.x && locationPoint.y >= xMinYMin.y && locationPoint.x <= xMaxYMax.x && locationPoint.y <= xMaxYMax.y;
    }

    /// <summary>
    /// Handles a rotated rectangle by cutting it along the diagonal between corners 0 and 2 into
    /// two triangles and testing each, edges included. rotation is in degrees.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsPointWithinRectangle(Vector2 rectangleCenter, Vector2 size, float rotation, Vector2 point)
    {
        Vector2[] rectanglePoints = GetCorners(rectangleCenter, size, rotation);

        return IsPointInTriangle(point, rectanglePoints[0], rectanglePoints[1], rectanglePoints[2], true) ||
               IsPointInTriangle(point, rectanglePoints[0], rectanglePoints[3], rectanglePoints[2], true);
    }

    /// <summary>
    /// Same box test, but first rejects points whose z, the floor, differs from the object's, using
    /// Mathf.Approximately.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsPositionWithinFloorArea(Vector3 objectPosition, Vector2 areaSize, Vector3 locationPoint)
    {
        if (!Mathf.Approximately(objectPosition.z, locationPoint.z))
            return false;

        Vector2 xMinYMin = new Vector2(objectPosition.x - areaSize.x / 2, objectPosition.y - areaSize.y / 2);
        Vector2 xMaxYMax = new Vector2(objectPosition.x + areaSize.x / 2, objectPosition.y + areaSize.y / 2);

        return locationPoint.x >= xMinYMin.x && locationPoint.y >= xMinYMin.y && locationPoint.x <= xMaxYMax.x && locationPoint.y <= xMaxYMax.y;
    }

    #region COLLECTIONS

    #region BASIC

    /// <summary>
    /// Fisher-Yates shuffle in place: each pass swaps slot n with a random slot from 0 to n, so
    /// every order is equally likely. Lists of 0 or 1 items are left as they are.
    /// </summary>
    public static void ShuffleList<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = random.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// Same algorithm on an array, changing it in place.
    /// </summary>
    public static void ShuffleArray<T>(ref T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            n--;
            int k = random.Next(n + 1);
            T value = array[k];
            array[k] = array[n];
            array[n] = value;
        }
    }

    /// <summary>
    /// Builds a new list with a's items followed by b's. Neither input is changed.
    /// </summary>
    public static List<T> CombineList<T>(this List<T> a, List<T> b)
    {
        List<T> returnList = new List<T>(a);

        returnList.AddRange(b);

        return returnList;
    }

    #region CheckConditions

    //Checks if any value fulfill a condition
    public static bool CheckCondition<T>(this T[] collection, Func<T, bool> condition)
    {
        // Stops at the first element that matches. An empty array returns false.
        for (int i = 0; i < collection.Length; i++)
            if (condition(collection[i]))
                return true;

        return false;
    }

    /// <summary>
    /// Tests equality through CompareTo returning 0 rather than through Equals.
    /// </summary>
    public static bool Contains<T>(this T[] array, T value) where T : IComparable
    {
        for (int i = 0; i < array.Length; i++)
            if (array[i].CompareTo(value) == 0)
                return true;

        return false;
    }

    /// <summary>
    /// Returns the smallest key from 1 upward that is not in use: keys {1, 2, 4} give 3, and an
    /// empty dictionary gives 1. Zero and negative keys play no part.
    /// </summary>
    public static int GetNextNumber<T>(Dictionary<int, T> dict)
    {
        int number = 1;

        while (dict.ContainsKey(number))
            number++;

        return number;
    }

    #endregion

    #region OPERATIONS

    #region Equals

    /// <summary>
    /// Stops at the first false. An empty sequence returns true.
    /// </summary>
    public static bool AllElementsTrue(IEnumerable<bool> array)
    {
        foreach (bool element in array)
            if (!element)
                return false;

        return true;
    }

    /// <summary>
    /// When 0 &lt; max &lt; Length, checks only the first max entries. Any other max, including 0,
    /// negatives or values at or past the end, checks the whole array.
    /// </summary>
    public static bool AllArrayElementsTrue(bool[] array, int max = 0)
    {
        if (max > 0)
        {
            if (max < array.Length)
            {
                for (int i = 0; i < max; i++)
                    if (!array[i])
                        return false;

                return true;
            }
            else
                return AllElementsTrue(array);
        }
        else
            return AllElementsTrue(array);
    }

    /// <summary>
    /// Returns an array with y's items after x's. x is a local copy of the reference, so
    /// Array.Resize points that local at the grown array, and the caller's variable still refers to
    /// the original.
    /// </summary>
    public static T[] Concat<T>(this T[] x, T[] y)
    {
        if (x == null) throw new ArgumentNullException("x");
        if (y == null) throw new ArgumentNullException("y");

        int oldLen = x.Length;
        Array.Resize<T>(ref x, x.Length + y.Length);
        Array.Copy(y, 0, x, oldLen, y.Length);

        return x;
    }

    /// <summary>
    /// Enqueues in list order, so list[0] is the first of the added items to be dequeued.
    /// </summary>
    public static void EnqueueRange<T>(this Queue<T> queue, List<T> list)
    {
        for (int i = 0; i < list.Count; i++)
            queue.Enqueue(list[i]);
    }

    //Check if item exist before adding it to the list
    public static bool AddIfNotContains<T>(this List<T> list, T item)
    {
        // List.Contains uses Equals and scans the whole list, so the cost grows with its length.
        // The return value tells whether the item was added.
        if (!list.Contains(item))
        {
            list.Add(item);
            return true;
        }
        else
            return false;
    }

    #endregion

    #endregion

    #endregion

    #region ARRAYS

    /// <summary>
    /// Always allocates a new array of the combined length and copies array1 and then array2 into
    /// it.
    /// </summary>
    public static T[] JoinArrays<T>(T[] array1, T[] array2)
    {
        T[] joinedArray = new T[array1.Length + array2.Length];

        Array.Copy(array1, 0, joinedArray, 0, array1.Length);
        Array.Copy(array2, 0, joinedArray, array1.Length, array2.Length);

        return joinedArray;
    }

    #endregion

    #endregion

    #region COLORS

    #region BRIGHTNESS

    /// <summary>
    /// Multiplies the HSV value, the brightness, by the factor: 0.5 halves it and 1 leaves the
    /// colour as it is. Hue and saturation are kept.
    /// </summary>
    public static Color GetBrigthnessAdjustedColorByPercentage(Color inputColor, float adjustmentPercentageValue)
    {
        Color.RGBToHSV(inputColor, out float h, out float s, out float v);
        return Color.HSVToRGB(h, s, v * adjustmentPercentageValue);
    }

    #endregion

    /// <summary>
    /// Dark text from the palette singleton on backgrounds whose HSV value is 0.5 or more, white
    /// text below that.
    /// </summary>
    public static Color GetReadableTextColorByComponentBackgroundColor(Color inputColor)
    {
        Color.RGBToHSV(inputColor, out float _, out float _, out float brigthness);

        if (brigthness >= 0.5f)
            return SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;
        else
            return Color.white;
    }

    /// <summary>
    /// Color is a struct, so this sets alpha on a copy and returns the copy. The caller's colour is
    /// unchanged.
    /// </summary>
    public static Color Opacity(this Color inputColor, float alpha)
    {
        inputColor.a = alpha;

        return inputColor;
    }

    /// <summary>
    /// Strictly greater: a brightness equal to the threshold returns false.
    /// </summary>
    public static bool ColorBrightnessAboveThreshold(Color inputColor, float threshold)
    {
        Color.RGBToHSV(inputColor, out float _, out float _, out float brigthness);

        if (!(brigthness > threshold))
            return false;

        return true;
    }


    #endregion


    #region DEPRECATED

    /// <summary>
    /// Reads the major and minor version digits at fixed positions 7 and 9 of an OpenGL version
    /// string, so "OpenGL 4.1 ..." gives 4 and 1. OpenGL 4.1 or older returns false. Newer OpenGL,
    /// any API whose name lacks "Open", and any string that fails to parse return true, the last
    /// after logging an error.
    /// </summary>
    public static bool CanRenderInstanced()
    {
        string version = SystemInfo.graphicsDeviceVersion;

        if (version.Contains("Open"))
        {
            try
            {
                int majorVersion = int.Parse(version[7].ToString()); //Major version is always on index 7 of the string
                int minorVersion = int.Parse(version[9].ToString()); //Minor versin is always on index 9 of the string

                if ((majorVersion == 4 && minorVersion <= 1) || majorVersion < 4)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                Debug.LogError($"Could not parse: {SystemInfo.graphicsDeviceVersion}");
            }
        }

        return true;
    }

    #endregion

    #region AIRCRAFT SCALE BASED ON RESOLUTION

    /// <summary>
    /// For 90 and 270 degrees, swaps x and y. Takes absolute values with a minimum of 1, then
    /// returns a scale that shrinks the larger axis by shorter / longer: (200, 100) gives (0.5, 1,
    /// 1) and (100, 200) gives (1, 0.5, 1). Equal sides give Vector3.one.
    /// </summary>
    public static Vector3 SetRectTransformToAspectRatio(Vector3 values, float rotation)
    {
        if ((int)rotation == 270 || (int)rotation == 90)
            values = new Vector3(values.y, values.x, 0);

        Vector2 inputedVector = new Vector3(Math.Abs(values.x).ClampMin(1), Math.Abs(values.y).ClampMin(1));

        if (inputedVector.x != inputedVector.y)
        {
            float result = Math.Min(inputedVector.x, inputedVector.y) / Math.Max(inputedVector.x, inputedVector.y);

            if (result > 0)
            {
                if (inputedVector.x > inputedVector.y)
                    return new Vector3(result, 1, 1);
                else
                    return new Vector3(1, result, 1);
            }
        }

        return Vector3.one;
    }

    #endregion

    #region ENUM TO READABLE && REVERSE

    /// <summary>
    /// One builder shared by ConvertEnumStringToReadableString and cleared at the start of each
    /// call.
    /// </summary>
    private static readonly StringBuilder readableStringBuilder = new StringBuilder();

    /// <summary>
    /// Puts a space before each capital that is followed by a non-capital, except at the start.
    /// Runs of capitals stay together: "PassengerServiceAgent" gives "Passenger Service Agent" and
    /// "ATCTower" gives "ATC Tower". A final capital stays joined to the word before it, so "ModeA"
    /// stays "ModeA".
    /// </summary>
    public static string ConvertEnumStringToReadableString(this string enumString)
    {
        readableStringBuilder.Clear();

        int stringLenght = enumString.Count();

        for (int i = 0; i < stringLenght; i++)
        {
            if (char.IsUpper(enumString[i]))
            {
                if (i + 1 < enumString.Length)
                {
                    if (!char.IsUpper(enumString[i + 1]))
                    {
                        if (i != 0)
                            readableStringBuilder.Append(" ");
                        readableStringBuilder.Append(enumString[i]);
                    }
                    else
                        readableStringBuilder.Append(enumString[i]);
                }
                else
                    readableStringBuilder.Append(enumString[i]);
            }
            else
                readableStringBuilder.Append(enumString[i]);
        }

        return readableStringBuilder.ToString();
    }

    /// <summary>
    /// Removes spaces only, undoing ConvertEnumStringToReadableString for names made of letters:
    /// "Passenger Service Agent" gives "PassengerServiceAgent".
    /// </summary>
    public static string ConvertReadableStringToEnumParseableString(string readableString)
    {
        string[] split = readableString.Split(' ');
        return String.Join("", split);
    }

    #endregion

    /// <summary>
    /// Clips the range at the end of the string instead of throwing: ("Airport", 2, 3) gives "rpo"
    /// and ("Air", 1, 10) gives "ir". A start at or past the end returns an empty string. A
    /// negative start still throws.
    /// </summary>
    public static string SafeSubstring(this string text, int start, int length)
    {
        if (text.Length > start)
        {
            if(text.Length - start > length)
                return text.Substring(start, length);

            return text.Substring(start);
        }
        else
            return "";
    }

    #region Sorting

    /// <summary>
    /// Natural-order comparison for sorting. Each string is split into runs of digits and runs of
    /// other characters, the runs are compared in pairs, digit runs as integers and other runs as
    /// strings, and the first difference decides. "a2" sorts before "a10" because 2 &lt; 10.
    /// Arguments that are not strings compare as equal.
    /// </summary>
    public static int CustomStringComparer(object x, object y)
    {
        // Cast object values to string
        string strX = x as string;
        if (strX == null)
            return 0;
        string strY = y as string;
        if (strY == null)
            return 0;

        // Lengths of the input strings
        int lenX = strX.Length, lenY = strY.Length;

        // Indicators hold the position of the pointer in respective strings
        int indicatorX = 0, indicatorY = 0;

        // Loop till we reach the end of either of the strings
        while (indicatorX < lenX && indicatorY < lenY)
        {
            // Get the current character
            char chX = strX[indicatorX];
            char chY = strY[indicatorY];

            // Initialize array for storing characters
            char[] space1 = new char[lenX];

            // Stores the index of the current element
            int loc1 = 0;

            // Store the number “as a string” and
            // increase indicatorX along the way
            do
            {
                // Store the character
                space1[loc1++] = chX;
                indicatorX++;

                // Break out of loop when
                // reached the end of the array
                if (indicatorX >= lenX)
                    break;

                // Get current character
                chX = strX[indicatorX];
            }
            while (char.IsDigit(chX) == char.IsDigit(space1[0]));

            // Initialize array for storing numbers
            char[] space2 = new char[lenY];

            // Stores the index of the current element
            int loc2 = 0;

            // Store the number “as a string” and
            // increase indicatorY along the way
            do
            {
                // Store the character
                space2[loc2++] = chY;
                indicatorY++;

                // Break out of loop when
                // reached the end of the array
                if (indicatorY >= lenY)
                    break;

                // Get current character
                chY = strY[indicatorY];
            }
            while (char.IsDigit(chY) == char.IsDigit(space2[0]));

            // Store the numbers
            string str1 = new string(space1);
            string str2 = new string(space2);

            int result;

            // Check if they are numbers
            if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
            {
                // Convert the strings to integers
                int num1 = int.Parse(str1);
                int num2 = int.Parse(str2);

                // Compare the numbers
                result = num1.CompareTo(num2);
            }
            else
            {
                // Compare the strings
                result = str1.CompareTo(str2);
            }

            // If the there is a difference, return the result
            if (result != 0)
            {
                return result;
            }
        }

        // If we reach this point, it means the strings are same
        // For example: lenX = 8, indicatorX = 8
        // For example: lenY = 8, indicatorY = 8
        return lenX - lenY;
    }

    #endregion



    #region RENDERING-RELATED

    /// <summary>
    /// chancePercentage is a fraction: 0.25 succeeds about a quarter of the time, 0 never, and 1
    /// almost always.
    /// </summary>
    public static bool ChanceOccured(float chancePercentage)
    {
        return RandomRangeF(0, 1) < chancePercentage;
    }

    /// <summary>
    /// Also collects inactive children, because of the true argument, so images under hidden child
    /// objects are toggled as well.
    /// </summary>
    public static void ShowHideScrollbar(Scrollbar scrollbar, bool value)
    {
        //Get every Image component in the children
        Image[] imageComponents = scrollbar.GetComponentsInChildren<Image>(true);
        
        //Enable or disable the Image components
        foreach(Image imageComponent in imageComponents)
            imageComponent.enabled = value;

        //Needs to SelectUI each time, otherwise it won't be Show/Hideable
        if (value)
            scrollbar.Select();
    }

    //pixelsPerUnit is how many pixels from the image represents 1 unit ingame. 100 makes the image full size, 50 makes it half the size, 200 makes it double size.
    public static Sprite LoadImage(string filePath, int pixelsPerUnity = 100, bool useMipMap = false, bool encodeStringToByteArray = false, bool compress = false)
    {
        // Stays null when the file does not exist, so callers get null back in that case.
        Sprite sprite = null;

        if (File.Exists(filePath))
        {
            byte[] fileBytes;

            // With encodeStringToByteArray, the file is read as text and encoded back as ASCII,
            // which keeps the bytes intact only for pure ASCII content.
            if (!encodeStringToByteArray)
                fileBytes = File.ReadAllBytes(filePath);
            else
                fileBytes = Encoding.ASCII.GetBytes(ReadFile(filePath));

            // The 2x2 size is replaced by the image's own size when Texture2D.LoadImage runs.
            // Point filtering keeps pixel edges sharp when the sprite is scaled.
            Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, useMipMap)
            {
                filterMode = FilterMode.Point
            };

            tex.LoadImage(fileBytes);

            if (compress && GameSettingManager.CompressImages)
                tex.Compress(true); //Compressed textures have fewer artifacts with high colored textures

            // Pivot at the centre, with the sprite covering the whole texture.
            sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), pixelsPerUnity);
        }

        return sprite;
    }

    /// <summary>
    /// When the sprite covers only part of its texture, as in an atlas, copies that region's pixels
    /// into a new texture. Otherwise it returns the sprite's own texture, so changes to the result
    /// change the original. Only width is compared, and GetPixels needs a readable texture.
    /// </summary>
    public static Texture2D TextureFromSprite(Sprite sprite)
    {
        if (sprite.rect.width != sprite.texture.width)
        {
            Texture2D newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
            Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y, (int)sprite.textureRect.width, (int)sprite.textureRect.height);
            newText.SetPixels(newColors);
            newText.Apply();
            return newText;
        }
        else
            return sprite.texture;
    }

    /// <summary>
    /// Turns a world-space sprite hierarchy into UI Images under spriteTransform. It removes lights
    /// and particle systems, moves shadow sprites under the parent behind everything else, flattens
    /// other sprite children directly under spriteTransform, and hides objects whose names contain
    /// "dummy". Each remaining sprite and colour is copied onto a new Image and the SpriteRenderer
    /// is disabled.
    /// </summary>
    public static void CreateVehicleUIImage(Transform spriteTransform, float size, float maxSize)
    {
        AttemptEnableDisableGameObject(spriteTransform.gameObject, true);

        Transform[] objectsInChildren = spriteTransform.GetComponentsInChildren<Transform>();

        //Destroy lights and particle systems, not needed for UI
        for (int i = 0; i < objectsInChildren.Length; i++)
        {
            //Destroy Light and Particle system
            if (objectsInChildren[i].GetComponent<Light>() != null || objectsInChildren[i].GetComponent<ParticleSystem>() != null)
                GameObject.Destroy(objectsInChildren[i].gameObject);
        }

        // GameObject.Destroy takes effect only after the current update, so objects destroyed
        // above can still show up in this search.
        SpriteRenderer[] allSpritesInChildren = spriteTransform.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer childSprite in allSpritesInChildren)
        {
            GameObject child = childSprite.gameObject;
            if (child.GetComponent<ShadowHandler>() != null)
            {
                // Shadows move to the parent and become its first sibling, so the UI draws them
                // before, and therefore under, the vehicle, shifted by the fixed local offset (3,
                // -3).
                child.transform.SetParent(spriteTransform.parent);
                child.transform.SetAsFirstSibling();
                child.transform.localPosition = new Vector3(3, -3, 0);
            }
            else
            {
                child.transform.SetParent(spriteTransform);
                child.transform.SetAsLastSibling();
            }

            // Runs on every pass of the loop and caps both scale axes at maxSize, keeping z at 1.
            spriteTransform.localScale = new Vector3(spriteTransform.localScale.x.ClampMax(maxSize), spriteTransform.localScale.y.ClampMax(maxSize), 1);

            if (child.transform.name.ToLower().Contains("dummy"))
            {
                child.SetActive(false);
                continue;
            }

            SpriteRenderer originalImage = child.GetComponent<SpriteRenderer>(); ;

            if (originalImage != null && originalImage.sprite != null)
            {
                if (child.transform.name.Equals("Chassie"))
                {
                    // The scale is size divided by the "Chassie" sprite's width, plus half that
                    // width capped at maxSize: size 100, width 4 and maxSize 2 give 25 + 2 = 27.
                    float scale = size / originalImage.size.x + (originalImage.size.x / 2).ClampMax(maxSize);
                    spriteTransform.localScale = new Vector3(scale, scale, 1);
                }

                // Adds an Image that takes over the sprite and colour. The SpriteRenderer is
                // disabled, not removed.
                Image image = child.AddComponent<Image>();

                image.sprite = originalImage.sprite;
                image.color = originalImage.color;

                originalImage.enabled = false;
            }
        }
    }

    /// <summary>
    /// Wraps text in a rich-text colour tag chosen by comparing compare against two thresholds:
    /// below center.x, from center.x to below center.y, or at center.y and above. With greenIsHigh
    /// these are red, a fixed middle hex colour and green; otherwise red and green swap places.
    /// Example: center (50, 80) and compare 60 give the middle colour.
    /// </summary>
    public static string StringThreeValues(string text, float compare, Vector2 center, bool greenIsHigh = true)
    {
        StringBuilder returnString = new StringBuilder("");

        returnString.Append("<color=#");

        if (greenIsHigh)
            returnString.Append(compare < center.x ? ColorUtility.ToHtmlStringRGBA(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed)
                : compare < center.y ? "ffa500" : ColorUtility.ToHtmlStringRGBA(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen));
        else
            returnString.Append(compare < center.x ? ColorUtility.ToHtmlStringRGBA(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen)
                : compare < center.y ? "ffa500" : ColorUtility.ToHtmlStringRGBA(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed));

        returnString.Append(">");
        returnString.Append(text);
        returnString.Append("</color>");

        return returnString.ToString();
    }

    /// <summary>
    /// Green tag from the palette when condition is true, red otherwise.
    /// </summary>
    public static string StringCondition(bool condition, string text)
    {
        StringBuilder returnString = new StringBuilder();

        returnString.Append("<color=#");
        returnString.Append(condition ? ColorUtility.ToHtmlStringRGBA(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen) : ColorUtility.ToHtmlStringRGBA(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed));
        returnString.Append(">");
        returnString.Append(text);
        returnString.Append("</color>");

        return returnString.ToString();
    }

    /// <summary>
    /// The condition picks both the colour and the text.
    /// </summary>
    public static string StringCondition(bool condition, string text, string falseText)
    {
        StringBuilder returnString = new StringBuilder();

        returnString.Append("<color=#");
        returnString.Append(condition ? ColorUtility.ToHtmlStringRGBA(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen) : ColorUtility.ToHtmlStringRGBA(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed));
        returnString.Append(">");
        returnString.Append(condition ? text : falseText);
        returnString.Append("</color>");

        return returnString.ToString();
    }

    /// <summary>
    /// Uses the given colours. A null falseText shows text in both cases.
    /// </summary>
    public static string StringCondition(bool condition, string text, Color trueColor, Color falseColor, string falseText = null)
    {
        StringBuilder returnString = new StringBuilder();

        returnString.Append("<color=#");
        returnString.Append(condition ? ColorUtility.ToHtmlStringRGBA(trueColor) : ColorUtility.ToHtmlStringRGBA(falseColor));
        returnString.Append(">");
        returnString.Append(condition ? text : falseText ?? text);
        returnString.Append("</color>");

        return returnString.ToString();
    }

    /// <summary>
    /// Prefixes each item with bullet and joins them with "\n", with no trailing newline: ("- ",
    /// "a", "b") gives "- a\n- b". No items give an empty string.
    /// </summary>
    public static string TextList(string bullet, params string[] texts)
    {
        StringBuilder returnText = new StringBuilder();

        if (texts.Length == 0)
            returnText.Append("");
        else
        {
            for (int i = 0; i < texts.Length; i++)
            {
                returnText.Append(bullet + texts[i]);
                returnText.Append(i < texts.Length - 1 ? "\n" : "");
            }
        }

        return returnText.ToString();
    }

    #region COLORED TEXT LIST

    /// <summary>
    /// Same list inside one colour tag. ToHtmlStringRGB leaves alpha out of the tag.
    /// </summary>
    public static string ColoredTextList(string bullet, Color color, params string[] texts)
    {
        StringBuilder returnText = new StringBuilder();

        if (texts.Length == 0)
            returnText.Append("");
        else
        {
            returnText.Append("<color=#");
            returnText.Append(ColorUtility.ToHtmlStringRGB(color));
            returnText.Append(">");

            for (int i = 0; i < texts.Length; i++)
            {
                returnText.Append(bullet + texts[i]);
                returnText.Append(i < texts.Length - 1 ? "\n" : "");
            }

            returnText.Append("</color>");
        }

        return returnText.ToString();
    }

    /// <summary>
    /// Each line gets its own green or red tag from its bool. Lines are joined with AppendLine,
    /// which uses Environment.NewLine rather than the "\n" of TextList.
    /// </summary>
    public static string BoolColoredTextList(string bullet, params Tuple<bool, string>[] pairs)
    {
        StringBuilder returnText = new StringBuilder();

        for (int i = 0; i < pairs.Length; i++)
        {
            returnText.Append(StringCondition(pairs[i].Item1, bullet + pairs[i].Item2));

            if (i < pairs.Length - 1)
                returnText.AppendLine();
        }

        return returnText.ToString();
    }

    /// <summary>
    /// Same as above, with the given true and false colours.
    /// </summary>
    public static string BoolColoredTextList(string bullet, Color trueColor, Color falseColor, params Tuple<bool, string>[] pairs)
    {
        StringBuilder returnText = new StringBuilder();

        for (int i = 0; i < pairs.Length; i++)
        {
            returnText.Append(StringCondition(pairs[i].Item1, bullet + pairs[i].Item2, trueColor, falseColor));

            if (i < pairs.Length - 1)
                returnText.AppendLine();
        }

        return returnText.ToString();
    }

    /// <summary>
    /// Single text in one colour tag without alpha.
    /// </summary>
    public static string ColoredSingleText(this string text, Color color)
    {
        StringBuilder returnText = new StringBuilder();

        returnText.Append("<color=#");
        returnText.Append(ColorUtility.ToHtmlStringRGB(color));
        returnText.Append(">");
        returnText.Append(text);
        returnText.Append("</color>");

        return returnText.ToString();
    }

    #endregion

    #region TEXT SPRITE

    /// <summary>
    /// Builds a TextMeshPro sprite tag by index, wrapped in a size tag unless size is -1: (3, 20)
    /// gives "&lt;size=20&gt;&lt;sprite index=3&gt;&lt;/size&gt;".
    /// </summary>
    public static string TextSprite(int index, int size = -1)
    {
        StringBuilder returnText = new StringBuilder("");

        if (size != -1)
        {
            returnText.Append("<size=");
            returnText.Append(size);
            returnText.Append(">");
        }

        returnText.Append("<sprite index=");
        returnText.Append(index);
        returnText.Append(">");

        if (size != -1)
        {
            returnText.Append("</size>");
        }

        return returnText.ToString();
    }

    /// <summary>
    /// Adds a colour attribute to the sprite tag as RGBA hex.
    /// </summary>
    public static string TextSprite(int index, Color color, int size = -1)
    {
        StringBuilder returnText = new StringBuilder("");

        if (size != -1)
        {
            returnText.Append("<size=");
            returnText.Append(size);
            returnText.Append(">");
        }

        returnText.Append("<sprite index=");
        returnText.Append(index);
        returnText.Append(" color=#");
        returnText.Append(ColorUtility.ToHtmlStringRGBA(color));
        returnText.Append(">");

        if (size != -1)
        {
            returnText.Append("</size>");
        }

        return returnText.ToString();
    }

    /// <summary>
    /// Picks the sprite by name, written in quotes inside the tag.
    /// </summary>
    public static string TextSprite(string name, int size = -1)
    {
        StringBuilder returnText = new StringBuilder("");

        if (size != -1)
        {
            returnText.Append("<size=");
            returnText.Append(size);
            returnText.Append(">");
        }

        returnText.Append("<sprite name=\"");
        returnText.Append(name);
        returnText.Append("\">");

        if (size != -1)
        {
            returnText.Append("</size>");
        }

        return returnText.ToString();
    }

    #endregion

    /// <summary>
    /// Wraps text in a TextMeshPro rotate tag with the angle in degrees: ("A", 15) gives
    /// "&lt;rotate=15&gt;A&lt;/rotate&gt;".
    /// </summary>
    public static string RotateText(this string text, int rotation)
    {
        StringBuilder returnText = new StringBuilder("<rotate=");
        returnText.Append(rotation);
        returnText.Append(">");
        returnText.Append(text);
        returnText.Append("</rotate>");

        return returnText.ToString();
    }

    /// <summary>
    /// Returns one string per enum value, in the order of Enum.GetValues, which is sorted by
    /// underlying value. With localize the text comes from LocalizationManager; otherwise it is the
    /// value's name split into words by ConvertEnumStringToReadableString.
    /// </summary>
    public static string[] GetEnumStringValues<T>(bool localize)
    {
        List<T> enumValues = Enum.GetValues(typeof(T)).Cast<T>().ToList();
        string[] stringEnums = new string[enumValues.Count];

        for (int i = 0; i < enumValues.Count; i++)
        {
            if (localize)
                stringEnums[i] = LocalizationManager.GetGenericKeyFromEnum(enumValues[i], true);
            else
                stringEnums[i] = ConvertEnumStringToReadableString(enumValues[i].ToString());
        }

        return stringEnums;
    }

    /// <summary>
    /// False when there is no EventSystem. With checkInteractable, a selected object tagged as
    /// non-interactable also gives false, whatever the pointer is over.
    /// </summary>
    public static bool IsMouseOverGameObject(bool checkInteractable = false)
    {
        if (EventSystem.current != null)
        {
            if(checkInteractable == true)
            {
                if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.CompareTag(DataPlaceholderStrings.uiNonInteractableTag))
                    return false;
                else
                    return EventSystem.current.IsPointerOverGameObject();
            }
            else
                return EventSystem.current.IsPointerOverGameObject();
        }
        else
            return false;
    }

    /// <summary>
    /// Raycasts against all UI raycasters at the mouse position and reports whether anything was
    /// hit. Needs EventSystem.current.
    /// </summary>
    private static bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current)
        {
            position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
        };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    /// <summary>
    /// True only when an EventSystem exists and its selected object carries the non-interactable
    /// tag. The pointer position is not checked.
    /// </summary>
    public static bool IsMouseOverUIInteractable()
    {
        if(EventSystem.current != null)
        {
            if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.CompareTag(DataPlaceholderStrings.uiNonInteractableTag))
                return true;
        }
        
        return false;
    }

    /// <summary>
    /// True when the two click times are at most half a second apart, e.g. 1.2 and 1.7.
    /// </summary>
    public static bool DoubleClick(float startTime, float endTime)
    {
        return (endTime - startTime) <= 0.5f;
    }

    #endregion

    #region READING AND WRITING TO FILE SYSTEM

    /// <summary>
    /// Reads the whole file at once. A missing file throws from the StreamReader constructor.
    /// </summary>
    public static string ReadFile(string path)
    {
        string json = "";

        using (StreamReader sr = new StreamReader(path))
        {
            json = sr.ReadToEnd();
            sr.Close();
        }

        return json;
    }

    /// <summary>
    /// Creates or overwrites the file. On success exception is an empty string; on failure it holds
    /// the exception text and stack trace, which are also logged.
    /// </summary>
    public static bool TryWriteFile(string text, string path, out string exception)
    {
        try
        {
            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.Write(text);
                sw.Close();
            }

            exception = "";
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError($"Error when writing file: {path}. See stacktrace: {e} {e.StackTrace}");
            exception = $"{e} {e.StackTrace}";
            return false;
        }
    }

    /// <summary>
    /// Null or empty paths return false without trying. File.Delete does not throw for a file that
    /// is not there, so a missing file reports true.
    /// </summary>
    public static bool TryDeleteFile(string path, string errorPrefix = "")
    {
        try
        {
            if (string.IsNullOrEmpty(path))
                return false;

            File.Delete(path);

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError($"{errorPrefix}Error when deleting file: {path}. See stacktrace: {e} {e.StackTrace}");
            return false;
        }
    }

    /// <summary>
    /// A directory that does not exist counts as success. Setting Attributes to Normal clears flags
    /// such as read-only on the directory itself before the delete. Exceptions are swallowed and
    /// return false without logging.
    /// </summary>
    public static bool TryDeleteDirectory(string path, string messagePrefix = "", bool recursive = true)
    {
        try
        {
            if (!DirectoryExists(path))
            {
                UnityEngine.Debug.Log("Nothing is deleted");
                return true;
            }

            DirectoryInfo directory = new DirectoryInfo(path) { Attributes = FileAttributes.Normal };
            directory.Delete(recursive);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Only JSON syntax errors are caught, logged and turned into false. A missing or unreadable
    /// file throws from ReadFile to the caller.
    /// </summary>
    public static bool IsValidJson(string path)
    {
        try
        {
            JToken.Parse(ReadFile(path));
            return true;
        }
        catch(JsonReaderException ex)
        {
            Debug.LogError(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Directory.CreateDirectory also creates any missing parent folders.
    /// </summary>
    public static void CreateFolderIfNotExist(string path)
    {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }

    public static bool DirectoryExists(string path)
    {
        return Directory.Exists(path);
    }

    #region PATHS

    /// <summary>
    /// The Saves subfolder inside the data folder returned by the method below.
    /// </summary>
    public static string GetDefaultSavePath()
    {
        return Path.Combine(GetDefaultAirportCEODataPath(), "Saves");
    }

    public static string GetDefaultAirportCEODataPath()
    {
        // Windows uses the roaming AppData folder; other systems use Unity's persistent data path.
        if (SystemInfo.operatingSystem.ToLower().Contains("windows"))
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Zalreno Studios", "Airport CEO");
        else
            return Application.persistentDataPath;
    }

    public static string GetSpecialGameSettingsFolder()
    {
        return Path.Combine(GetDevelopmentSaveDataPath(), GetTestFolderName());
    }

    public static string GetDevelopmentSaveDataPath()
    {
        return GetTextContentFromLocal("shared_saves_folder_path");
    }

    public static string GetTestFolderName()
    {
        return GetTextContentFromLocal("my_test_folder_name");
    }

    public static string GetDevelopmentLanguageMasterPath()
    {
        return GetTextContentFromLocal("language_master_path");
    }

    public static string GetDownloadsFolder()
    {
        return GetTextContentFromLocal("downloads_path");
    }

    public static string GetUser()
    {
        return GetTextContentFromLocal("user");
    }

    public static string GetBuildFolder(PublishingPlatformType publishingPlatform)
    {
        switch (publishingPlatform)
        {
            case PublishingPlatformType.Steam:
                return GetTextContentFromLocal("Steam_build_folder_path");
            case PublishingPlatformType.GOG:
                return GetTextContentFromLocal("GOG_build_folder_path");
            case PublishingPlatformType.EpicGames:
                return GetTextContentFromLocal("EpicGames_build_folder_path");
        }

        return "";
    }

    #endregion

    #region DRIVES

    /// <summary>
    /// Returns true unless the save path's drive has fewer than threshold bytes free; in that case
    /// it logs and returns false. A drive matches when its name appears anywhere in the path, so a
    /// root name such as "/" matches every absolute path. Drives that throw, for example ones that
    /// are not ready, are skipped.
    /// </summary>
    public static bool DriveSpaceAvailable(long threshold)
    {
        bool noSpace = true;

        string chosenPath = Singleton<SaveLoadGameDataController>.Instance.GetUserSavedDataSearchPath();

        DriveInfo[] drives = DriveInfo.GetDrives();

        for (int i = 0; i < drives.Length; i++)
        {
            try
            {
                if (chosenPath.Contains(drives[i].Name) && drives[i].AvailableFreeSpace < threshold)
                {
                    Debug.Log($"Save path: {chosenPath}, Drive name: {drives[i].Name}");
                    Debug.Log($"[Utils]: Not enough space on drive! Drive: {drives[i].Name}. Path: {chosenPath}");
                    noSpace = false;
                    break;
                }
            }
            catch { }
        }

        return noSpace;
    }

    #endregion

    #region PATH

    public static string GetTextContentFromLocal(string path)
    {
        try
        {
            string pathToLocal = SafeSubstring(Application.dataPath, 0, Application.dataPath.Length - 6) + "Local";

            return "";
        }
        catch (Exception e)
        {
            Debug.Log("ERROR: Path in local folder has not been correctly set up. Exception: " + e.ToString());
            return "";
        }
    }

    #endregion

    #region JSON

    /// <summary>
    /// On invalid JSON, the ArgumentException is logged, a message panel is shown to the player,
    /// and the empty array is returned. Other exception types, such as a missing file raised by
    /// ReadFile, reach the caller.
    /// </summary>
    public static T[] LoadDataArray<T>(string path)
    {
        T[] returnArray = new T[0];

        try
        {
            returnArray = Wrapper<T>.CreateFromJSON(ReadFile(path)).array;
        }
        catch (ArgumentException ex)
        {
            Debug.LogError("[JSON DATA LOADER]: Could not load game data. .json not vaild! Path: " + path);
            Debug.LogException(ex);

            DialogPanel.Instance.ShowMessagePanel("[JSON DATA LOADER]: An error occurred while reading game data. JSON not valid. See console for more details.");
        }

        return returnArray;
    }

    /// <summary>
    /// JsonUtility fills the public and serialized fields of T from the string.
    /// </summary>
    public static T CreateFromJSON<T>(string jsonString)
    {
        return JsonUtility.FromJson<T>(jsonString);
    }

    /// <summary>
    /// Exactly "M" gives Male. Every other string, including "m", gives Female.
    /// </summary>
    public static Gender GetGenderEnum(string gender)
    {
        if (gender.Equals("M"))
            return Gender.Male;
        else
            return Gender.Female;
    }

    #region String Formatting

    /// <summary>
    /// Appends ": " for a label, so "Cost" becomes "Cost: ".
    /// </summary>
    public static string ToCategory(this string s)
    {
        return s += ": ";
    }

    /// <summary>
    /// Adds a leading space as well, so "Open" becomes " (Open)".
    /// </summary>
    public static string ToParentheses(this string s)
    {
        return " (" + s + ")";
    }

    #endregion

    #region DateTime & TimeSpan

    #region DATETIME

    /// <summary>
    /// Accepts "yyyy-MM-dd HH:mm", or the same with a dot between hour and minute, parsed with the
    /// fixed culture. Null, empty or unparseable input gives default(DateTime), the minimum value.
    /// </summary>
    public static DateTime GetDateTimeFromString(this string timeString)
    {
        if (timeString != null && !timeString.Equals(""))
        {
            //Try standard
            try
            {
                return DateTime.ParseExact(timeString, "yyyy-MM-dd HH:mm", ci);
            }
            catch (FormatException)
            {
                //Try dots
                try
                {
                    return DateTime.ParseExact(timeString, "yyyy-MM-dd HH.mm", ci);
                }
                catch (FormatException)
                {
                    return default(DateTime);
                }
            }
        }
        else
            return default(DateTime);
    }

    public static string GetStringFromDateTime(this DateTime time)
    {
        try
        {
            // Formats with the localization culture. If that culture's calendar cannot represent
            // the value, the catch builds the same layout from clamped fields without zero
            // padding, so minute 7 prints as 7, not 07.
            return time.ToString("yyyy-MM-dd HH:mm", LocalizationManager.Culture);
        }
        catch (ArgumentOutOfRangeException)
        {
            //Clamp invalid DateTime Values
            int year = time.Year.Clamp(1, 9999);
            int month = time.Month.Clamp(1, 12);
            int day = time.Day.Clamp(1, 31);
            int hour = time.Hour.Clamp(0, 23);
            int minute = time.Minute.Clamp(0, 59);

            return $"{year}-{month}-{day} {hour}:{minute}";
        }
    }

    #endregion

    #region TIMESPAN

    /// <summary>
    /// TimeSpan.Parse throws FormatException on bad input; null or empty gives zero. "01:30:00"
    /// gives 90 minutes.
    /// </summary>
    public static TimeSpan GetTimeSpanFromString(this string timeString)
    {
        if(timeString != null && !timeString.Equals(""))
            return TimeSpan.Parse(timeString);
        else
            return TimeSpan.Zero;
    }

    /// <summary>
    /// TimeSpan's default format, which TimeSpan.Parse in GetTimeSpanFromString reads back.
    /// </summary>
    public static string GetStringFromTimeSpan(this TimeSpan time)
    {
        return time.ToString();
    }

    #endregion

    #endregion

    /// <summary>
    /// Rounds up to the next multiple of d, measured in ticks from DateTime's zero point: with d of
    /// 15 minutes, 10:07 becomes 10:15 and 10:15 stays. The result has an unspecified Kind, and d
    /// must not be zero.
    /// </summary>
    public static DateTime RoundUp(this DateTime dt, TimeSpan d)
    {
        return new DateTime(((dt.Ticks + d.Ticks - 1) / d.Ticks) * d.Ticks);
    }

    /// <summary>
    /// With hourOnly, 30 minutes or more round the hour up, and 23 wraps to 0 on the same day; the
    /// format then prints the hour followed by ":00". The 12-hour hourOnly format has no AM or PM
    /// marker. The 24-hour branch formats with the current culture rather than the localization
    /// culture.
    /// </summary>
    public static string GetTimeBasedOnUnitSystem(DateTime time, bool useAMPM, bool hourOnly = false)
    {
        if(hourOnly)
        {
            if (time.Minute >= 30)
                time = new DateTime(time.Year, time.Month, time.Day, time.Hour == 23 ? 0 : time.Hour + 1, 0, time.Second);
        }

        if (useAMPM)
            return time.ToString(hourOnly ? "hh:00" :"hh:mm tt", LocalizationManager.Culture);
        else
            return time.ToString(hourOnly ? "HH:00" : "HH:mm");
    }

    /// <summary>
    /// Half-open ranges: 06:00 up to 10:00 is Morning, then Forenoon up to 12:00, Noon up to 14:00,
    /// Afternoon up to 18:00, Evening up to 22:00, and Night from 22:00 until 06:00. 13:59 gives
    /// Noon and 14:00 gives Afternoon.
    /// </summary>
    public static DayState GetDayStateFromDateTime(DateTime dateTime)
    {
        if (dateTime.TimeOfDay.CompareTo(morningTime) >= 0)
            if (dateTime.TimeOfDay.CompareTo(forenoonTime) == -1)
                return DayState.Morning;

        if (dateTime.TimeOfDay.CompareTo(forenoonTime) >= 0)
            if (dateTime.TimeOfDay.CompareTo(noonTime) == -1)
                return DayState.Forenoon;

        if (dateTime.TimeOfDay.CompareTo(noonTime) >= 0)
            if (dateTime.TimeOfDay.CompareTo(afternoonTime) == -1)
                return DayState.Noon;

        if (dateTime.TimeOfDay.CompareTo(afternoonTime) >= 0)
            if (dateTime.TimeOfDay.CompareTo(eveningTime) == -1)
                return DayState.Afternoon;

        if (dateTime.TimeOfDay.CompareTo(eveningTime) >= 0)
            if (dateTime.TimeOfDay.CompareTo(nightTime) == -1)
                return DayState.Evening;

        if (dateTime.TimeOfDay.CompareTo(nightTime) >= 0 || dateTime.TimeOfDay.CompareTo(morningTime) == -1)
            return DayState.Night;

        return DayState.Noon;
    }

    /// <summary>
    /// Same phases from the Hours component alone, which leaves out whole days, so a span of 1 day
    /// 7 hours gives Morning. Negative spans have negative Hours, match no range and fall through
    /// to Noon.
    /// </summary>
    public static DayState GetDayStateFromTimeSpan(TimeSpan time)
    {
        if (time.Hours >= morningTime.Hours && time.Hours < forenoonTime.Hours)
            return DayState.Morning;
        else if (time.Hours >= forenoonTime.Hours && time.Hours < noonTime.Hours)
            return DayState.Forenoon;
        else if (time.Hours >= noonTime.Hours && time.Hours < afternoonTime.Hours)
            return DayState.Noon;
        else if (time.Hours >= afternoonTime.Hours && time.Hours < eveningTime.Hours)
            return DayState.Afternoon;
        else if (time.Hours >= eveningTime.Hours && time.Hours < nightTime.Hours)
            return DayState.Evening;
        else if ((time.Hours >= nightTime.Hours && time.Hours < 24) || (time.Hours >= 0 && time.Hours < morningTime.Hours))
            return DayState.Night;

        return DayState.Noon;
    }

    #endregion

    #region MINUTES FORMATTING - PARAMETERS - LOCALIZED

    /// <summary>
    /// Gets a short localized duration string (days, hours and minutes) from the given minutes
    /// </summary>
    /// <param name="minutes"> Duration in minutes </param>
    /// <returns> Return formatted string </returns>
    public static string GetShortTimeStringFromMinutes(int minutes)
    {
        // Spans of more than one full day use day-based keys, with the single-day key below 2
        // days. Exactly 1440 minutes is not more than one day, so it reads as 24 hours. Examples:
        // 45 gives the minutes key with 45; 90 gives the hours-and-minutes key with 1 and 30;
        // 1500, which is 1 day 1 hour, gives the day-hours key with 1 and 1.
        TimeSpan currentTimeSpan = TimeSpan.FromMinutes(minutes);

        if (currentTimeSpan.TotalDays > 1)
        {
            if (currentTimeSpan.Minutes == 0 && currentTimeSpan.Hours == 0)
                return LocalizationManager.GetLocalizedValueVariables("generic.key.days-short", $"{(int)currentTimeSpan.TotalDays}");
            else if (currentTimeSpan.Minutes == 0 && (int)currentTimeSpan.TotalHours != 0)
                return LocalizationManager.GetLocalizedValueVariables(currentTimeSpan.TotalDays >= 2 ? "generic.key.days-hours-short" : "generic.key.day-hours-short", $"{(int)currentTimeSpan.TotalDays}", $"{currentTimeSpan.Hours}");
            else if (currentTimeSpan.Minutes != 0 && currentTimeSpan.Hours == 0)
                return LocalizationManager.GetLocalizedValueVariables(currentTimeSpan.TotalDays >= 2 ? "generic.key.days-minutes-short" : "generic.key.day-minutes-short", $"{(int)currentTimeSpan.TotalDays}", $"{currentTimeSpan.Minutes}");
            else
                return LocalizationManager.GetLocalizedValueVariables(currentTimeSpan.TotalDays >= 2 ? "generic.key.days-hours-minutes-short" : "generic.key.day-hours-minutes-short", $"{(int)currentTimeSpan.TotalDays}", $"{currentTimeSpan.Hours}", $"{currentTimeSpan.Minutes}");
        }
        else
        {
            if (currentTimeSpan.Minutes == 0)
                return LocalizationManager.GetLocalizedValueVariables("generic.key.hours-short", $"{(int)currentTimeSpan.TotalHours}");
            else if ((int)currentTimeSpan.TotalHours == 0)
                return LocalizationManager.GetLocalizedValueVariables("generic.key.minutes-short", $"{currentTimeSpan.Minutes}");
            else
                return LocalizationManager.GetLocalizedValueVariables("generic.key.hours-and-minutes-short", $"{(int)currentTimeSpan.TotalHours}", $"{currentTimeSpan.Minutes}");

        }
    }
    #endregion

    /// <summary>
    /// Returns the start of the hour of this DateTime, dropping minutes and seconds.
    /// </summary>
    /// <param name="dt">DateTime to investigate</param>
    /// <returns>Rounded variable</returns>
    public static DateTime TruncateToHourStart(this DateTime dt)
    {
        // The new DateTime has an unspecified Kind, so the input's Kind is not carried over.
        return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
    }

    public static bool IsChristmas()
    {
        // Reads the machine's local clock, not game time. Both day bounds are exclusive.
        DateTime dt = DateTime.Now;
        if (dt.Month == 12 && dt.Day > 16 && dt.Day < 30)
            return true;

        return false;
    }

    #region MINUTES

    //Get a time of day string from the given minutes
    public static string GetTimeOfDayStringFromMinutes(int minutes, bool useAMPM)
    {
        // Adds the minutes to DateTime's minimum value, so 1440 or more rolls into later days and
        // only the time of day shows: 810 gives 13:30, or 01:30 PM with useAMPM under an English
        // culture.
        TimeSpan currentTimeSpan = TimeSpan.FromMinutes(minutes);
        DateTime currentDateTime = new DateTime() + currentTimeSpan;

        return GetTimeBasedOnUnitSystem(currentDateTime, useAMPM);
    }

    #endregion

    #region Currency Format

    /// <summary>
    /// C0 is the currency format with no decimals, in the game's chosen currency culture.
    /// </summary>
    public static string GetCurrencyFormat(this float value, string format = "C0")
    {
        return value.ToString(format, GameSettingManager.CurrencyCulture);
    }

    #endregion

    #region Text Format

    /// <summary>
    /// Wraps the text in a rich-text bold tag.
    /// </summary>
    public static string ToBold(this string s)
    {
        return "<b>" + s + "</b>";
    }

    /// <summary>
    /// Wraps the text in a rich-text italic tag.
    /// </summary>
    public static string ToItalic(this string s)
    {
        return "<i>" + s + "</i>";
    }

    #endregion

    #region BitArray & Byte Array

    /// <summary>
    /// ASCII encoding: each character becomes one byte, and characters outside ASCII become '?'.
    /// </summary>
    public static byte[] ToBytes(this string s)
    {
        return System.Text.Encoding.ASCII.GetBytes(s);
    }

    /// <summary>
    /// Bit 0 of the BitArray becomes the least significant bit, so true, false, true gives 5. A set
    /// 32nd bit makes the result negative.
    /// </summary>
    public static int GetIntFromBitArray(BitArray bitArray)
    {
        if (bitArray.Length > 32)
            throw new ArgumentException("Argument length shall be at most 32 bits.");

        int[] array = new int[1];
        bitArray.CopyTo(array, 0);
        return array[0];
    }

    /// <summary>
    /// bool[] wrapper around GetIntFromBitArray, with the same bit order.
    /// </summary>
    public static int GetIntFromBoolArray(bool[] array)
    {
        if (array.Length > 32)
            throw new ArgumentException("Argument length shall be at most 32 bits.");

        return GetIntFromBitArray(new BitArray(array));
    }

    #endregion

    #region Analytics

    /// <summary>
    /// Lists every key string from RemoteStats in declaration order. The _MAX caps are not
    /// included.
    /// </summary>
    public static string[] GetAllStats()
    {
        return new string[]
        {
            //VERSION
            RemoteStats.STATS_VERSION,

            //AIRCRAFT DATA
            RemoteStats.SMALL_TYPES_LANDED,
            RemoteStats.MEDIUM_TYPES_LANDED,
            RemoteStats.LARGE_TYPES_LANDED,
            RemoteStats.GA_DEPARTED,
            RemoteStats.COM_DEPARTED,
            RemoteStats.PAX_DEPARTED,

            //BAGGAGE DATA
            RemoteStats.BAGS_REROUTED,
            RemoteStats.BAGS_MANUALLY_SCANNED,

            //ERROR LOGGING
            RemoteStats.FLIGHTS_DELAYED,

            //ECONOMY DATA
            RemoteStats.AIRPORTS_STARTED,
        };
    }

    #endregion

    #region Debug Stuff
    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only
    /// objects in the scene.
    /// </summary>
    public static T[] GetComponentsInHierarchy<T>() where T : UnityEngine.Object
    {
        return Resources.FindObjectsOfTypeAll<T>();
    }

    /// <summary>
    /// Logs the name of every object of type T that Unity has loaded, inactive ones included.
    /// </summary>
    public static void FindComponentInHierarchy<T>()
    {
        UnityEngine.Object[] array = Resources.FindObjectsOfTypeAll(typeof(T));

        for (int i = 0; i < array.Length; i++)
            Debug.Log("Name of parent GameObject: " + array[i].name);
    }

    /// <summary>
    /// Gets the path of an object in the hierarchy from the scene's root.
    /// </summary>
    public static string GetGameObjectPath(GameObject obj)
    {
        // Walks up the parents, putting each name in front: an object Child under Root gives
        // "/Root/Child". The scene name is not included.
        string path = "/" + obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            path = "/" + obj.name + path;
        }
        return path;
    }

    /// <summary>
    /// In the editor dataPath ends with the Assets folder, so the second-to-last segment is the
    /// project folder's name.
    /// </summary>
    public static string GetRepositoryName()
    {
        string[] split = Application.dataPath.Split('/');
        return split[split.Length - 2];
    }

    /// <summary>
    /// Frame 1 of the stack trace is the caller, so the prefix names the calling class. The line
    /// number needs debug symbols and reads 0 without them. Arguments are printed comma-separated,
    /// with null shown as "null".
    /// </summary>
    public static void Log(params object[] obj)
    {
        StackTrace st = new StackTrace(true);
        System.Reflection.MethodBase method = st.GetFrame(1).GetMethod();
        string className = method.ReflectedType.Name;
        int lineNumber = st.GetFrame(1).GetFileLineNumber();

        StringBuilder builder = new StringBuilder();
        builder.Append("["); builder.Append(className); builder.Append(" line: "); builder.Append(lineNumber); builder.Append("]: ");

        for (int i = 0; i < obj.Length; i++)
            builder.Append((obj[i] == null ? "null" : obj[i].ToString()) + (i < obj.Length - 1 ? ", " : ""));

        Debug.Log(builder.ToString());
    }

    /// <summary>
    /// The measured time includes any first-call costs of the action. The stopwatch is still
    /// running, so the logged and returned values are two separate readings and differ slightly. A
    /// null action is skipped and measures close to zero.
    /// </summary>
    public static float LogAction(Action action)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();

        if (action != null)
            action();

        Debug.Log("Time: " + stopwatch.Elapsed.TotalMilliseconds + "ms");

        return (float)stopwatch.Elapsed.TotalMilliseconds;
    }

    /// <summary>
    /// Same timing, with prefix placed before the logged time.
    /// </summary>
    public static float LogAction(string prefix, Action action)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();

        if (action != null)
            action();

        Debug.Log(prefix + " Time: " + stopwatch.Elapsed.TotalMilliseconds + "ms");

        return (float)stopwatch.Elapsed.TotalMilliseconds;
    }

    #endregion
    #endregion
}
