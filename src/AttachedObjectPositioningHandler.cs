using UnityEngine;

/// <summary>
/// A class to handle randomly repositioning roads that would naturally be offcenter.
/// </summary>
public class AttachedObjectPositioningHandler : MonoBehaviour, IObserverOnPlaced
{
    [Header("Visibility State")]
    public bool isAllowedToDisappear = default;
    public float chanceOfDisappearing = 0.5f;
    [Space]
    public Vector2 randomizeValue = Vector2.zero;
    public float randomizeRotation = 10f;
    [Header("Positioning")]
    public bool onlyAllowFixedRotations = default;

    private PlaceableObject tempParentPlaceableObject = default;

    private void Awake()
    {
        //Check to see if the object has a parent placeable object
        tempParentPlaceableObject = GetComponentInParent<PlaceableObject>();

        // Objects under a PlaceableObject wait until it is placed, so the offset is applied to the
        // final position.
        if(tempParentPlaceableObject == null)
        {
            //No Parent Object, just run normal
            ExecuteObjectPositioningAdjustment();
        }
        else
        {
            //Parent Object, must be placed before executing
            tempParentPlaceableObject.SubscribeToPlaced(this);
        }
    }

    /// <summary>
    /// A method to randomize asset positioning, being aware if the object is meant to disappear.
    /// </summary>
    public void ExecuteObjectPositioningAdjustment()
    {
        //Visibility Check
        if (isAllowedToDisappear)
        {
            if (Utils.ChanceOccured(chanceOfDisappearing))
            {
                // The object is destroyed before any repositioning, so nothing below runs for an
                // object that disappears.
                Destroy(gameObject);
                return;
            }
        }

        //Rotational Check
        float rotation;
        if (onlyAllowFixedRotations)
        {
            // Fixed mode picks a whole step from -4 to 4, each step randomizeRotation degrees, for
            // example 10 gives -40 to 40.
            rotation = transform.eulerAngles.z + (Utils.RandomRangeI(-4, 4) * randomizeRotation);
        }
        else
        {
            rotation = transform.eulerAngles.z + Utils.RandomRangeF(-randomizeRotation, randomizeRotation);
        }

        //Positional Check
        Vector2 randomRepositionOffset = new Vector2(Utils.RandomRangeF(-randomizeValue.x, randomizeValue.x), Utils.RandomRangeF(-randomizeValue.y, randomizeValue.y));
        transform.localPosition = new Vector2(transform.localPosition.x - randomRepositionOffset.x, transform.localPosition.y - randomRepositionOffset.y);

        //Update Roation
        transform.eulerAngles = new Vector3(0f, 0f, rotation);

        //If the script gets here remove it, as it is no longer useful
        Destroy(this);
    }

    public void NotifyOnPlaced()
    {
        ExecuteObjectPositioningAdjustment();
    }
}
