/*
 * Builds one GameObject carrying the controllers that placing, building and demolishing rely on,
 * plus a UI root, a camera and a message panel, and then a square grid. Every error or exception
 * logged after construction is kept in Errors for the test to check. Components that set
 * themselves up in Awake are filled in while inactive or before their initializing call, and
 * Dispose resets the static state the world leaves behind. Prefab makes stand-alone objects of a
 * chosen size to place on that grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Builds the singletons that placing, building and demolishing go through, on a small grid, and
// collects logged errors and exceptions.
public sealed class BuildWorld : IDisposable
{
    /// <summary>
    /// Each entry is a logged message followed by its stack trace on the next line; only errors and
    /// exceptions are added.
    /// </summary>
    public readonly List<string> Errors = new List<string>();
    public readonly GameObject Root;
    public readonly EconomyController Economy;

    /// <summary>
    /// size is the side length of the square grid built at the end, so the default gives a 40 by 40
    /// grid.
    /// </summary>
    public BuildWorld(int size = 40)
    {
        EngineLoop.Reset();
        // Subscribed before any component is added. The handler stays attached until Dispose
        // removes it, so a world that is never disposed keeps collecting.
        Application.logMessageReceived += OnLog;
        Root = new GameObject("GameController");
        Root.AddComponent<DataPlaceholderUI>();
        Root.AddComponent<DataPlaceholderColors>().dustFilthTileColors = new[] { Color.gray };
        Root.AddComponent<DataPlaceholderMaterials>();
        // A blank Christmas hat: aircraft may put one on from 17 to 29 December.
        Root.AddComponent<DataPlaceholder>().christmasHat = new GameObject("ChristmasHat");
        DataPlaceholderPerson person = Root.AddComponent<DataPlaceholderPerson>();
        // The chained assignment gives all three fields the same one-element white array.
        person.personSkinColor = person.personShoeColors = person.personHairColors = new[] { Color.white };
        Root.AddComponent<AudioController>();
        // No money pop-ups: the panel has no text pool.
        SimWorld.BalanceDisplay(Root.AddComponent<InteractionPanelUI>());
        Root.AddComponent<TimeController>().InitializeTime();
        Root.AddComponent<NotificationController>().InitializeNotificationSystem();
        Root.AddComponent<AirportController>().AirportData.centerUnlocked = true;
        Root.AddComponent<ConnectionManager>();
        Root.AddComponent<BuildingController>();
        // The construction controller builds its effect pool from its prefab when it wakes.
        GameObject construction = new GameObject("ConstructionController");
        // Inactive, so Awake waits until the prefab is assigned; the SetActive(true) below runs it
        // with the prefab already in place.
        construction.SetActive(false);
        GameObject effect = new GameObject("ConstructionEffect");
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<ParticleSystemRenderer>();
        effect.AddComponent<ConstructionEffect>();
        construction.AddComponent<ConstructionController>().constructionEffectPrefab = effect;
        construction.SetActive(true);
        Root.AddComponent<DemolitionController>();
        Root.AddComponent<SaveLoadGameDataController>().inputGameLoadSetting = Enums.GameLoadSetting.NewGame;
        Economy = Root.AddComponent<EconomyController>();
        Economy.StartEconomySimulationCoroutines();
        EnvironmentController environment = Root.AddComponent<EnvironmentController>();
        environment.allEarthPatches = new List<EarthPatch>();
        VehicleWorld.SetField(environment, "tempEarthPatchesList", new List<EarthPatch>());
        Root.AddComponent<SelectionController>();
        Root.AddComponent<TemplateController>();
        Root.AddComponent<TiledObjectsManager>();
        Root.AddComponent<GridController>();
        Root.AddComponent<StatisticsRepository>().InitializeStatisticsSystem();
        // Its Awake stops at the missing UI; the instance is still registered and not launched.
        Root.AddComponent<GameController>();
        GameObject ui = new GameObject("UI");
        Child(ui, "Panels", Vector3.zero);
        ui.AddComponent<UIController>();
        GameObject camera = new GameObject("MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        // The game message panel: the message line with its display under it.
        GameObject messagePanel = new GameObject("GameMessagePanel");
        messagePanel.AddComponent<RectTransform>();
        GameMessagePanelUI messages = messagePanel.AddComponent<GameMessagePanelUI>();
        messages.panelImage = messagePanel.AddComponent<Image>();
        // A single Canvas serves as both the text canvas and the panel canvas.
        messages.textCanvas = messages.panelCanvas = messagePanel.AddComponent<Canvas>();
        GameObject messageText = Child(messagePanel, "GameMessageText", Vector3.zero);
        messageText.AddComponent<Text>();
        Child(messageText, "GameMessageDisplay", Vector3.zero).AddComponent<Image>();
        // Called only after the text child and its display exist beneath the panel.
        messages.InitializePanel();
        GridManager.CreateCustomSizeGrid(new Vector3(size, size, 5));
        // Whatever was logged while building is dropped, so Errors starts empty for the test.
        Errors.Clear();
    }

    /// <summary>A prefab-like object of type T: a Boundary with a Border from start to end corner around its pivot.</summary>
    public static T Prefab<T>(int width = 1, int height = 1, float cost = 100f, bool overlay = false) where T : PlaceableObject
    {
        GameObject go = new GameObject(typeof(T).Name);
        GameObject boundary = Child(go, "Boundary", Vector3.zero);
        GameObject border = Child(boundary, "Border", Vector3.zero);
        // Start and End sit at opposite corners around the pivot. With width 2 and height 3, Start
        // is at (1, 1.5) and End at (-1, -1.5).
        Child(border, "Start", new Vector3(width / 2f, height / 2f, 0f));
        Child(border, "End", new Vector3(-width / 2f, -height / 2f, 0f));
        Child(go, "Sprite", Vector3.zero);
        // The prefab's handler is rebuilt on each copy from the copy's own children.
        boundary.AddComponent<BoundaryHandler>().border = null;
        T plo = go.AddComponent<T>();
        plo.objectGridSize = new Vector2(width, height);
        plo.objectCost = cost;
        if (overlay)
        {
            GameObject overlayObject = Child(go, "Overlay", Vector3.zero);
            Child(overlayObject, "OverlaySprite", Vector3.zero).AddComponent<SpriteRenderer>();
            overlayObject.AddComponent<OverlayHandler>();
            plo.hasOverlaySprite = true;
        }
        // These are empty arrays rather than null, so code reading them finds no entries.
        plo.colorableSprites = new SpriteRenderer[0];
        plo.nonLegalTiles = new Enums.TileType[0];
        return plo;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        // localPosition is set after parenting, so the given position is relative to the parent.
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = localPosition;
        return child;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        // Warnings, plain logs and asserts are ignored.
        if (type == LogType.Exception || type == LogType.Error)
        {
            Errors.Add(condition + "\n" + stackTrace);
        }
    }

    public void Dispose()
    {
        // Unsubscribed first, so nothing logged during cleanup lands in Errors.
        Application.logMessageReceived -= OnLog;
        // UI visibility, floors, merged tiles and the grid are static and outlive the GameObjects,
        // so they are reset here before the next world is built.
        UIController.showUI = true;
        FloorManager.ClearFloorList();
        TileMerger.ClearMergedTiles();
        GridManager.Clear();
        EngineLoop.Reset();
    }
}
