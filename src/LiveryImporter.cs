using System.IO;
using UnityEngine;

/// <summary>
/// Makes the liveries of a custom airline from its files. The airline's folder may hold a
/// "Liveries" folder with one image per aircraft type, named after the type, e.g.
/// "Liveries/A320.png". Each image is painted onto a copy of that type's first built-in livery.
/// </summary>
public static class LiveryImporter
{
    private const string LIVERY_FOLDER = "Liveries";

    public static void LoadCustomLivery(string path, string airlineName)
    {
        string liveryFolder = Path.Combine(path, LIVERY_FOLDER);
        if (!Directory.Exists(liveryFolder))
        {
            return;
        }

        LiveryController liveryController = SingletonNonDestroy<LiveryController>.Instance;
        string[] files = Directory.GetFiles(liveryFolder, "*.png");
        for (int i = 0; i < files.Length; i++)
        {
            string aircraftType = Path.GetFileNameWithoutExtension(files[i]);
            if (!liveryController.TryGetBaseLivery(aircraftType, out GameObject baseLivery))
            {
                Debug.Log("[LIVERY]: No aircraft type " + aircraftType + " for the custom livery of " + airlineName);
                continue;
            }

            Sprite sprite = Utils.LoadImage(files[i]);
            if (sprite == null)
            {
                Debug.LogError("[LIVERY]: Could not load the livery image " + files[i]);
                continue;
            }

            GameObject livery = Object.Instantiate(baseLivery);
            livery.name = airlineName;
            SpriteRenderer body = livery.GetComponent<SpriteRenderer>();
            if (body == null)
            {
                body = livery.GetComponentInChildren<SpriteRenderer>(true);
            }
            if (body != null)
            {
                body.sprite = sprite;
            }

            liveryController.AddCustomLivery(aircraftType, airlineName, livery);
        }
    }
}
