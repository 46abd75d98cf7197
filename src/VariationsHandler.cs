/*
 * Builds and shows the variations panel, a grid of three size rows by three quality columns that
 * holds pooled buttons, one for each Variation returned by the selected object. SetVariations is
 * the entry point. It hides the panel, returns all previous buttons to the pool and disables every
 * row and column. It then lets each variation re-enable only its own row and column before showing
 * the panel again. The static fields hold the current variation selection shared with the buttons,
 * while Variation and VariationPackage carry a size, quality, index and text for each entry. Awake
 * must run first, since it finds the rows, headers, arrow and pool under this transform by name.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// One entry offered by an object: its lookup triple, the icon for its button and the name shown on
/// hover; the shorter constructor leaves the text empty.
/// </summary>
public struct Variation
{
    public VariationPackage variationPackage;

    public Sprite icon;

    public string text;

    public Variation(Enums.ThreeStepScale size, Enums.QualityType qualityType, int index, Sprite icon)
    {
        this.variationPackage = new VariationPackage(size, qualityType, index);
        this.icon = icon;

        text = "";
    }

    public Variation(Enums.ThreeStepScale size, Enums.QualityType qualityType, int index, Sprite icon, string text)
    {
        // When a text is given, the same string is stored both here and as the package name.
        this.variationPackage = new VariationPackage(size, qualityType, index, text);
        this.icon = icon;

        this.text = text;
    }
}

/// <summary>
/// Lookup key for a variation (size, quality, index) with an optional name that stays empty unless
/// given.
/// </summary>
public struct VariationPackage
{
    public Enums.ThreeStepScale size;
    public Enums.QualityType quality;
    public int index;

    public string name;

    public VariationPackage(Enums.ThreeStepScale size, Enums.QualityType quality, int index)
    {
        this.size = size;
        this.quality = quality;
        this.index = index;

        this.name = "";
    }

    public VariationPackage(Enums.ThreeStepScale size, Enums.QualityType quality, int index, string name) : this(size, quality, index)
    {
        this.name = name;
    }
}

public class VariationsHandler : Singleton<VariationsHandler>
{
    /// <summary>
    /// Current size selection, written by VariationsButtonAssigner when a variation is clicked; it
    /// starts at Medium, as does quality, with index 0.
    /// </summary>
    public static Enums.ThreeStepScale CurrentVariationSizeType { get; set; } = Enums.ThreeStepScale.Medium;

    public static Enums.QualityType CurrentVariationQualityType { get; set; } = Enums.QualityType.Medium;

    public static int currentVariationIndex = 0;

    public static bool isCopyingVariation = false;

    public static bool setVariationsColor = false;
    public static Color currentVariationColor = Color.white;

    public static bool setVariationsRotation = false;
    public static float currentVariationRotation = 0f;

    /// <summary>
    /// Object the panel was last opened for; the buttons read it to find prefabs and replace it
    /// with the chosen variation.
    /// </summary>
    public PlaceableObject currentVariationObject;

    /// <summary>
    /// Buttons taken from the pool for the current panel contents; ClearVariations returns each one
    /// and empties the list.
    /// </summary>
    private readonly List<VariationsButtonAssigner> displayedVariationsButtons = new List<VariationsButtonAssigner>();

    private Animator animator;

    private Transform arrow;

    /// <summary>
    /// Every row and column transform: ClearVariations disables all of them, and Awake clears the
    /// grids of those whose names contain Column.
    /// </summary>
    [Space]
    public List<Transform> allRowsAndColumns;

    private Transform smallSizeRow;
    private Transform mediumSizeRow;
    private Transform largeSizeRow;

    private TextMeshProUGUI smallSizeText;
    private TextMeshProUGUI mediumSizeText;
    private TextMeshProUGUI largeSizeText;

    /// <summary>
    /// Indices 0, 1 and 2 hold the Low, Medium and High quality columns of each size row, the order
    /// GetQualityRow relies on.
    /// </summary>
    private Transform[] smallSizeQualityRow;
    private Transform[] mediumSizeQualityRow;
    private Transform[] largeSizeQualityRow;

    public GameObject objectVariationContainer;
    private Transform poolTransform;
    private PoolHandler<VariationsButtonAssigner> variationButtonPool;

    /// <summary>
    /// Culture captured in Awake; SetVariations rebuilds the currency headers when the game setting
    /// no longer matches it.
    /// </summary>
    private System.Globalization.CultureInfo currentCulture;

    private void Awake()
    {
        base.Awake();

        animator = GetComponent<Animator>();

        // Removes every grid child whose name does not start with Header, so at runtime the grids
        // hold only pooled buttons besides their headers.
        for (int i = 0; i < allRowsAndColumns.Count; i++)
        {
            if (allRowsAndColumns[i].name.Contains("Column"))
            {
                Transform grid = allRowsAndColumns[i].Find("Grid");
                // Destroy takes effect at the end of the frame, so the child count and indices
                // stay stable while this loop runs.
                for (int j = 0; j < grid.childCount; j++)
                {
                    if (!grid.GetChild(j).name.StartsWith("Header"))
                    {
                        Destroy(grid.GetChild(j).gameObject);
                    }
                }
            }
        }

        arrow = transform.Find("Arrow");

        poolTransform = transform.Find("PoolCache");
        variationButtonPool = new PoolHandler<VariationsButtonAssigner>(objectVariationContainer, poolTransform, 8);

        smallSizeRow = transform.Find("SmallSizeRow");
        smallSizeText = smallSizeRow.Find("HeaderText").GetComponent<TextMeshProUGUI>();

        mediumSizeRow = transform.Find("MediumSizeRow");
        mediumSizeText = mediumSizeRow.Find("HeaderText").GetComponent<TextMeshProUGUI>();

        largeSizeRow = transform.Find("LargeSizeRow");
        largeSizeText = largeSizeRow.Find("HeaderText").GetComponent<TextMeshProUGUI>();

        currentCulture = GameSettingManager.CultureInfoForVariation;
        SetAllTextRows();

        // The panel starts hidden until SetVariations is called.
        TogglePanel(false);
    }

    private void SetAllTextRows()
    {
        smallSizeQualityRow = SetQualityTextAndRows(smallSizeRow);
        mediumSizeQualityRow = SetQualityTextAndRows(mediumSizeRow);
        largeSizeQualityRow = SetQualityTextAndRows(largeSizeRow);
    }

    /// <summary>
    /// Finds the Low, Medium and High quality columns under a size row and writes the culture's
    /// currency symbol into their headers once, twice and three times; with a symbol of $, the
    /// headers read $, $$ and $$$.
    /// </summary>
    private Transform[] SetQualityTextAndRows(Transform row)
    {
        string currencySymbol = GameSettingManager.CultureInfoForVariation.NumberFormat.CurrencySymbol;

        Transform[] qualityRow = new Transform[3];
        qualityRow[0] = row.Find("LowQualityColumn");
        qualityRow[0].Find("HeaderText").GetComponent<TextMeshProUGUI>().text = currencySymbol;

        qualityRow[1] = row.Find("MediumQualityColumn");
        qualityRow[1].Find("HeaderText").GetComponent<TextMeshProUGUI>().text = currencySymbol + currencySymbol;

        qualityRow[2] = row.Find("HighQualityColumn");
        qualityRow[2].Find("HeaderText").GetComponent<TextMeshProUGUI>().text = currencySymbol + currencySymbol + currencySymbol;

        return qualityRow;
    }

    /// <summary>
    /// Only shows or hides the three price headers; their text is set by SetQualityTextAndRows.
    /// </summary>
    private void SetQualityText(Transform[] qualityRow, bool setPrice)
    {
        Utils.AttemptEnableDisableGameObject(qualityRow[0].Find("HeaderText").gameObject, setPrice);
        Utils.AttemptEnableDisableGameObject(qualityRow[1].Find("HeaderText").gameObject, setPrice);
        Utils.AttemptEnableDisableGameObject(qualityRow[2].Find("HeaderText").gameObject, setPrice);
    }

    /// <param name="buttonTransform">The transform that causes the object to set the Variations panel position.</param>
    public void SetVariations(IVariation variationObject, Transform buttonTransform, Color iconColor)
    {
        TogglePanel(false);
        ClearVariations();

        // Only the x coordinate follows the button; the panel keeps its own height.
        transform.position = new Vector2(buttonTransform.position.x, transform.position.y);

        GetComponent<RectTransform>().pivot = new Vector2(variationObject.VariationPivotX, 0);
        // A pivot of exactly 0.4 moves the arrow 22.5 units left; any other pivot puts it at 0.
        if (variationObject.VariationPivotX == 0.4f)
        {
            arrow.localPosition = new Vector2(-22.5f, arrow.localPosition.y);
        }
        else
        {
            arrow.localPosition = new Vector2(0, arrow.localPosition.y);
        }

        // The same object is kept as a PlaceableObject, and its variations are read from that
        // reference.
        currentVariationObject = variationObject as PlaceableObject;

        Variation[] variations = currentVariationObject.GetVariations();
        for (int i = 0; i < variations.Length; i++)
        {
            SetVariation(variations[i], variationObject, iconColor);
        }

        if (currentCulture != GameSettingManager.CultureInfoForVariation)
        {
            SetAllTextRows();
        }

        SetQualityText(smallSizeQualityRow, variationObject.DisplayPriceText);
        SetQualityText(mediumSizeQualityRow, variationObject.DisplayPriceText);
        SetQualityText(largeSizeQualityRow, variationObject.DisplayPriceText);

        // The panel is enabled before the header checks because activeInHierarchy is false for
        // every row while this object is inactive.
        TogglePanel(true);

        // A size header is shown only when another size row is also in use; for example, if only
        // the medium row holds variations, all three expressions are false and no size header
        // appears.
        smallSizeText.enabled = mediumSizeRow.gameObject.activeInHierarchy || largeSizeRow.gameObject.activeInHierarchy;
        mediumSizeText.enabled = smallSizeRow.gameObject.activeInHierarchy || largeSizeRow.gameObject.activeInHierarchy;
        largeSizeText.enabled = smallSizeRow.gameObject.activeInHierarchy || mediumSizeRow.gameObject.activeInHierarchy;

        animator.Play("PanelPopup");
    }

    /// <summary>
    /// Places one variation: finds the grid under its size row and quality column, sets that grid's
    /// constraint, takes a button from the pool, fills it and parents it to the grid, then writes
    /// the size row's header text.
    /// </summary>
    private void SetVariation(Variation variation, IVariation variationObject, Color iconColor)
    {
        Transform parent = GetVariationParentTransform(variation.variationPackage.size, variation.variationPackage.quality).Find("Grid");

        if (variationObject is PlaceableItem)
        {
            // Logo decorations and small logotypes use a constraint of 20 in the high quality
            // column and 8 elsewhere; every other item and every structure uses 5.
            if ((variationObject as PlaceableItem).itemType == Enums.ItemType.LogoDecoration || (variationObject as PlaceableItem).itemType == Enums.ItemType.SmallLogotype)
            {
                if (variation.variationPackage.quality == Enums.QualityType.High)
                {
                    parent.GetComponent<GridSizeUpdater>().constraint = 20;
                }
                else
                {
                    parent.GetComponent<GridSizeUpdater>().constraint = 8;
                }
            }
            else
            {
                parent.GetComponent<GridSizeUpdater>().constraint = 5;
            }
        }
        else
        {
            parent.GetComponent<GridSizeUpdater>().constraint = 5;
        }

        // If the pool yields no button, the variation gets no button, but its size header text is
        // still set below.
        if (variationButtonPool.TryGetPoolObject(true, out VariationsButtonAssigner poolObject))
        {
            displayedVariationsButtons.Add(poolObject);
            poolObject.SetVariationsButton(variation.variationPackage, variation.text, variation.icon, iconColor);
            // The button is filled before it is parented, and ClearVariations moves it back under
            // the pool cache before returning it.
            poolObject.transform.SetParent(parent);
        }

        SetVariationText(variation.variationPackage.size, variationObject);
    }

    /// <summary>
    /// Writes the localized header for the given size; it is called once per variation, so a size
    /// with several variations rewrites the same text.
    /// </summary>
    private void SetVariationText(Enums.ThreeStepScale size, IVariation variationObject)
    {
        switch (size)
        {
            case Enums.ThreeStepScale.Small:
                smallSizeText.text = LocalizationManager.GetGenericKeyFromEnum(variationObject.GetVariationsText(size), true);
                break;

            case Enums.ThreeStepScale.Medium:
                mediumSizeText.text = LocalizationManager.GetGenericKeyFromEnum(variationObject.GetVariationsText(size), true);
                break;

            case Enums.ThreeStepScale.Large:
                largeSizeText.text = LocalizationManager.GetGenericKeyFromEnum(variationObject.GetVariationsText(size), true);
                break;
        }
    }

    /// <summary>
    /// Enables the size row as a side effect and returns the matching quality column; a size or
    /// quality outside the three cases gives null.
    /// </summary>
    private Transform GetVariationParentTransform(Enums.ThreeStepScale size, Enums.QualityType quality)
    {
        switch (size)
        {
            case Enums.ThreeStepScale.Small:
                Utils.AttemptEnableDisableGameObject(smallSizeRow.gameObject, true);
                return GetQualityRow(quality, smallSizeQualityRow);

            case Enums.ThreeStepScale.Medium:
                Utils.AttemptEnableDisableGameObject(mediumSizeRow.gameObject, true);
                return GetQualityRow(quality, mediumSizeQualityRow);

            case Enums.ThreeStepScale.Large:
                Utils.AttemptEnableDisableGameObject(largeSizeRow.gameObject, true);
                return GetQualityRow(quality, largeSizeQualityRow);

            default:
                return null;
        }
    }

    private Transform GetQualityRow(Enums.QualityType quality, Transform[] row)
    {
        switch (quality)
        {
            case Enums.QualityType.Low:
                Utils.AttemptEnableDisableGameObject(row[0].gameObject, true);
                return row[0];

            case Enums.QualityType.Medium:
                Utils.AttemptEnableDisableGameObject(row[1].gameObject, true);
                return row[1];

            case Enums.QualityType.High:
                Utils.AttemptEnableDisableGameObject(row[2].gameObject, true);
                return row[2];

            default:
                return null;
        }
    }

    /// <summary>
    /// Returns every displayed button to the pool under the pool cache transform, then disables all
    /// rows and columns so the next SetVariations shows only those it re-enables.
    /// </summary>
    public void ClearVariations()
    {
        for (int i = 0; i < displayedVariationsButtons.Count; i++)
        {
            displayedVariationsButtons[i].transform.SetParent(poolTransform);
            variationButtonPool.ReturnPoolObject(displayedVariationsButtons[i]);
        }
        displayedVariationsButtons.Clear();

        Utils.AttemptEnableDisableTransforms(false, allRowsAndColumns);
    }

    public void TogglePanel(bool value)
    {
        Utils.AttemptEnableDisableGameObject(gameObject, value);
    }
}
