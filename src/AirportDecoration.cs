/// <summary>
/// Supplies the three placement variations of this structure. All three share the same icon from
/// the structure data singleton and each has its own localized name. The first is small scale, and
/// the two medium ones differ only in the third argument, 0 or 1.
/// </summary>
public class AirportDecoration : PlaceableStructure
{
    public override Variation[] GetVariations()
    {
        return new Variation[3]
        {
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0,
                SingletonNonDestroy<DataPlaceholderStructures>.Instance.airportDecorationIcon, LocalizationManager.GetLocalizedValue("object-name.key.airport-decoration")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0,
                SingletonNonDestroy<DataPlaceholderStructures>.Instance.airportDecorationIcon, LocalizationManager.GetLocalizedValue("object-name.key.blast-fence")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 1,
                SingletonNonDestroy<DataPlaceholderStructures>.Instance.airportDecorationIcon, LocalizationManager.GetLocalizedValue("object-name.key.ils-system"))
        };
    }
}
