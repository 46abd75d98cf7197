/*
 * Tests the game camera by stepping a simulated engine loop frame by frame. The constructor builds
 * a fresh world: settings loaded from a private temporary folder, an airport whose world size is
 * 400 by 300, a UI controller, player control switched on, the mouse at the screen centre, and a
 * camera placed over the map's centre at depth -100. Hold presses one key for a number of frames,
 * releases it, lets the camera settle and returns how far it moved. Dispose puts back the static
 * state the tests change, such as the control flag, the floor and the settings, and deletes the
 * folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The camera: held keys pan it, the zoom keys move it in and out, and it stays over the map.
public class UiCameraTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, so settings written by one test are never read by
    /// another; Dispose deletes it with everything inside.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "UiCameraTests-" + Guid.NewGuid().ToString("N"));
    private readonly Transform camera;

    public UiCameraTests()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(folder);
        // The static settings object is cleared first, so the load starts from this test's empty
        // folder and not from whatever an earlier test left behind.
        GameSettingManager.GameSettings = null;
        GameSettingManager.LoadGameSettings(folder);
        // With a world of 400 by 300 the camera's start (200, 150) is the map's centre, and the
        // left edge the remapped-key test pans to is x 0.
        new GameObject("AirportController").AddComponent<AirportController>().AirportData.worldSize = new Vector3(400f, 300f, 0f);
        new GameObject("UIController").AddComponent<UIController>();
        // The player's input is allowed once the game has started.
        PlayerInputController.SetPlayerControlAllowed(true);
        EngineLoop.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));

        GameObject main = new GameObject("Main Camera");
        // The camera object stays inactive while its components and curves are added, so they wake
        // only on activation, with every field already set.
        main.SetActive(false);
        main.AddComponent<Camera>();
        GenericMoveCamera move = main.AddComponent<GenericMoveCamera>();
        // Both curves rise linearly from 0.1 at 0 to 1 at 1, giving the move script defined curves
        // to evaluate.
        move.MovementSpeed = AnimationCurve.Linear(0f, 0.1f, 1f, 1f);
        move.WheelMouse = AnimationCurve.Linear(0f, 0.1f, 1f, 1f);
        main.AddComponent<CameraController>();
        main.transform.position = new Vector3(200f, 150f, -100f);
        main.SetActive(true);
        camera = main.transform;
        // One frame lets the camera's start-up code run before any test presses a key.
        EngineLoop.RunFrame();
    }

    public void Dispose()
    {
        PlayerInputController.SetPlayerControlAllowed(false);
        // The floor test raises this static floor to 1, so it is set back for the next test.
        FloorManager.currentFloor = 0;
        GameSettingManager.GameSettings = null;
        EngineLoop.Reset();
        Directory.Delete(folder, true);
    }

    private Vector3 Hold(KeyCode key, int frames)
    {
        Vector3 start = camera.position;
        EngineLoop.SetKey(key, true);
        EngineLoop.RunFrames(frames);
        EngineLoop.SetKey(key, false);
        // The 300 frames after release let any movement that continues after the key goes up
        // finish. That way the returned difference covers the whole move, and the next Hold starts
        // from rest.
        EngineLoop.RunFrames(300);
        return camera.position - start;
    }

    [Fact]
    public void ArrowKeysPanTheCameraAndItComesToRest()
    {
        Vector3 right = Hold(KeyCode.RightArrow, 20);
        Vector3 up = Hold(KeyCode.UpArrow, 20);
        Vector3 left = Hold(KeyCode.LeftArrow, 20);

        // The other axes must stay exactly 0: a pan along one axis may not leak into the other or
        // into the zoom depth.
        Assert.True(right.x > 1f && right.y == 0f && right.z == 0f, "right: " + right);
        Assert.True(up.y > 1f && up.x == 0f, "up: " + up);
        Assert.True(left.x < -1f && left.y == 0f, "left: " + left);
        // Ten more frames with no key held must leave the position unchanged, which shows the
        // camera has come to rest.
        Vector3 rest = camera.position;
        EngineLoop.RunFrames(10);
        Assert.Equal(rest, camera.position);
    }

    [Fact]
    public void ZoomKeysMoveTheCameraInAndOutWithinItsLimits()
    {
        Vector3 zoomIn = Hold(GameSettingManager.ZoomIn, 20);
        Assert.True(zoomIn.z > 1f && zoomIn.x == 0f, "in: " + zoomIn);

        // Zooming out for 2000 frames drives the depth from -100 to its outer limit, and the test
        // expects exactly -350 there.
        Hold(GameSettingManager.ZoomOut, 2000);

        Assert.Equal(-350f, camera.position.z);
    }

    [Fact]
    public void ARemappedKeyPansAndThePanStopsAtTheMapEdge()
    {
        GameSettingManager.CameraLeft = KeyCode.J;

        // After a long hold of the remapped key, x has stopped at the map's left edge of 0, and y
        // stays at the centre value of 150.
        Hold(KeyCode.J, 2000);

        Assert.Equal(0f, camera.position.x);
        Assert.Equal(150f, camera.position.y);
    }

    /// <summary>
    /// This is the smallest followable target. Its Floor is left at 0, while the floor key later
    /// moves the current floor to 1.
    /// </summary>
    private class Followed : ICameraFollowable
    {
        public Vector3 Position { get; set; }
        public int Floor { get; set; }
    }

    [Fact]
    public void TheFloorKeysLeaveAFollowedPersonOnTheirFloor()
    {
        InteractionPanelUI panel = new GameObject("InteractionPanelUI").AddComponent<InteractionPanelUI>();
        panel.floorText = new GameObject("FloorText").AddComponent<TMPro.TextMeshProUGUI>();
        // The panel is disabled, so it keeps only its fields and gets no per-frame update of its
        // own.
        panel.enabled = false;
        foreach (Type type in new[] { typeof(LightController), typeof(SelectionController), typeof(TemplateController), typeof(DemolitionController), typeof(BuildingController) })
            new GameObject(type.Name).AddComponent(type);
        PlayerInputController input = new GameObject("PlayerInputController").AddComponent<PlayerInputController>();
        input.InitializePlayerInput();
        // Two frames after following starts, the camera sits over the target's x and y while
        // keeping its depth: (120, 80, -100).
        CameraController.Instance.SetTargetToFollow(true, new Followed { Position = new Vector3(120f, 80f, 0f) });
        EngineLoop.RunFrames(2);
        Assert.Equal(new Vector3(120f, 80f, -100f), camera.position);

        EngineLoop.SetKey(GameSettingManager.FloorUp, true);
        EngineLoop.RunFrame();
        EngineLoop.SetKey(GameSettingManager.FloorUp, false);
        // The floor key is held for one frame and then released, followed by two frames, so the
        // press is seen once.
        EngineLoop.RunFrames(2);

        Assert.Equal(1, FloorManager.currentFloor);
    }
}
