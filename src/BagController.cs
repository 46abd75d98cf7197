/*
 * Sets up bag assets. It creates a BagModel, whose mesh choice decides carry type and texture, and
 * mirrors that mesh into a MoveData z offset through SetZ. A new bag gets a colour plus a threat
 * level with matching content. A restored bag keeps its saved values and gets a colour only if
 * none was saved.
 */
using UnityEngine;

public class BagController : TransportableAssetController
{
    public BagModel BagModel
    {
        get { return GetModel<BagModel>(); }
    }

    public override string ObjectName
    {
        get { return LocalizationManager.GetLocalizedValue("BagController.cs.key.0"); }
    }

    #region SET
    public override void Initialize()
    {
        AssetModel = new BagModel();

        BagModel.Initialize();

        base.Initialize();

        moveData.scale = new Vector3(17, 17, 0.1f);

        SetZ(BagModel.meshIndex);

        Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
    }
    #endregion

    #region RESTORE
    public void RestoreBagFromSerializer(BagModel bagModel)
    {
        RestoreAssetFromSerializer(bagModel);

        // Color.clear marks a bag that was saved without a colour.
        if (AssetModel.assetColor == Color.clear)
        {
            SetColor(Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.bagColors));
        }

        // A Back-carried bag is forced onto mesh 1, with a texture from the same 7 to 9 range that
        // GenerateBagType uses for backpacks.
        if(bagModel.carryType == Enums.AssetCarryType.Back && bagModel.meshIndex != 1)
        {
            BagModel.meshIndex = 1;

            BagModel.textureType = Utils.RandomRangeI(7, 9);
        }
        
        SetZ(bagModel.meshIndex);
    }
    #endregion

    public void SetBagValues(Enums.BagModelType bagModelType, bool canContainDamgerousContent)
    {
        BagModel.GenerateBagType((int)bagModelType);

        SetZ(BagModel.meshIndex);

        BagModel.bagModelType = bagModelType;

        SetColor(Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.bagColors));

        if (!BagModel.spawnedFromSerializer)
        {
            BagModel.threatLevel = Utils.RandomItemInCollection(Utils.threatLevels);

            // When dangerous content is not allowed, a rolled threat level of 2 is replaced by a
            // roll between 0 and 1, and content is then chosen for that level.
            if (BagModel.threatLevel == 2 && !canContainDamgerousContent) BagModel.threatLevel = Utils.RandomRangeI(0, 1);

            BagModel.contentType = SingletonNonDestroy<DataPlaceholder>.Instance.GetRandomContentTypeByThreatLevel(BagModel.threatLevel);
        }
    }

    public void SetZ(int meshIndex)
    {
        // Mesh 1 sits at a z of -0.061 and every other mesh at -0.05.
        moveData.zValueReference = (meshIndex == 1) ? -0.061f : -0.05f;
    }
}
