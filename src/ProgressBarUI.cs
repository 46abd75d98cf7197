/*
 * Pooled progress bar that floats beside a followed object and shows a fill amount. Initialize
 * must run first, because it caches both sprite renderers. It ends by resetting the bar to hidden
 * and empty. Launch shows the bar and turns on per-frame following in Update; Reset hides it and
 * turns following off.
 */
using UnityEngine;

public class ProgressBarUI : MonoBehaviour, IPoolableObject
{
    private ITransform parentPersonTransform;
    private SpriteRenderer progressBarFillerSprite, progressBarrSprite;

    private bool isActivated;

    public Enums.ObjectPoolType ObjectPoolType
    {
        get { return Enums.ObjectPoolType.ProgressBar; }
    }

    public void Initialize()
    {
        progressBarFillerSprite = transform.Find("Filler").GetComponent<SpriteRenderer>();
        progressBarrSprite = GetComponent<SpriteRenderer>();

        Reset();
    }

    public void Launch()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        ToggleProgressBar(true);

        isActivated = true;
    }

    public void Reset()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, false);
        // The filler width goes to 0 so a reused bar starts empty.
        progressBarFillerSprite.size = new Vector2(0f, 0.25f);
        ToggleProgressBar(false);

        isActivated = false;
    }


    void Update()
    {
        if (isActivated)
            UpdatePosition();
    }

    public void UpdatePosition()
    {
        if (parentPersonTransform != null)
        {
            // The bar's own z rotation picks the side it sits on, 0.75 units from the parent: 0 is
            // above, 90 is left, 180 is below and any other angle is right. The int cast
            // truncates, so 89.9 falls into the right-hand case.
            int z = (int)transform.eulerAngles.z;

            var pos = parentPersonTransform.Position;

            if (z == 0)
                transform.position = new Vector3(pos.x, pos.y + 0.75f, -0.5f);
            else if (z == 90)
                transform.position = new Vector3(pos.x - 0.75f, pos.y, -0.5f);
            else if (z == 180)
                transform.position = new Vector3(pos.x, pos.y - 0.75f, -0.5f);
            else
                transform.position = new Vector3(pos.x + 0.75f, pos.y, -0.5f);
        }
    }

    public void SetParentToFollow(ITransform parentTransform)
    {
        this.parentPersonTransform = parentTransform;
    }

    public void SetProgressBarPercentage(float percentageValue)
    {
        if (float.IsNaN(percentageValue)) percentageValue = 0f;

        // NaN becomes 0, and the value is clamped to 0 to 1 and then doubled. For example, 0.5
        // gives width 1 out of a full width of 2, and the height stays 0.25.
        progressBarFillerSprite.size = new Vector2(Mathf.Clamp01(percentageValue) * 2f, 0.25f);
    }

    public void ToggleProgressBar(bool value)
    {
        progressBarFillerSprite.enabled = value;
        progressBarrSprite.enabled = value;
    }
}
