/*
 * Configures tool assets by tool type, choosing their sprite index and scale. These are reapplied
 * on restore, because the scale lives in MoveData rather than in the saved model.
 */
using UnityEngine;

public class ToolController : TransportableAssetController
{
    public ToolModel ToolModel
    {
        get { return GetModel<ToolModel>(); }
    }
    #region SET
    public override void Initialize()
    {
        AssetModel = new ToolModel();

        ToolModel.Initialize();

        base.Initialize();

        moveData.scale = new Vector3(0.5f, 0.5f, 0.1f);

        moveData.zValueReference = -0.05f;
    }

    public void SetToolValues(Enums.ToolType toolType)
    {
        ToolModel.toolType = toolType;

        // Tool types not listed keep the 0.5 scale from Initialize and their current assetIndex.
        switch (ToolModel.toolType)
        {
            case Enums.ToolType.Wrench:
                ToolModel.assetIndex = 1;
                moveData.scale = new Vector3(0.4f, 0.4f, 0.1f); 
                break;
            case Enums.ToolType.Broom:
                ToolModel.assetIndex = 2;
                moveData.scale = new Vector3(0.6f, 0.6f, 0.1f);
                break;
            case Enums.ToolType.Hammer:
                ToolModel.assetIndex = 3;
                moveData.scale = new Vector3(0.45f, 0.45f, 0.1f);
                break;
        }

        moveData.zValueReference = -0.05f;

        SetColor(Color.white);
    }
    #endregion

    #region RESTORE
    public void RestoreToolFromSerializer(ToolModel toolModel)
    {
        RestoreAssetFromSerializer(toolModel);

        // This also resets a restored tool's colour to white.
        SetToolValues(toolModel.toolType);
    }
    #endregion
}
