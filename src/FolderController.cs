/*
 * Chooses the scene hierarchy parent for spawned objects. Awake publishes the static Instance and
 * takes this object's parent as the scene root. InitializeFolderController must run afterwards to
 * look up the category folders, and it does so only when useFolders is set. Every GetFolder
 * overload returns a category folder when useFolders is true and the scene root otherwise. Agents
 * always go to the scene root.
 */
using static Enums;
using UnityEngine;

public class FolderController : MonoBehaviour
{
    public static FolderController Instance;
    public bool useFolders;
    public bool overrideEditorAgentFolderUsage;

    private Transform sceneRootFolder;
    private Transform terminalFoundationFolder;
    private Transform terminalWallFolder;
    private Transform sideWalkFolder;
    private Transform roadFolder;
    private Transform taxiwayFolder;
    private Transform tarmacFolder;
    private Transform terrainObjectFolder;
    private Transform baggageBeltFolder;
    private Transform itemsFolder;
    private Transform structuresFolder;
    private Transform roomsFolder;

    private void Awake()
    {
        Instance = this;
        // The scene root is this object's parent, not this object, so the controller itself must
        // sit directly under the scene root.
        sceneRootFolder = transform.parent;
    }

    /// <summary>
    /// Until this runs with useFolders true, every category field stays null, and the GetFolder
    /// overloads return null while useFolders is true.
    /// </summary>
    public void InitializeFolderController()
    {
        if (useFolders)
        {
            // Requires exactly one object tagged GameObjectsFolder. Transform.Find returns null
            // for a missing child name, and that null is then handed out as the folder.
            Transform gameobjectsFolder = GameObject.FindGameObjectWithTag("GameObjectsFolder").transform;
            terminalFoundationFolder = gameobjectsFolder.Find("TerminalFoundation");
            terminalWallFolder = gameobjectsFolder.Find("TerminalWall");
            sideWalkFolder = gameobjectsFolder.Find("SideWalk");
            roadFolder = gameobjectsFolder.Find("Road");
            taxiwayFolder = gameobjectsFolder.Find("Taxiway");
            tarmacFolder = gameobjectsFolder.Find("Tarmac");
            terrainObjectFolder = gameobjectsFolder.Find("TerrainObject");
            baggageBeltFolder = gameobjectsFolder.Find("ConveyorBelt");
            itemsFolder = gameobjectsFolder.Find("Items");
            structuresFolder = gameobjectsFolder.Find("Structures");
            roomsFolder = gameobjectsFolder.Find("Rooms");
        }
    }

    /// <summary>
    /// The pool type is ignored, so every agent is parented to the scene root whatever useFolders
    /// says.
    /// </summary>
    public Transform GetAgentsFolder(ObjectPoolType objectPoolType)
    {
        return GetSceneRootTransform();
    }

    /// <summary>
    /// With no argument this falls back to the generic structures folder.
    /// </summary>
    public Transform GetFolder()
    {
        return useFolders ? structuresFolder : sceneRootFolder;
    }

    public Transform GetFolder(Enums.StructureType structureType)
    {
        if (useFolders)
        {
            switch (structureType)
            {
                case Enums.StructureType.TerminalFoundation:
                    return terminalFoundationFolder;
                case Enums.StructureType.TerminalWall:
                    return terminalWallFolder;
                case Enums.StructureType.SideWalk:
                    return sideWalkFolder;
                case Enums.StructureType.Road:
                    return roadFolder;
                case Enums.StructureType.Taxiway:
                    return taxiwayFolder;
                case Enums.StructureType.Tarmac:
                    return tarmacFolder;
                // Vegetation shares the terrain object folder, not a folder of its own.
                case Enums.StructureType.Vegetation:
                    return terrainObjectFolder;
                // Every structure type not listed above, such as a terminal wall variant added
                // later, lands in the structures folder.
                default:
                    return structuresFolder;
            }
        }
        else
        {
            return sceneRootFolder;
        }
    }

    public Transform GetFolder(Enums.ItemType itemType)
    {
        if (useFolders)
        {
            // Only conveyor belts get their own folder. Every other item type shares itemsFolder.
            if (itemType == Enums.ItemType.ConveyorBelt)
            {
                return baggageBeltFolder;
            }
            else
            {
                return itemsFolder;
            }
        }
        else
        {
            return sceneRootFolder;
        }
    }

    /// <summary>
    /// All room types share one folder, so roomType is not read.
    /// </summary>
    public Transform GetFolder(Enums.RoomType roomType)
    {
        return useFolders ? roomsFolder : sceneRootFolder;
    }

    public Transform GetSceneRootTransform()
    {
        return sceneRootFolder;
    }
}
