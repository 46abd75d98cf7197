/*
 * Moves a stand's jetway arms between a parked pose and the doors of an aircraft, one frame at a
 * time inside coroutines. Each JetwayMotionData entry holds one arm's hinge, slide and connector
 * transforms along with its targets. The connect and disconnect coroutines advance every active
 * arm each frame until all of them report done. IsInMotion and IsConnected summarize the per-arm
 * flags. GetJetwayData and SetJetwayFromSerialization copy the flags and poses out to, and back
 * from, JetwayData arrays matched by index.
 */
using System;
using System.Collections;
using UnityEngine;

public class JetwayController : MonoBehaviour
{
    /// <summary>
    /// Local x limit for the slide while extending. Reaching it counts as connected even when the
    /// door is still out of reach.
    /// </summary>
    public float maxLocalDistance = 3f;
    public float jetwaySpeed = .5f;
    public float jetwayRotationSpeed = 1.75f;
    private Transform jetway;
    public SpriteRenderer[] jetwayToggleableSpriteRenderers;
    private AudioSource jetWayAudio;
    public JetwayMotionData[] jetwayMotionData;
    public Enums.ThreeStepScale standSize;

    /// <summary>
    /// Finds the child "Sprite/Jetway" on first access and caches it, so Awake can use it before
    /// anything else has run.
    /// </summary>
    private Transform Jetway
    {
        get
        {
            if (jetway == null)
            {
                jetway = transform.Find("Sprite").Find("Jetway");
            }
            return jetway;
        }
    }

