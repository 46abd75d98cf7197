using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recolors the active rows that have an Image every frame, alternating between two colors.
/// </summary>
public class ListColorAlternater : MonoBehaviour
{
    public Color color1; //the two colors determine what is used to alternate between, this is the first color
    public Color color2; //this is the second color
    public string headerPrefix; //certain cases like the stats list have a header that needs to be ignored, so we ignore valid children with this as a prefix
    public bool additiveColoring; //set to true if the colors passed in should be added with the base color instead of replacing it
    private Image image;
    private void Update()
    {
        // Runs every frame, so rows added or shown later are recolored without an explicit call.
        ColorList();
    }
    public void ColorList()
    {
        // Counts only rows that get colored, so skipped headers, inactive rows and rows without an
        // Image do not break the alternation.
        int count = 0;
        //loop through list elements
        for (int i = 0; i < transform.childCount; i++)
        {
            //it is possible to re-activate this component after the base color has been set, so we ignore alternating
            //colors on list items that are disabled
            if (transform.GetChild(i).gameObject.activeInHierarchy)
            {
                //check prefix
                if (!headerPrefix.Equals("")) //if there is no prefix then ignore this and apply the color alternation
                {
                    //check if prefix is present, if so ignore this child, if not then allow color changes
                    if (transform.GetChild(i).name.StartsWith(headerPrefix))
                    {
                        continue; //prefix was found so skip the rest of this loop
                    }
                }

                //check image
                image = transform.GetChild(i).GetComponent<Image>();
                if (image != null)
                {
                    count++;

                    // The first counted row (count 1) gets color2 and the second gets color1.
                    if (count % 2 == 0)
                    {
                        //check additive boolean then set color
                        if (additiveColoring)
                        {
                            // Additive mode adds on every call, and Update calls this each frame,
                            // so the color keeps accumulating rather than settling.
                            image.color += color1;
                        }
                        else
                        {
                            image.color = color1;
                        }
                        continue;
                    }

                    //check additive boolean then set color
                    if (additiveColoring)
                    {
                        image.color += color2;
                    }
                    else
                    {
                        image.color = color2;
                    }
                }
            }
        }
    }
}
