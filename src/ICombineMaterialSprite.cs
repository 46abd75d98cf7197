/// <summary>
/// Exposes a combined vehicle sprite that can be read and replaced.
/// </summary>
public interface ICombineMaterialSprite
{
    CombinedVehicleSprite CombinedVehicleSprite { get; set; }
}