    /// <summary>
    /// True as soon as any single arm is flagged as moving.
    /// </summary>
    public bool IsInMotion
    {
        get
        {
            for (int i = 0; i < jetwayMotionData.Length; i++)
            {
                if (jetwayMotionData[i].isInMotion)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Checks every entry, including arms that a connect skipped, which keep whatever flag they
    /// last had. An empty array gives true.
    /// </summary>
    public bool IsConnected
    {
        get
        {
            for (int i = 0; i < jetwayMotionData.Length; i++)
            {
                if (!jetwayMotionData[i].isConnected)
                {
                    return false;
                }
            }
            return true;
        }
    }

    private void Awake()
    {
        jetWayAudio = Jetway.GetComponentInChildren<AudioSource>();
    }

    /// <summary>
    /// Extends and rotates the jetway to its appropriate positions, attaching to the plane
    /// </summary>
    public void ConnectJetway(AircraftController ac)
    {
        StopAllCoroutines(); //Must be stopped first so that we can change directions mid-transition
        StartCoroutine(ConnectJetwayCoroutines(ac));
    }

    public IEnumerator ConnectJetwayCoroutines(AircraftController ac)
    {
        jetWayAudio.Play();
        int startIndex = 0;
        int length = jetwayMotionData.Length;
        // A Medium aircraft at a Large stand skips arm 0. With two arms, only arm 1 then moves,
        // and it aims at the rear door.
        if (ac.am.weightClass == Enums.ThreeStepScale.Medium && standSize == Enums.ThreeStepScale.Large)
        {
            startIndex = 1;
        }
        // A Large stand serving an aircraft with onlyUseOneJetway drops the last arm. With two
        // arms, only arm 0 moves. When both conditions hold, startIndex and length are both 1, so
        // no arm moves and the loop ends on its first pass.
        if (standSize == Enums.ThreeStepScale.Large && ac.onlyUseOneJetway)
        {
            length = jetwayMotionData.Length - 1;
        }
        for (int i = startIndex; i < length; i++)
        {
            jetwayMotionData[i].isInMotion = true;
            jetwayMotionData[i].isConnected = false;
            // Arm 0 targets the right front door and every other arm targets the right rear door.
            jetwayMotionData[i].doorPoint = ac.GetDoorPoint(i == 0 ? Enums.VehicleDoorType.RightFrontDoor : Enums.VehicleDoorType.RightRearDoor);
        }
        // Sized by length but read from startIndex onward, so slots below startIndex are never
        // checked.
        bool[] connected = new bool[length];

        while (true)
        {
            for (int i = startIndex; i < length; i++)
            {
                JetwayMotionData data = jetwayMotionData[i];

                if (!data.isConnected)
                {
                    float distance = Utils.GetDistance2D(data.armConnector.position, data.doorPoint.position);
                    // The hinge swings toward the door at half of jetwaySpeed.
                    MovementManager.RotateTowards(data.armHinge, data.doorPoint.position, jetwaySpeed / 2);
                    // Within 2.5 units the connector turns to match the door's own rotation at a
                    // third of the speed. Farther out it turns to face the door.
                    if (distance < 2.5f)
                    {
                        MovementManager.CustomRotate(data.armConnector, data.doorPoint.rotation.eulerAngles, jetwayRotationSpeed / 3f);
                    }
                    else
                    {
                        MovementManager.CustomRotate(data.armConnector, Utils.GetAngleFromPositions(data.doorPoint.position, data.armConnector.position), jetwayRotationSpeed);
                    }
                    if (data.armSlide.localPosition.x < maxLocalDistance)
                    {
                        // Extends at jetwaySpeed / 4 units per second, which is 0.125 with the
                        // default 0.5.
                        data.armSlide.localPosition = new Vector2(data.armSlide.localPosition.x + jetwaySpeed * Time.deltaTime / 4f, data.armSlide.localPosition.y);
                    }
                    // The arm stops once it is within 1.85 units of the door or the slide is fully
                    // extended, whichever comes first.
                    if (distance < 1.85f || data.armSlide.localPosition.x >= maxLocalDistance)
                    {
                        data.isConnected = true;
                        data.isInMotion = false;
                    }
                }
                connected[i] = data.isConnected;
            }
            bool levelComplete = true;
            for (int i = startIndex; i < connected.Length; i++)
            {
                if (!connected[i])
                {
                    levelComplete = false;
                    break;
                }
            }
            // If the aircraft starts up or pushes back before every active arm connects, the
            // jetway reverses into a full disconnect.
            if (levelComplete)
            {
                break;
            }
            else if (ac.am.AircraftAction == Enums.AircraftAction.StartUp || ac.am.AircraftAction == Enums.AircraftAction.PushBack)
            {
                DisconnectJetway();
                break;
            }

            // Resumes next frame, so motion is scaled by Time.deltaTime.
            yield return null;
        }
        jetWayAudio.Stop();
    }

    public void DisconnectJetway()
    {
        StopAllCoroutines();
        StartCoroutine(DisconnectJetwayCouroutine());
    }

    /// <summary>
    /// Retracts every arm, not only the ones the last connect moved.
    /// </summary>
    private IEnumerator DisconnectJetwayCouroutine()
    {
        jetWayAudio.Play();
        for (int i = 0; i < jetwayMotionData.Length; i++)
        {
            jetwayMotionData[i].isInMotion = true;
        }
        bool[] connected = new bool[jetwayMotionData.Length];

        while (true)
        {
            for (int i = 0; i < jetwayMotionData.Length; i++)
            {
                JetwayMotionData data = jetwayMotionData[i];

                // The hinge swings back toward startPoint at a fixed rate of 0.06, independent of
                // jetwaySpeed.
                MovementManager.RotateTowards(data.armHinge, data.startPoint.position, .06f);
                // The slide retracts at 0.5 units per second until its local x reaches -0.95.
                // Completion depends only on the slide, not on the hinge angle.
                if (data.armSlide.localPosition.x > -.95f)
                {
                    data.armSlide.localPosition = new Vector2(data.armSlide.localPosition.x - 1 * Time.deltaTime / 2f, data.armSlide.localPosition.y);
                }
                else
                {
                    data.isConnected = false;
                    data.isInMotion = false;
                }
                // Here a true entry means this arm has finished retracting.
                connected[i] = !data.isInMotion;
            }

            bool levelComplete = true;
            for (int i = 0; i < connected.Length; i++)
            {
                if (!connected[i])
                {
                    levelComplete = false;
                    break;
                }
            }

            if (levelComplete)
            {
                break;
            }
            yield return null;
        }
        jetWayAudio.Stop();
    }

    public void ToggleJetway(bool value)
    {
        // Shows or hides the whole jetway object through the Utils helper.
        Utils.AttemptEnableDisableGameObject(Jetway.gameObject, value);
    }

    /// <summary>
    /// Toggles the jetway's toggleable sprite renderers on or off.
    /// </summary>
    public void ToggleJetwaySprites(bool value)
    {
        for (int i = 0; i < jetwayToggleableSpriteRenderers.Length; i++)
        {
            jetwayToggleableSpriteRenderers[i].enabled = value;
        }
    }

    /// <summary>
    /// Both arrays are indexed together. If the saved array is shorter or null, the exception is
    /// swallowed, leaving earlier arms restored and later arms unchanged. Each transform keeps its
    /// current z because the saved positions are 2D.
    /// </summary>
    public void SetJetwayFromSerialization(JetwayData[] jetwayData)
    {
        try
        {
            for (int i = 0; i < jetwayMotionData.Length; i++)
            {
                JetwayMotionData data = jetwayMotionData[i];
                JetwayData serialData = jetwayData[i];

                data.isInMotion = serialData.isInMotion;
                data.isConnected = serialData.isConnected;
                data.armHinge.position = new Vector3(serialData.armHingePosition.x, serialData.armHingePosition.y, data.armHinge.position.z);
                data.armHinge.rotation = serialData.armHigneRotation;
                data.armSlide.position = new Vector3(serialData.armSlidePosition.x, serialData.armSlidePosition.y, data.armSlide.position.z);
                data.armSlide.rotation = serialData.armSlideRotation;
                data.armConnector.position = new Vector3(serialData.armConnectorPosition.x, serialData.armConnectorPosition.y, data.armConnector.position.z);
                data.armConnector.rotation = serialData.armConnectorRotation;
            }
        }
        catch (Exception)
        {/* ignore */ }
    }

    /// <summary>
    /// Each Vector3 position is stored into a Vector2 field, so z is dropped and restored from the
    /// scene on load.
    /// </summary>
    public JetwayData[] GetJetwayData()
    {
        JetwayData[] jetwayMotionDatas = new JetwayData[jetwayMotionData.Length];
        for (int i = 0; i < jetwayMotionData.Length; i++)
        {
            JetwayMotionData data = jetwayMotionData[i];
            jetwayMotionDatas[i] = new JetwayData
            {
                isInMotion = data.isInMotion,
                isConnected = data.isConnected,
                armHingePosition = data.armHinge.position,
                armHigneRotation = data.armHinge.rotation,
                armSlidePosition = data.armSlide.position,
                armSlideRotation = data.armSlide.rotation,
                armConnectorPosition = data.armConnector.position,
                armConnectorRotation = data.armConnector.rotation
            };
        }
        return jetwayMotionDatas;
    }
}

/// <summary>
/// Saved snapshot of one arm: its state flags plus the 2D position and rotation of each of its
/// three transforms.
/// </summary>
[Serializable]
public class JetwayData
{
    public bool isInMotion;
    public bool isConnected;
    public Vector2 armHingePosition;
    public Quaternion armHigneRotation;
    public Vector2 armSlidePosition;
    public Quaternion armSlideRotation;
    public Vector2 armConnectorPosition;
    public Quaternion armConnectorRotation;
}

/// <summary>
/// Scene references and live state for one arm. The flags are written by the coroutines and read by
/// the properties and the save code.
/// </summary>
[Serializable]
public class JetwayMotionData
{
    public bool isInMotion;
    public bool isConnected;
    public Transform armHinge;
    public Transform armSlide;
    public Transform armConnector;
    /// <summary>
    /// Target the hinge swings back to when retracting.
    /// </summary>
    public Transform startPoint;
    /// <summary>
    /// Assigned by each connect from the aircraft's door points.
    /// </summary>
    public Transform doorPoint;
}
