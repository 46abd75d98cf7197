/*
 * Drives one decorative aircraft in the main menu scene. A formation pass flies it once, at a
 * fixed scale and speed, to a given point and then hands off to an endless loop of normal flights.
 * Each normal flight starts just outside one screen edge at a random scale, flies past an edge at
 * a randomized speed, and is followed by a 10 to 20 second pause. Positions are in screen-pixel
 * units taken from Screen.width and Screen.height, with a 100-unit margin beyond each edge. Awake
 * hides the effects child, and Fly shows it again on its first frame.
 */
using System.Collections;
using UnityEngine;

public class MainMenuWorldAircraftController : MonoBehaviour
{
    /// <summary>
    /// IsAvailable rolls this chance through Utils.ChanceOccured. The environment controller checks
    /// it once when it loads, so a failed roll keeps the aircraft out of every simulation in that
    /// scene.
    /// </summary>
    public float displaymentProbability = 1f;
    private readonly float minWaitTime = 10f;
    private readonly float maxWaitTime = 20f;

    private Transform effectsTransform;
    public float movementSpeed;

    private void Awake()
    {
        // set up effect transforms
        effectsTransform = transform.Find("Effects")?.transform;
        // security in case an aircraft doens't have effects.
        if (effectsTransform != null)
        { 
            Utils.AttemptEnableDisableGameObject(effectsTransform.gameObject, false);
            ParticleSystem[] particleSystems = effectsTransform.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                // Each particle system gets its own random start lifetime between 7 and 15.
                particleSystem.SetStartLifetime(Utils.RandomRangeF(7, 15));
            }
        }
    }

    public bool IsAvailable()
    {
        return Utils.ChanceOccured(displaymentProbability);
    }

    public void StartFormationFlight(Vector3 startPoint, Vector3 endPoint, Vector3 formationRotation)
    {
        gameObject.SetActive(true);
        transform.position = startPoint;
        transform.eulerAngles = formationRotation;
        // Formation flights use a fixed 3x scale and a speed of 250, unlike the random scale and
        // speed of normal flights.
        transform.localScale = new Vector3(3, 3, 3);
        StartCoroutine(Fly(endPoint, 250, true));
    }

    public void StartNormalFlight()
    {
        gameObject.SetActive(true);
        StartCoroutine(NormalFlight());
    }

    private IEnumerator NormalFlight()
    { 
        while (true)
        {
            ResetAircraft();
            // Speed varies per flight from 0.75 to 1.5 times movementSpeed. Yielding the nested
            // coroutine waits for arrival before the pause starts.
            yield return StartCoroutine(Fly(GenerateEndPoint(), movementSpeed * Utils.RandomRangeF(0.75f, 1.5f), false));
            yield return new WaitForSeconds(Utils.RandomRangeF(minWaitTime, maxWaitTime));
        }
    }

    /// <summary>
    /// Moves and turns the aircraft one step per frame until it is within 1 unit of the target.
    /// After arriving, formation flights only start the normal flight loop. The Vector3 end point
    /// from StartFormationFlight converts implicitly to this Vector2, dropping z.
    /// </summary>
    public IEnumerator Fly(Vector2 targetPosition, float speed, bool flyingInFormation)
    {
        // start animation
        if (effectsTransform != null)
            Utils.AttemptEnableDisableGameObject(effectsTransform.gameObject, true);

        while (true)
        {
            if (Utils.IsPositionWithinArea(transform.position, 1f, targetPosition))
                break;

            MovementManager.Move(transform, targetPosition, speed);
            MovementManager.RotateTowards(transform, targetPosition, speed, false);

            yield return null;
        }

        if (flyingInFormation)
            StartCoroutine(NormalFlight());
    }

    private void ResetAircraft()
    {
        float scale = Utils.RandomRangeF(1, 3);
        // The z scale stays 1 for normal flights.
        transform.localScale = new Vector3(scale, scale, 1);

        SetStartPoint();
    }

    /// <summary>
    /// Puts the aircraft 100 units outside the screen so it enters from off screen. Half the time
    /// it goes on the top or bottom edge with a random x, otherwise on the left or right edge with
    /// a random y.
    /// </summary>
    private void SetStartPoint()
    {
        float x;
        float y;
        if (Utils.RandomRangeF(0, 1) < 0.5)
        {
            x = Utils.RandomRangeF(-100, Screen.width + 100);
            if (Utils.RandomRangeI(0, 1) < 0.5)
                y = Screen.height + 100;
            else
                y = -100;
        }
        else
        {
            y = Utils.RandomRangeF(-100, Screen.height + 100);
            if (Utils.RandomRangeF(0, 1) < 0.5)
                x = -100;
            else
                x = Screen.width + 100;
        }
        transform.position = new Vector2(x, y);
    }

    private Vector2 GenerateEndPoint()
    {
        float x;
        float y;
        if (Utils.RandomRangeF(0, 1) < 0.5)
        {
            x = Utils.RandomRangeF(-100, Screen.width + 100);
            // The end point reads the position SetStartPoint just set. A start at or above
            // Screen.height rules out the top edge, so the aircraft exits at y = -100 and crosses
            // the screen instead of following the edge it entered on.
            if (Utils.RandomRangeI(0, 1) < 0.5 && transform.position.y < Screen.height)
                y = Screen.height + 100;
            else
                y = -100;
        }
        else
        {
            y = Utils.RandomRangeF(-100, Screen.height + 100);
            // In the same way, a start at x <= 0 always gets the exit x = Screen.width + 100.
            if (Utils.RandomRangeF(0, 1) < 0.5 && transform.position.x > 0)
                x = -100;
            else
                x = Screen.width + 100;
        }
        return new Vector2(x, y);
    }
}
