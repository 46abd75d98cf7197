/*
 * Sets this RectTransform's height each time the object is enabled: 90 when fewer than three
 * children are active in the hierarchy, otherwise 170, keeping the width.
 */
using UnityEngine;

public class PlaceableGroupHeight : MonoBehaviour
{
	private RectTransform rect;

	private void Awake()
	{
		this.rect = base.GetComponent<RectTransform>();
	}
	private void OnEnable()
	{
		int activeChildren = 0;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			if (base.transform.GetChild(i).gameObject.activeInHierarchy)
			{
				activeChildren++;
			}
		}
		if (activeChildren < 3)
		{
			this.rect.sizeDelta = new Vector2(this.rect.sizeDelta.x, 90f);
			return;
		}
		this.rect.sizeDelta = new Vector2(this.rect.sizeDelta.x, 170f);
	}
}
