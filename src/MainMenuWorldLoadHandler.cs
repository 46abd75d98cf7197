using UnityEngine;

/// <summary>
/// Keeps what the game should start with: a new game profile or the save name of a continued game.
/// </summary>
public class MainMenuWorldLoadHandler : MonoBehaviour
{
    /* This class stores data on what game save should be loaded, or what savedName should be used to create a new game save.
     * It's created to tansfer data on wich "game state" the main menu 3d world should launch with.
     * An example could be "launch the game with this game save", or if it should launch for the first time with "ask for user input."*/

    // Singleton implementation
    public static MainMenuWorldLoadHandler Instance;

    public Enums.GameLoadSetting gameLoadSetting;

    private NewPlayerSessionProfileData newPlayerSessionProfileData;
    public string savedName;
    public bool isMod;

    public string userSavedDataSearchPath;

    private void Awake()
    {
        Instance = this;

        string defaultSavePath = Utils.GetDefaultSavePath();

        // The save folder is created up front so later searches of userSavedDataSearchPath find an
        // existing folder.
        Utils.CreateFolderIfNotExist(defaultSavePath);
        userSavedDataSearchPath = defaultSavePath + "/";

        // Text is loaded in Awake so UI reading localized values in its own Awake or Start gets
        // translated strings.
        LocalizationManager.LoadLocalizedText(GameSettingManager.GameLanguage, false);
    }

    private void Start()
    {
        Cursor.SetCursor(DataPlaceholder.Instance.normalCursors[(int)GameSettingManager.GameSettings.cursorColorIndex], Vector2.zero, CursorMode.Auto);
    }

    public string GetSaveName()
    {
        return savedName;
    }

    public void SetLoadStateAsNewGame(NewPlayerSessionProfileData newPlayerSessionProfileData)
    {
        gameLoadSetting = Enums.GameLoadSetting.NewGame;
        this.newPlayerSessionProfileData = newPlayerSessionProfileData;
    }
    /// <summary>
    /// Only savedName and isMod are updated; a profile stored by an earlier new game call stays in
    /// place.
    /// </summary>
    public void SetLoadStateAsContinuedGame(string savedPath, bool isMod)
    {
        gameLoadSetting = Enums.GameLoadSetting.ContinueGame;
        savedName = savedPath;
        this.isMod = isMod;
    }

    public NewPlayerSessionProfileData GetNewGamePlayerProfileData()
    {
        return newPlayerSessionProfileData;
    }
}
