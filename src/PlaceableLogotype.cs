/*
 * Defines a placeable logo item whose possible looks come from three sources, by quality tier: Low
 * is the rendered airport logo, Medium is the logos of active airline and franchise businesses,
 * and High is the sticker list. A newly placed logo gets its sprite from a lookup by quality and
 * variation index. A logo loaded from a save gets its sprite by matching its stored object name
 * within its quality tier. SetCorrectLogoSize fits the sprite within 256 pixels, and
 * CalculateOrientation turns the result into the grid footprint. That footprint is saved by the
 * serializer and restored by SetObjectFromSerializer.
 */
using System.Collections.Generic;
using UnityEngine;
using static Enums;

public class PlaceableLogotype : PlaceableItem, ISizeable
{ 
    public override Variation[] GetVariations()
    {
        List<Variation> variations = new List<Variation>();
        List<BusinessModel> playerManagementBusinesses = new List<BusinessModel>();
        // Airlines are added before franchises. The Medium variation index i is therefore a
        // position in this combined list, so changing this order changes which business an index
        // refers to.
        playerManagementBusinesses.AddRange(SingletonNonDestroy<BusinessController>.Instance.GetListOfActiveBusinessesByType<AirlineModel>());
        playerManagementBusinesses.AddRange(SingletonNonDestroy<BusinessController>.Instance.GetListOfActiveBusinessesByType<FranchiseModel>());

        List<Sticker> stickers = SingletonNonDestroy<DataPlaceholderItems>.Instance.stickers;

        // Only SmallLogotype items get variations; any other item type returns an empty array.
        if (this.itemType == ItemType.SmallLogotype)
        {
            // LOW
            // Airport logotype
            variations.Add(new Variation(ThreeStepScale.Small, QualityType.Low, 0, SingletonNonDestroy<DataPlaceholder>.Instance.GetRenderedAirportLogo(), LocalizationManager.GetLocalizedValue("PlaceableLogotype.cs.key.0")));

            // MEDIUM
            // Player management Businesses
            for (int i = 0; i < playerManagementBusinesses.Count; i++)
            {
                // Only airline and franchise businesses produce Medium variations; any other entry
                // is skipped, but its index is still used up.
                if (playerManagementBusinesses[i] is FranchiseModel || playerManagementBusinesses[i] is AirlineModel)
                {
                    variations.Add(new Variation(ThreeStepScale.Small, QualityType.Medium, i, playerManagementBusinesses[i].BusinessLogo, playerManagementBusinesses[i].businessName));
                }
            }

            // HIGH
            // Stickers
            for (int i = 0; i < stickers.Count; i++)
            {
                // The sticker index starts again at 0, so Medium and High variations share index
                // values and are told apart by quality.
                variations.Add(new Variation(ThreeStepScale.Small, QualityType.High, i, stickers[i].sprite, stickers[i].name));
            }
        }

        return variations.ToArray();
    }

    public override void SetObjectAppearance()
    {
        if (spawnFromSerializable)
        {
            // The question mark stays visible if SetLogoFromObjectName finds no sprite matching
            // the stored name.
            this.variationSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark;
            SetLogoFromObjectName();
        }
        else
        {
            string objectNameKey;
            // The returned key becomes both the static name key and the current name, so the logo
            // can later be matched back to its sprite by name.
            Sprite logoSprite = SingletonNonDestroy<DataPlaceholderItems>.Instance.GetLogotypeFromBusinessName(objectQuality, variationIndex, out objectNameKey);

            this.SetObjectVariationSprite(logoSprite);
            SetCorrectLogoSize(logoSprite);

            this.staticObjectNameKey = objectNameKey;
            this.ObjectName = objectNameKey;
        }
    }

