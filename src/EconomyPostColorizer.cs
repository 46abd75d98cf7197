/*
 * Colors an economy list: Awake caches the Image of each child of list, and the SetListColor
 * overloads stripe those cached images by even and odd index. Children added after Awake are not
 * colored.
 */
using UnityEngine;
using UnityEngine.UI;

public class EconomyPostColorizer : MonoBehaviour {
    public Image header;
    public Transform list;
    private Image[] listItems;

    private void Awake() {
        listItems = new Image[list.childCount];
        for (int i = 0; i < list.childCount; ++i) {
            listItems[i] = list.GetChild(i).GetComponent<Image>();
        }
    }
    public void SetListColor(Color a, Color b) {
        for (int i = 0; i < listItems.Length; ++i) {
            listItems[i].color = (i % 2 == 0) ? a : b;
        }
    }

    /// <summary>
    /// Odd rows are a multiplied component-wise by (add, add, add, 1), so alpha stays unchanged.
    /// Example: a = (1, 0.5, 0, 1) with add 0.8 gives (0.8, 0.4, 0, 1).
    /// </summary>
    public void SetListColor(Color a, float add) {
        for (int i = 0; i < listItems.Length; ++i) {
            listItems[i].color = (i % 2 == 0) ? a : a * new Color(add,add,add);
        }
    }

    public void SetHeaderColor(Color color) {
        header.color = color;
    }
}
