/*
 * Sizes a two-column button grid to fit its children: on Start it counts the active children, sets
 * the RectTransform height to 80 per started pair of buttons, capped at 400, and then applies
 * fixed cell, spacing and alignment settings.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (RectTransform))]
[RequireComponent(typeof (GridLayoutGroup))]
public class ButtonGroupHeightHandler : MonoBehaviour
{
  private RectTransform rect;
  private GridLayoutGroup grid;

  private void Awake()
  {
    this.rect = this.GetComponent<RectTransform>();
    this.grid = this.GetComponent<GridLayoutGroup>();
  }

  private void Start()
  {
    int num = 0;
    // Counted once in Start, so children activated later do not change the height.
    for (int index = 0; index < this.transform.childCount; ++index)
    {
      if (this.transform.GetChild(index).gameObject.activeInHierarchy)
        ++num;
    }
    // Example: 5 active children fall into 5-6 and get 240; 0 children still get 80, and 9 or more
    // get 400.
    if (num <= 2)
      this.rect.sizeDelta = new Vector2(this.rect.sizeDelta.x, 80f);
    else if (num > 2 && num <= 4)
      this.rect.sizeDelta = new Vector2(this.rect.sizeDelta.x, 160f);
    else if (num > 4 && num <= 6)
      this.rect.sizeDelta = new Vector2(this.rect.sizeDelta.x, 240f);
    else if (num > 6 && num <= 8)
      this.rect.sizeDelta = new Vector2(this.rect.sizeDelta.x, 320f);
    else
      this.rect.sizeDelta = new Vector2(this.rect.sizeDelta.x, 400f);
    this.SetGrid();
  }

  private void SetGrid()
  {
    this.grid.cellSize = new Vector2(45f, 45f);
    this.grid.spacing = new Vector2(30f, 30f);
    this.grid.startCorner = GridLayoutGroup.Corner.UpperLeft;
    this.grid.startAxis = GridLayoutGroup.Axis.Horizontal;
    this.grid.childAlignment = TextAnchor.UpperCenter;
    this.grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
    this.grid.constraintCount = 2;
  }
}
