/*
 * Turns a UI button into a build-menu entry whose inspector-set enum fields pick what the
 * BuildingController spawns on click. InitializeButton must be called first: it styles the button,
 * adds the Animator that the hover handlers play, records the icon color and wires click listeners
 * chosen by objectType. Hovering shows the object's description panel with a bounce animation, and
 * a right click opens the color picker for the object and its colorable variations. Buttons with
 * hasVariation only show a hint on click instead of spawning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof (Button))]
public class BuildButtonAssigner : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
  /// <summary>
  /// When true, a click only plays a sound and shows a hint, a variations button is added as a
  /// child, and the description panel is told about it.
  /// </summary>
  public bool hasVariation;
  public List<string> searchTags;
  /// <summary>
  /// Set to the button's parent during InitializeButton.
  /// </summary>
  public Transform originalTransform;
  [Header("Choose object type:")]
  public Enums.ObjectType objectType;
  [Space]
  [Header("---------------------------------")]
  [Header("IF STRUCTURE: Choose structure type:")]
  public Enums.StructureType structureType;
  [Header("---> IF ROAD: Choose road type:")]
  public Enums.RoadType roadType;
  [Space]
  [Header("---------------------------------")]
  [Header("IF ITEM: Choose item type:")]
  public Enums.ItemType itemType;
  [Space]
  [Header("---------------------------------")]
  [Header("IF ZONE: Choose zone type:")]
  public Enums.ZoneType zoneType;
  /// <summary>
  /// Only genericZoneType or specificZoneType is used, depending on zoneType.
  /// </summary>
  public Enums.GenericZoneType genericZoneType;
  public Enums.SpecificZoneType specificZoneType;
  [Space]
  [Header("---------------------------------")]
  [Header("IF ROOM: Choose room type:")]
  public Enums.RoomType roomType;
  private Animator animator;
  /// <summary>
  /// Tint of the child image named Icon, or white when there is none; handed to the description
  /// panel on hover.
  /// </summary>
  private Color iconColor;

  public void InitializeButton()
  {
    if (this.transform.name.Equals("HelicopterStandButton") && !DLCManager.OwnsHelicopterDLC)
      UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
    Button component = this.GetComponent<Button>();
    if ((UnityEngine.Object) component.targetGraphic == (UnityEngine.Object) null)
      MonoBehaviour.print((object) this.gameObject);
    component.targetGraphic.color = Color.white;
    (component.targetGraphic as Image).sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.roundedMoreBackground;
    component.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockForBuildButton();
    this.iconColor = !((UnityEngine.Object) this.transform.Find("Icon") != (UnityEngine.Object) null) ? Color.white : component.transform.Find("Icon").GetComponent<Image>().color;
    this.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
    this.originalTransform = this.transform.parent;
    // The Animator is added at runtime with a shared controller; unscaled time lets the bounce
    // play even when Time.timeScale is zero.
    this.animator = this.gameObject.AddComponent<Animator>();
    this.animator.runtimeAnimatorController = SingletonNonDestroy<DataPlaceholder>.Instance.buildButtonController;
    this.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    // Variation buttons return here, so none of the spawn listeners below are attached.
    if (this.hasVariation)
    {
      component.onClick.AddListener((UnityAction) (() =>
      {
        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.PointerClick, false, 1f, 1f, false);
        this.DisplayVariationsToolTip();
      }));
      UnityEngine.Object.Instantiate<GameObject>(SingletonNonDestroy<DataPlaceholder>.Instance.variationsButton, this.transform);
      return;
    }
    // Shared by all non-variation buttons: disables search input, hides the description panel,
    // resets hasAttemptedBuild and clears the EventSystem selection so the button does not stay
    // selected.
    component.onClick.AddListener((UnityAction) (() =>
    {
      Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.PointerClick, false, 1f, 1f, false);
      Singleton<PlaceablePanelUI>.Instance.EnableDisableSearchFieldInput(false);
      Singleton<ObjectDescriptionPanelUI>.Instance.HidePanel();
      ObjectPlacementController.hasAttemptedBuild = false;
      EventSystem.current.SetSelectedGameObject(null);
    }));
    // Item and Zone have their own cases; Room and any other objectType fall to the default and
    // spawn a room.
    switch (this.objectType)
    {
      case Enums.ObjectType.Structure:
        component.onClick.AddListener((UnityAction) (() =>
        {
          // Roads are spawned by structure type plus road type; other structures by structure type
          // alone.
          if (this.structureType == Enums.StructureType.Road)
            Singleton<BuildingController>.Instance.SpawnStructure(this.structureType, this.roadType);
          else
            Singleton<BuildingController>.Instance.SpawnStructure(this.structureType);
        }));
        break;
      case Enums.ObjectType.Item:
        component.onClick.AddListener((UnityAction) (() => Singleton<BuildingController>.Instance.SpawnItem(this.itemType)));
        break;
      case Enums.ObjectType.Zone:
        component.onClick.AddListener((UnityAction) (() =>
        {
          // A zoneType that is neither generic nor specific gets a listener that does nothing.
          if (this.zoneType == Enums.ZoneType.GenericZoneType)
            Singleton<BuildingController>.Instance.SpawnZone(this.genericZoneType);
          else if (this.zoneType == Enums.ZoneType.SpecificZoneType)
            Singleton<BuildingController>.Instance.SpawnZone(this.specificZoneType);
        }));
        break;
      default:
        component.onClick.AddListener((UnityAction) (() => Singleton<BuildingController>.Instance.SpawnRoom(this.roomType)));
        break;
    }
  }

  private void DisplayVariationsToolTip() => GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("BuildButtonAssigner.cs.key.10"), Color.white, true, 1f);

  public void OnPointerClick(PointerEventData eventData)
  {
    // Only right clicks act here; left clicks are handled by the Button's onClick listeners.
    if (!eventData.button.Equals((object) PointerEventData.InputButton.Right))
      return;
    GameObject gameObject;
    if (this.objectType == Enums.ObjectType.Structure)
    {
      if (this.structureType == Enums.StructureType.Road)
        gameObject = Singleton<BuildingController>.Instance.GetStructureGameObject(this.structureType, this.roadType);
      else
        gameObject = Singleton<BuildingController>.Instance.GetStructureGameObject(this.structureType);
    }
    else
      gameObject = this.objectType == Enums.ObjectType.Item ? Singleton<BuildingController>.Instance.GetItemGameObject(this.itemType) : null;
    if ((UnityEngine.Object) gameObject == (UnityEngine.Object) null)
      return;
    // Collects the colorable variations to pass along with the base object.
    List<PlaceableObject> placeableObjectList = new List<PlaceableObject>();
    PlaceableObject component = gameObject.GetComponent<PlaceableObject>();
    Variation[] variations = component.GetVariations();
    if (variations == null)
      return;
    // Each variation's package (size, quality, index) resolves its own prefab; a base that is
    // neither a PlaceableItem nor a PlaceableStructure adds nothing.
    foreach (Variation variation in variations)
    {
      VariationPackage variationPackage = variation.variationPackage;
      PlaceableItem placeableItem;
      if ((object) (placeableItem = component as PlaceableItem) != null)
      {
        PlaceableItem variationItem = Singleton<BuildingController>.Instance.GetItemGameObject(placeableItem.itemType, variationPackage.size, variationPackage.quality, variationPackage.index).GetComponent<PlaceableItem>();
        if (variationItem.IsColorable)
          placeableObjectList.Add(variationItem);
      }
      else
      {
        PlaceableStructure placeableStructure;
        if ((object) (placeableStructure = component as PlaceableStructure) != null)
        {
          PlaceableObject variationObject = Singleton<BuildingController>.Instance.GetStructureGameObject(placeableStructure.structureType, variationPackage.size, variationPackage.quality, variationPackage.index).GetComponent<PlaceableObject>();
          if (variationObject.IsColorable)
            placeableObjectList.Add(variationObject);
        }
      }
    }
    // The picker opens only if the base object is colorable, even when some variations are.
    if (!component.IsColorable)
      return;
    UIController instance = Singleton<UIController>.Instance;
    PlaceableObject placeableObject = component;
    // num != 0 is false, so the second argument is always false.
    int num = 0;
    IColorable[] colorablePlaceableObject = placeableObjectList.ToArray();
    instance.ToggleColorPickerPanelOnCanvas(placeableObject, num != 0, colorablePlaceableObject);
  }

  public void OnPointerEnter(PointerEventData eventData)
  {
    Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.PointerEnter, true, 1f, 1f, false);
    PlaceableObject description = null;
    switch (this.objectType)
    {
      case Enums.ObjectType.Structure:
        // Roads are described by road type, all other structures by structure type.
        description = this.structureType != Enums.StructureType.Road ? ObjectDescriptionController.GetObjectDescription(this.structureType) : ObjectDescriptionController.GetObjectDescription(this.roadType);
        break;
      case Enums.ObjectType.Item:
        description = ObjectDescriptionController.GetObjectDescription(this.itemType);
        break;
      case Enums.ObjectType.Room:
        // The returned room description gets this button's roomType written into it before it is
        // shown.
        description = ObjectDescriptionController.GetObjectDescription(this.roomType) as PlaceableRoom;
        (description as PlaceableRoom).roomType = this.roomType;
        description = description as PlaceableRoom;
        break;
      case Enums.ObjectType.Zone:
        description = ObjectDescriptionController.GetObjectDescription(this.zoneType, this.genericZoneType, this.specificZoneType);
        PlaceableZone placeableZone = description as PlaceableZone;
        if (placeableZone is GenericZone && this.zoneType == Enums.ZoneType.GenericZoneType)
          description = placeableZone as GenericZone;
        else if (placeableZone is SpecificZone && this.zoneType == Enums.ZoneType.SpecificZoneType)
          description = placeableZone as SpecificZone;
        break;
    }
    // Any objectType not matched by the switch passes a null description.
    Singleton<ObjectDescriptionPanelUI>.Instance.ShowPanel(this.transform, description, this.hasVariation, this.iconColor);
    // Plays the hover bounce; OnPointerExit plays BounceDown to reverse it.
    this.animator.Play("BounceButton");
  }

  public void OnPointerExit(PointerEventData eventData) => this.animator.Play("BounceDown");
}
