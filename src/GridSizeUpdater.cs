/*
 * Each frame while active, sets the grid's constraint count to the child count, limited by
 * constraint through Utils.ClampMax; three children with constraint 5 give 3.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class GridSizeUpdater : MonoBehaviour
{
    public int constraint = 5;

    private GridLayoutGroup gridLayout;

    void Awake()
    {
        gridLayout = GetComponent<GridLayoutGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        if (gridLayout.gameObject.activeInHierarchy)
        {
            gridLayout.constraintCount = Utils.ClampMax(gridLayout.transform.childCount, constraint);
        }
    }
}
