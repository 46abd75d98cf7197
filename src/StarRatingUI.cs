/*
 * Colors a row of star images to show a business class, filling from the last image backwards. The
 * images are collected lazily from the Stars child. Each call resets them all to fadedColor and
 * then paints the ones that count with starColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarRatingUI : MonoBehaviour
{
    Image[] stars;
    public Color fadedColor;
    public bool autoFadeColor;
    public Enums.Colors starColor;
    /// <summary>
    /// Cached on first use, including inactive images. At least five are needed, since indices up
    /// to 4 are read.
    /// </summary>
    Image[] Stars
    {
        get
        {
            if(stars == null)
            {
                stars = transform.Find("Stars").GetComponentsInChildren<Image>(true);
            }
            return stars;
        }
    }

    void ColorStar(Image star)
    {
        star.color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(starColor);
    }

    public void SetContractStars(Enums.BusinessClass businessClass, Color backgroundColor)
    {
        if(autoFadeColor)
        {
            // Dividing by 1.4 darkens every channel, so a gray of 0.7 becomes 0.5, and
            // Utils.Opacity is then applied with 1. LoanContainerUI calls the one-argument
            // overload, so this step never runs for loans.
            fadedColor = Utils.Opacity(backgroundColor / 1.4f, 1);
        }
        SetContractStars(businessClass);
    }

    public void SetContractStars(Enums.BusinessClass businessClass)
    {
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].color = fadedColor;
        }

        // Small lights index 4, Medium lights 4 and 3, Large adds 2, Exclusive adds 1, and Premium
        // lights all; any other value leaves every star faded.
        switch (businessClass)
        {
            case Enums.BusinessClass.Small:
                ColorStar(Stars[4]);
                break;
            case Enums.BusinessClass.Medium:
                ColorStar(Stars[4]);
                ColorStar(Stars[3]);
                break;
            case Enums.BusinessClass.Large:
                ColorStar(Stars[4]);
                ColorStar(Stars[3]);
                ColorStar(Stars[2]);
                break;
            case Enums.BusinessClass.Exclusive:
                ColorStar(Stars[4]);
                ColorStar(Stars[3]);
                ColorStar(Stars[2]);
                ColorStar(Stars[1]);
                break;
            case Enums.BusinessClass.Premium:
                for (int i = 0; i < Stars.Length; i++)
                {
                    ColorStar(Stars[i]);
                }
                break;
        }
        

    }
}
