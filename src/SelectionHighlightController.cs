/*
 * Shows a single translucent sprite highlight over a selected object or world point, reached
 * through the static Instance set in Awake. Both SetSelectionHighlighter overloads act only while
 * UIController.showUI is true; each first hides any current highlight, then sets the sprite's
 * scale, position, sorting layer, shape and tint. The object-following overload can start the
 * FollowObject coroutine, and HideSelectionHighlight stops it. Start creates that enumerator once
 * and hides the highlight.
 */
using System.Collections;
using UnityEngine;

public class SelectionHighlightController : MonoBehaviour
{
	private SpriteRenderer selectionSpriteRenderer;
	public static SelectionHighlightController Instance;
	private ITransform transformToFollow;

	private IEnumerator followObject;

	private void Awake()
	{
		Instance = this;
		selectionSpriteRenderer = GetComponent<SpriteRenderer>();
	}

	private void Start()
	{
		HideSelectionHighlight();
		// The same enumerator is kept so that StopCoroutine and a later StartCoroutine pause and
		// resume one endless loop rather than starting new ones.
		followObject = FollowObject();
	}

	public void SetSelectionHighlighter(ITransform transToFollow, Vector2 size, bool shouldFollow, string layerName, int layerOrder, Color canvasColor, Enums.SelectionImage selectionImage)
	{
		if (UIController.showUI)
			{
				HideSelectionHighlight();
				this.transformToFollow  = transToFollow;
		// Size is multiplied by 2.03 to give the scale, so a size of (1, 1) becomes a scale of
		// (2.03, 2.03).
		SetSelectionHighlightSizeAndPosition(size * 2.03f, transToFollow.Position, transToFollow.Rotation);

        selectionSpriteRenderer.sortingLayerName = layerName;
        selectionSpriteRenderer.sortingOrder = layerOrder;

                if (selectionImage == Enums.SelectionImage.Square) selectionSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericSquare;
                else if (selectionImage == Enums.SelectionImage.Circle) selectionSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericCircle;
        // The tint keeps the given color but sets its opacity to 0.2.
        selectionSpriteRenderer.color = canvasColor.Opacity(0.2f);
		selectionSpriteRenderer.enabled = true;

		if (shouldFollow) StartCoroutine(followObject);

                Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.PointerClick, true, 0.05f);
    }
    }

    public void SetSelectionHighlighter(Vector2 position, Vector2 size, Vector2 offset, string layerName, int layerOrder, Color canvasColor, Enums.SelectionImage selectionImage, float height = 0f)
    {
        if (UIController.showUI)
        {
            HideSelectionHighlight();
            
            SetSelectionHighlightSizeAndPosition(size * 2.03f, position.SetZ(height) + offset.ToVector3(0f), default(Quaternion));

            selectionSpriteRenderer.sortingLayerName = layerName;
            selectionSpriteRenderer.sortingOrder = layerOrder;

            if (selectionImage == Enums.SelectionImage.Square) selectionSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericSquare;
            else if (selectionImage == Enums.SelectionImage.Circle) selectionSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericCircle;
            selectionSpriteRenderer.color = canvasColor.Opacity(0.2f);
            selectionSpriteRenderer.enabled = true;
        }
    }

    public void HideSelectionHighlight()
    {
        selectionSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericCircle;
        
        // The followed object is cleared before the coroutine is stopped, so a resumed
        // FollowObject reads null until a new object is set.
        transformToFollow = null;

        if (followObject != null) StopCoroutine(followObject);

        selectionSpriteRenderer.enabled = false;
    }

    public void ToggleSelectionHightlight()
    {
        selectionSpriteRenderer.enabled = !selectionSpriteRenderer.enabled;
    }

	private IEnumerator FollowObject()
	{
		while (true)
		{
			try
			{
				// Exceptions from reading the followed object, such as when it is null, are caught
				// so the loop keeps running. Only its z rotation is copied.
				transform.position = transformToFollow.Position;
				transform.eulerAngles = new Vector3(0, 0, transformToFollow.Rotation.eulerAngles.z);
			}
			catch (System.Exception)
			{

			}

			yield return null;
		}
	}

    private void SetSelectionHighlightSizeAndPosition(Vector2 size, Vector3 position, Quaternion rotation)
    {
        transform.localScale = size;
        transform.position = position;
        transform.eulerAngles = transform.eulerAngles.SetZ(rotation.eulerAngles.z);
    }
}
