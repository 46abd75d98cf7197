/// <summary>
/// After base initialization, goods get front carrying, a 0.1 arrival distance, 10 energy and
/// outdoor placement.
/// </summary>
[System.Serializable]
public class GoodsModel : AssetModel
{
    public int contentEnergyAmount;

    public override void Initialize()
    {
        base.Initialize();

        carryType = Enums.AssetCarryType.Front;

        acceptedTargetDistance = 0.1f;

        contentEnergyAmount = 10;

        isInside = false;
    }

    public void ResetModel()
    {
        contentEnergyAmount = 0;
    }
}
