/*
 * Writes templates to the persistent data folder, renames and reloads them, and checks their
 * fields, paths and images. It also opens a saved template in a hand-built edit panel and saves it
 * untouched. In both tests the controller is reset and reloaded, or read back from its dictionary,
 * so assertions see the stored data and not the object passed in.
 */
using System;
using System.IO;
using TMPro;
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
        // The old template folder and its image are created under the name "Old" before the
        // rename.
        string oldFolder = Path.Combine(Application.persistentDataPath, "Templates", "Old");
        Directory.CreateDirectory(oldFolder);
        File.WriteAllBytes(Path.Combine(oldFolder, "Old_image.jpg"), new byte[] { 1, 2, 3 });
        RoomProperties room = new RoomProperties { startPos = new Vector2(1, 2), endPos = new Vector2(4.5f, 6), size = new Vector2(3.5f, 4) };
        Template template = new Template { name = "Old", description = "", tags = new string[0], templateObjects = new[] {
            new TemplateObject(Enums.ObjectType.Item, "Bench", Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, 2, -1, 90, new float[] { 1, 0, 0, 1 }, roomProperties: room) } };

        // Reserializing renames "Old" to "Gate Area", with the given description, tags and icon
        // index 0.
        controller.ReserializeTemplate(template, "Gate Area", "Two desks", new[] { "gates" }, 0, "Old");
        // Reset, pre-initialize and the load coroutine read the template back from disk. Two
        // frames are run for the coroutine.
        controller.ResetForMainMenu();
        controller.PreInitializeTemplates();
        controller.StartCoroutine(controller.LoadQueuedObjects());
        EngineLoop.RunFrames(2);

        Assert.True(controller.TryGetTemplateFromDictionary("Gate Area", out Template loaded));
        Assert.Equal("Two desks", loaded.description);
        Assert.Equal(new[] { "gates" }, loaded.tags);
        // The image written under "Old" is found for the loaded template.
        Assert.True(File.Exists(loaded.descriptionImagePath));
        // The stored path is the folder for the new name, ending in a directory separator.
        Assert.Equal(Path.Combine(Application.persistentDataPath, "Templates", "Gate Area") + Path.DirectorySeparatorChar, loaded.path);
        TemplateObject bench = Assert.Single(loaded.templateObjects);
        // The bench keeps its subtype, its x and y offsets (including the negative y) and its
        // rotation.
        Assert.Equal(("Bench", 2, -1, 90), (bench.subtype, bench.x, bench.y, bench.rot));
        Assert.Equal(new Vector2(4.5f, 6), bench.roomProperties.endPos);
        Assert.Equal(new Vector2(3.5f, 4), bench.roomProperties.size);
    }

    [Fact]
    public void ATemplateOpenedForEditingAndSavedUntouchedKeepsItsTagsAndIcon()
    {
        // Two icons are created so that icon index 1 is valid.
        TemplateController controller = Controller(2);
        string folder = Path.Combine(Application.persistentDataPath, "Templates", "Gates");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "Gates_image.jpg"), new byte[] { 1, 2, 3 });
        controller.ReserializeTemplate(new Template { name = "Gates", description = "", tags = new string[0], templateObjects = new TemplateObject[0] }, "Gates", "Two desks", new[] { "gates", "desks" }, 1, "Gates");
        GameObject bubble = new GameObject("TemplateButtonBubble");
        bubble.AddComponent<RectTransform>();
        // The interaction panel's private templateButtonBubble field is set directly, giving the
        // edit panel a bubble to use.
        VehicleWorld.SetField(new GameObject("InteractionPanel").AddComponent<InteractionPanelUI>(), "templateButtonBubble", bubble.AddComponent<BubbleEffectHandler2>());
        TemplateModePanelUI panel = new GameObject("TemplateModePanel").AddComponent<TemplateModePanelUI>();
        GameObject main = new GameObject("MainPanel");
        main.transform.SetParent(panel.transform);
        // Part creates each named child under MainPanel, including the nested IconSelection
        // children.
        foreach (string field in new[] { "TemplateNameInputField", "TemplateDescriptionInputField", "TemplateTagsInputField" })
            Part(main, field).AddComponent<TMP_InputField>();
        foreach (string button in new[] { "SaveTemplateButton", "UploadTemplateButton", "CloseButton", "IconSelection/ArrowLeft", "IconSelection/ArrowRight" })
            Part(main, button).AddComponent<Button>();
        Part(main, "IconSelection/Icon").AddComponent<Image>();
        panel.InitializePanel();
        // Already shown, as the template mode shows it before an edit opens.
        panel.isDisplayed = true;
        Assert.True(controller.TryGetTemplateFromDictionary("Gates", out Template saved));

        panel.OpenEditTemplatePanel(saved);
        // Save is clicked with no field changed.
        panel.transform.Find("MainPanel/SaveTemplateButton").GetComponent<Button>().onClick.Invoke();

        Assert.True(controller.TryGetTemplateFromDictionary("Gates", out Template edited));
        // The untouched save keeps both tags and icon index 1.
        Assert.Equal(new[] { "gates", "desks" }, edited.tags);
        Assert.Equal(1, edited.buttonIconIndex);
    }

    // A template controller with its button prefab and the given number of icons.
    private static TemplateController Controller(int icons)
    {
        TemplateController controller = new GameObject("Templates").AddComponent<TemplateController>();
        controller.templateButtonContainer = new GameObject("Buttons").transform;
        controller.iconSprites = new Sprite[icons];
        GameObject button = new GameObject("TemplateButton");
        new GameObject("Icon").AddComponent<Image>().transform.SetParent(button.transform);
        button.AddComponent<TemplateButtonAssigner>();
        controller.templateButton = button;
        return controller;
    }

    // The child at the slash-separated path under parent, made with its folders.
    private static GameObject Part(GameObject parent, string path)
    {
        foreach (string name in path.Split('/'))
        {
            // An existing child is reused, so paths that share a prefix, such as IconSelection,
            // build that folder only once.
            Transform child = parent.transform.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(parent.transform);
            }
            parent = child.gameObject;
        }
        return parent;
    }
}
