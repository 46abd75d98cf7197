using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DataTemplateTests : IDisposable
{
    private readonly DataRoot data = new DataRoot("data-template");

    public void Dispose()
    {
        data.Dispose();
    }

    [Fact]
    public void ATemplateIsWrittenAndReadBack()
    {
        TemplateController controller = new GameObject("Templates").AddComponent<TemplateController>();
        controller.templateButtonContainer = new GameObject("Buttons").transform;
        controller.iconSprites = new Sprite[1];
        GameObject button = new GameObject("TemplateButton");
        new GameObject("Icon").AddComponent<Image>().transform.SetParent(button.transform);
        button.AddComponent<TemplateButtonAssigner>();
        controller.templateButton = button;
        string oldFolder = Path.Combine(Application.persistentDataPath, "Templates", "Old");
        Directory.CreateDirectory(oldFolder);
        File.WriteAllBytes(Path.Combine(oldFolder, "Old_image.jpg"), new byte[] { 1, 2, 3 });
        RoomProperties room = new RoomProperties { startPos = new Vector2(1, 2), endPos = new Vector2(4.5f, 6), size = new Vector2(3.5f, 4) };
        Template template = new Template { name = "Old", description = "", tags = new string[0], templateObjects = new[] {
            new TemplateObject(Enums.ObjectType.Item, "Bench", Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, 2, -1, 90, new float[] { 1, 0, 0, 1 }, roomProperties: room) } };

        controller.ReserializeTemplate(template, "Gate Area", "Two desks", new[] { "gates" }, 0, "Old");
        controller.ResetForMainMenu();
        controller.PreInitializeTemplates();
        controller.StartCoroutine(controller.LoadQueuedObjects());
        EngineLoop.RunFrames(2);

        Assert.True(controller.TryGetTemplateFromDictionary("Gate Area", out Template loaded));
        Assert.Equal("Two desks", loaded.description);
        Assert.Equal(new[] { "gates" }, loaded.tags);
        Assert.True(File.Exists(loaded.descriptionImagePath));
        Assert.Equal(Path.Combine(Application.persistentDataPath, "Templates", "Gate Area") + Path.DirectorySeparatorChar, loaded.path);
        TemplateObject bench = Assert.Single(loaded.templateObjects);
        Assert.Equal(("Bench", 2, -1, 90), (bench.subtype, bench.x, bench.y, bench.rot));
        Assert.Equal(new Vector2(4.5f, 6), bench.roomProperties.endPos);
        Assert.Equal(new Vector2(3.5f, 4), bench.roomProperties.size);
    }
}
