/// <summary>
/// Holds a bag's kind and maps a mesh type number to a mesh index, texture range, carry type and
/// bag kind.
/// </summary>
[System.Serializable]
public class BagModel : TransportableAssetModel
{
    public Enums.BagModelType bagModelType;

    public override void Initialize()
    {
        // The bag type is chosen at random before base initialization assigns the Reference.
        GenerateBagType(Utils.RandomRangeI(0, 2));

        base.Initialize();
    }

    public void ResetBagModel()
    {
        ResetTransportableAssetModel();
    }

    /// <summary>
    /// Mesh type 3 reuses mesh index 2 with textures 11 to 12. A number outside 0 to 3 leaves every
    /// field unchanged.
    /// </summary>
    public void GenerateBagType(int meshType)
    {
        if (meshType == 0)
        {
            textureType = Utils.RandomRangeI(0, 6);

            carryType = Enums.AssetCarryType.AnyHand;

            bagModelType = Enums.BagModelType.RollBag;

            meshIndex = meshType;

        }
        else if (meshType == 1)
        {
            textureType = Utils.RandomRangeI(7, 9);

            carryType = Enums.AssetCarryType.Back;

            bagModelType = Enums.BagModelType.Backpack;

            meshIndex = meshType;
        }
        else if (meshType == 2)
        {
            textureType = 10;

            carryType = Enums.AssetCarryType.AnyHand;

            bagModelType = Enums.BagModelType.Briefcase;

            meshIndex = meshType;
        }
        else if (meshType == 3)
        {
            textureType = Utils.RandomRangeI(11, 12);

            carryType = Enums.AssetCarryType.AnyHand;

            bagModelType = Enums.BagModelType.ShoppingBag;

            meshIndex = 2;
        }
    }
}
