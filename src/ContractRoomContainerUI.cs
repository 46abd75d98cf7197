/*
 * A tile that shows whether a franchise contract can be signed for a given room.
 * SetContractContainerValues stores three pointer callbacks and marks the tile with a check or a
 * cross. The pointer handlers only invoke those callbacks, so nothing happens before it runs.
 * ValidateRoom fills the shared val record from the room's area, its required item counts and its
 * counters, and both CanSign and the click callback read that record.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ContractRoomContainerUI : ContractContainerUI, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

    private TextMeshProUGUI businessName;
    /// <summary>
    /// Replaced on each validation. CanSign, the hover panel and the click callback all read the
    /// latest copy.
    /// </summary>
    private Validations val;
    private Image backgroundImage;
    private Image validationImage;

    private Action onPointerEnter;
    private Action onPointerExit;
    private Action onPointerClick;

    /// <summary>
    /// Signing needs enough area, every item requirement met, and at least one counter. A room with
    /// enough area and one counter but one item short is not signable.
    /// </summary>
    private bool CanSign
    {
        get
        {
            return val.sizeValid && !Utils.Contains(val.franchiseItemsValid, false) && val.counterValid;
        }
    }

    /// <summary>
    /// Calls the base check explicitly before caching the name text, the validation image and the
    /// background image.
    /// </summary>
    public void Awake()
    {
        base.Awake();

        businessName = base.transform.Find("NameText").GetComponent<TextMeshProUGUI>();
        validationImage = base.transform.Find("ValidImage").GetComponent<Image>();
        backgroundImage = this.GetComponent<Image>();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerExit?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onPointerClick?.Invoke();
    }

    public void SetContractContainerValues(FranchiseModel franchise, PlaceableRoom room, HoveredContractUI hoveredContract)
    {
        // Hovering re-validates first, so the hover panel reflects the room's current contents.
        onPointerEnter = delegate
        {
            ValidateRoom(franchise, room);
            hoveredContract.LoadPanel(this.transform.position, franchise, val);
        };

        // A click does not re-validate. It uses val from the last hover or setup, with the same
        // rule as CanSign.
        onPointerClick = delegate
        {
            bool canSign = val.sizeValid &&
                !Utils.Contains(val.franchiseItemsValid, false) &&
                val.counterValid;

            Singleton<SelectedContractUI>.Instance.SetContractPanelValues(franchise, canSign, null);
        };

        onPointerExit = delegate
        {
            hoveredContract.HidePanel();
        };

        businessLogo.sprite = franchise.BusinessLogo;
        businessName.text = franchise.businessName;
        stars.SetContractStars(franchise.businessClass);

        // The background uses the franchise type's colour at 40% opacity.
        backgroundImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetFranchiseColorByTypeAndOpacity(franchise.franchiseType, .4f);

        // Validation must come before the CanSign reads below, which depend on the fresh val.
        ValidateRoom(franchise, room);
        validationImage.sprite = CanSign ? SingletonNonDestroy<DataPlaceholderUI>.Instance.UICheckMark : SingletonNonDestroy<DataPlaceholderUI>.Instance.UICross;
        validationImage.color = CanSign ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
    }
    private void ValidateRoom(FranchiseModel fm, PlaceableRoom room)
    {
        // A null franchise returns early and leaves the previous val in place.
        if (fm == null) { return; }

        // Area is the room's width times depth, truncated to int, so 3.5 by 4 gives 14.
        val = new Validations
        {
            size = (int)(room.roomSize.x * room.roomSize.y),
            franchiseItems = new int[fm.itemRequirements.Length],
            franchiseItemsValid = new bool[fm.itemRequirements.Length]
        };

        val.sizeValid = val.size >= fm.reqSqrMeterArea;

        for (int i = 0; i < fm.itemRequirements.Length; i++)
        {
            ItemRequirement itm = fm.itemRequirements[i];

            // Counts the placed items of the required type in the room. The requirement is met
            // when the count is at least the amount, so 2 placed against 3 required fails.
            val.franchiseItems[i] = ItemsManager.GetListOfRoomItems<PlaceableItem>(room, false, new Enums.ItemType[1] { itm.item }).Count;
            val.franchiseItemsValid[i] = val.franchiseItems[i] >= itm.amount;
        }

        // Shop franchises count shop counters; every other franchise type counts cafe counters.
        if (fm.franchiseType.Equals(CustomEnums.FranchiseType("Shop")))
        {
            val.counters = ItemsManager.GetListOfRoomItems<PlaceableItem>(room, false, new Enums.ItemType[1] { Enums.ItemType.ShopCounter }).Count;
        }
        else
        {
            val.counters = ItemsManager.GetListOfRoomItems<PlaceableItem>(room, false, new Enums.ItemType[1] { Enums.ItemType.CafeCounter }).Count;
        }
        // One counter of the right kind is enough.
        val.counterValid = val.counters > 0;
    }
}
