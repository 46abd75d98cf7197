/*
 * Object with size, quality and variation choices: lists variations, applies one, refreshes its
 * appearance and builds variation text.
 */
using UnityEngine;
using static Enums;

public interface IVariation
{
    bool DisplayPriceText { get; set; }
    bool DisplayRawVariationsText { get; }
    float VariationPivotX { get; }
    string GetVariationsText(ThreeStepScale size);

    Variation[] GetVariations();
    /// <summary>
    /// invokedAtPlacement is false when omitted.
    /// </summary>
    void SetVariation(ThreeStepScale sizeType, QualityType qualityType, int variationIndex, bool invokedAtPlacement = false);
    void SetObjectAppearance();
}