    public void SetLogoFromObjectName()
    {
        // Low
        // Basic logos
        if (this.objectQuality == Enums.QualityType.Low)
        {
            variationSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.GetRenderedAirportLogo();
            return;
        }
        // Medium
        // Player created logos
        else if (this.objectQuality == Enums.QualityType.Medium)
        {
            // The name is resolved first to a reference ID and then to a business model; if either
            // lookup fails, the sprite set earlier stays.
            if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessReferenceFromName<BusinessModel>(this.objectName, out string businessReferenceID))
            {
                if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessModelByReferenceID<BusinessModel>(businessReferenceID, out BusinessModel bm))
                {
                    variationSpriteRenderer.sprite = bm.BusinessLogo;
                    return;
                }
            }
        }
        // High
        // Stickers
        else
        {
            List<Sticker> stickerList = SingletonNonDestroy<DataPlaceholderItems>.Instance.stickers;

            // Stickers are loaded on demand if the list has not been filled yet, and the list is
            // then read again.
            if (stickerList == null)
            {
                SingletonNonDestroy<DataPlaceholderItems>.Instance.LoadStickers();
                stickerList = SingletonNonDestroy<DataPlaceholderItems>.Instance.stickers;
            }

            if (stickerList != null)
            {
                for (int i = 0; i < stickerList.Count; i++)
                {
                    // The match is an exact string comparison, and the first sticker with that
                    // name wins.
                    if (this.objectName.Equals(stickerList[i].name))
                    {
                        variationSpriteRenderer.sprite = stickerList[i].sprite;
                        return;
                    }
                }
            }
        }
    }

    public override void PrePlacement(TemplateObject t = null)
    {
        base.PrePlacement(t);
        SetObjectAppearance();
        Singleton<UIController>.Instance.SetupOverlays(false, false, false, false, false);
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // The base result can be overridden: a position counts as legal if any of its tiles is
        // taxiway or tarmac, even when the base check rejected it.
        bool isLegal = base.IsLegalPosition(positionArray, ref helperText);
        for (int i = 0; i < positionArray.Length; i++)
        {
            ITileable t;
            Vector4 positionVector4 = positionArray[i];

            // The tile is looked up directly first, with the center tile as a fallback.
            if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(positionVector4, out t) ||
                Singleton<TiledObjectsManager>.Instance.TryGetCenterTile(positionArray[i], out t))
            {
                if (t.TileType == TileType.Taxiway || t.TileType == TileType.Tarmac)
                {
                    isLegal = true;
                }
            }
        }

        // Check if logo size is too big.
        if (positionArray.Length > 25 && GameSettingManager.GameSettings.unlimitedLogoSize == false)
        {
            // More than 25 positions, such as a 6x5 footprint of 30, is rejected whatever the tile
            // types, unless the unlimited logo size setting is on.
            helperText = LocalizationManager.GetLocalizedValue("PlaceableLogotype.cs.key.1");
            isLegal = false;
        }

        return isLegal;
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        // Set logo size before updating rect dimensions
        this.SetCorrectLogoSize(variationSpriteRenderer.sprite);

        base.ChangeToPlaced(setFolder);
        if(!spawnFromSerializable)
        {
            // Copies the name key stored in SetObjectAppearance, so non-loaded logos keep the key
            // they were given.
            this.objectName = this.staticObjectNameKey;
        }

        this.SetSnapOffset();
        // Floors above 0 use that floor's items layer, and the ground floor uses "Ground".
        this.variationSpriteRenderer.sortingLayerName = this.Floor > 0 ? Utils.GetItemsLayer(this.Floor) : "Ground";

        // Loaded logos of any size other than Small are demolished straight after being placed.
        if (spawnFromSerializable && this.objectSize != ThreeStepScale.Small)
        {
            Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(this);
        }
    }

    public void SetSnapOffset()
    {
        // An even dimension gets a half-tile offset; for example, a 4x3 grid sets x to 0.5 and
        // leaves y unchanged. An odd dimension leaves its earlier value in place.
        if (this.objectGridSize.x % 2 == 0)         
        {
            snapOffset.x = 0.5f;
        }
        if (this.objectGridSize.y % 2 == 0)
        {
            snapOffset.y = 0.5f;
        }
    }

    /// <summary>
    /// Sets the prefab size based on the logo dimensions, also works for logos bigger than 256x256.
    /// </summary>
    private void SetCorrectLogoSize(Sprite logo)
    {
        // Starts from a base scale of 0.4. A 512x256 sprite is wider than 256, so the scale is
        // 256/512 = 0.5, which gives 0.2 by 0.2. The width check takes precedence, so the height
        // is scaled only when the width is at most 256.
        variationSpriteRenderer.transform.localScale = new Vector3(0.4f, 0.4f, 1);

        if (logo.rect.size.x > 256)
        {
            float scale = 256f / logo.rect.size.x;
            var localScale = variationSpriteRenderer.transform.localScale;
            variationSpriteRenderer.transform.localScale = new Vector3(localScale.x * scale, localScale.y * scale, 1);
        }
        else if(logo.rect.size.y > 256)
        {
            float scale = 256f / logo.rect.size.y;
            var localScale = variationSpriteRenderer.transform.localScale;
            variationSpriteRenderer.transform.localScale = new Vector3(localScale.x * scale, localScale.y * scale, 1);
        }
        this.CalculateOrientation();
    }

    private void CalculateOrientation()
    {
        // At 90 or 270 degrees, the root scale's x and y are swapped so the footprint follows the
        // rotation.
        if (Mathf.Abs(Rotation.eulerAngles.z) == 90 || Mathf.Abs(Rotation.eulerAngles.z) == 270)
        {
            transform.localScale = new Vector3(transform.localScale.y, transform.localScale.x, 1);
        }

        // The sprite child is shrunk along the longer axis by the ratio of the sides; for example,
        // a root scale of 4x2 sets the sprite's x to 0.5.
        if(transform.localScale.x > transform.localScale.y)
        {
            spriteTransform.localScale = this.spriteTransform.localScale.SetX(transform.localScale.y / transform.localScale.x);
        }
        else if(transform.localScale.y > transform.localScale.x)
        {
            spriteTransform.localScale = this.spriteTransform.localScale.SetY(transform.localScale.x / transform.localScale.y);
        }

        // The final root scale becomes the grid size, which SetSnapOffset and the serializer both
        // read.
        this.objectGridSize = new Vector2(transform.localScale.x, transform.localScale.y);
    }

    public void SetObjectFromSerializer(PlaceableLogotypeSerializable logo)
    {
        base.SetObjectFromSerializer(logo);

        // The saved grid size is swapped back for rotated logos, mirroring the swap in
        // CalculateOrientation.
        if (Mathf.Abs(logo.Rotation.eulerAngles.z) == 90 || Mathf.Abs(logo.Rotation.eulerAngles.z) == 270)
        {
            this.transform.localScale = new Vector3(logo.objectGridSize.y, logo.objectGridSize.x, 1);
        }
        else
        {
            this.transform.localScale = new Vector3(logo.objectGridSize.x, logo.objectGridSize.y, 1);
        }
    }
}
