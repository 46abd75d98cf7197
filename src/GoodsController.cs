/*
 * Manages goods assets. It sets a sprite index and colour by container type, moves goods to a
 * transit object with a coroutine and usually removes them on arrival, and counts displacements
 * until a position reset is requested. It also tracks a consumable energy amount. Restoring reuses
 * the base restore and rerolls colours only for delivery boxes.
 */
using System.Collections;
using UnityEngine;

public class GoodsController : AssetController
{
    public GoodsModel GoodsModel
    {
        get { return GetModel<GoodsModel>(); }
    }

    int displacementCounter = 0;

    #region SET
    public override void Initialize()
    {
        AssetModel = new GoodsModel();

        GoodsModel.Initialize();

        base.Initialize();

        moveData.scale = new Vector3(0.5f, 0.5f, 0.01f);

        moveData.zValueReference = -0.05f;
    }

    public void SetValues(Enums.DeliveryContainerType containerType, Enums.DeliveryContentType contentType)
    {
        AssetModel.containerType = containerType;

        AssetModel.contentType = contentType;

        switch (containerType)
        {
            case Enums.DeliveryContainerType.DeliveryBox:
                AssetModel.assetIndex = 0;
                break;
            case Enums.DeliveryContainerType.RollContainer:
                // A roll container picks index 4 or 5 at random. Container types not listed keep
                // their current assetIndex.
                AssetModel.assetIndex = (Utils.RandomRangeF(0, 1) > 0.5f) ? 4 : 5;
                break;
            case Enums.DeliveryContainerType.MealCart:
                AssetModel.assetIndex = 6;
                moveData.scale = Vector3.one * 0.75f;
                break;
            case Enums.DeliveryContainerType.TrashBag:
                AssetModel.assetIndex = 7;
                break;
        }

        SetRandomAssetColor();
    }

    public void SetRandomAssetColor()
    {
        if (AssetModel.containerType == Enums.DeliveryContainerType.DeliveryBox)
        {
            GoodsModel.assetColor = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.goodsColor);
        }
        else
        {
            GoodsModel.assetColor = Color.white;
        }
    }
    #endregion

    #region MOVE
    public IEnumerator DeliverToTransitObject(Vector3 targetPosition, bool randomizeHeight, bool destroyOnTransitionCompletion = true)
    {
        // The target's z is replaced by 0, or by a random value between 0 and -0.5.
        targetPosition = new Vector3(targetPosition.x, targetPosition.y, (randomizeHeight)? Utils.RandomRangeF(0, -0.5f) : 0);

        moveData.SetSpeed(4, true);

        // Waits for arrival. The goods are removed afterwards unless destroyOnTransitionCompletion
        // is false.
        yield return StartCoroutine(GoToPositionDirect(targetPosition));

        if (destroyOnTransitionCompletion)
        {
            RemoveSelf();
        }
    }

    public void SetAsDisplaced()
    {
        displacementCounter++;

        // The counter is not cleared here, so from the fifth call on, every call requests a reset
        // until ResetPosition zeroes it.
        if (IsDisplaced())
        {
            Singleton<AirportController>.Instance.ResetConstructionMaterialPosition(this);
        }
    }

    public bool IsDisplaced()
    {
        return (displacementCounter >= 5);
    }

    public void ResetPosition(Vector3 position)
    {
        FloorPosition = position;

        displacementCounter = 0;
    }
    #endregion

    #region PROCESS

    public void UseGoods(int consumptionFactor)
    {
        // Energy starts at 10, and a factor of 3 takes it to 7, 4, 1 and then -2. IsDepleted
        // therefore turns true after the fourth use.
        GoodsModel.contentEnergyAmount -= consumptionFactor;
    }

    public bool IsDepleted()
    {
        return GoodsModel.contentEnergyAmount <= 0;
    }
    #endregion

    #region RESTORE
    public void RestoreGoodsFromSerializer(GoodsModel goods)
    {
        RestoreAssetFromSerializer(goods);

        // Only delivery boxes change, because SetRandomAssetColor sets every other container back
        // to white.
        if (goods.assetColor == Color.white || goods.assetColor == Color.clear)
        {
            SetRandomAssetColor();
        }
    }
    #endregion
}
