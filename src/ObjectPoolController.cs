using UnityEngine;


/// <summary>
/// Controls instantiation of commonly used game objects, with object pooling.
/// This is an example of the "Object Pool" programming pattern. For more details
/// refer to: https://en.wikipedia.org/wiki/Object_pool_pattern
/// </summary>
public class ObjectPoolController : Singleton<ObjectPoolController>
{
    #region Variables

    /// <summary>
    /// Filled in by InitializePool from the tagged scene object, which replaces any value assigned
    /// in the inspector.
    /// </summary>
    public Transform genericSpawnPoint;

    [Header("Prefabs")]
    public PersonPrefabs personPrefabs;
    public AssetPrefabs assetPrefabs;
    public OtherPrefabs otherPrefabs;

    /// <summary>
    /// These three pools are null until InitializePool runs, so nothing may spawn from them before
    /// that.
    /// </summary>
    public PoolHandler<ProgressBarUI> progressBarsPool;
    public PoolHandler<SpeechBubbleUI> speechBubblesPool;
    public PoolHandler<FilthTile> filthTilesPool;

    // Private variables.
    private Transform defaultPoolFolder;

    [System.Serializable]
    public struct PersonPrefabs
    {
        /// <summary>
        /// The person and asset prefabs are instantiated directly at scene root each time and are
        /// not pooled; callers own the copies and release them through RestoreObjectToPool.
        /// </summary>
        public GameObject passenger;
        public GameObject employee;
        public GameObject contractor;

        public GameObject progressBar;
        public GameObject speechBubble;
        public GameObject interactionEffect;
    }

    [System.Serializable]
    public struct AssetPrefabs
    {
        public GameObject bag;
        public GameObject tool;
        public GameObject goods;
    }

    [System.Serializable]
    public struct OtherPrefabs
    {
        public GameObject genericSpriteObject;
        public GameObject earthPatch;
    }
    #endregion


    #region Main methods
    /// <summary>
    /// Sets up the pools for the various non-person object types in the game.
    /// </summary>
    public void InitializePool()
    {
        // Note: The "amount" parameter for each object in the pool is the *buffer* size. If a spawn is requested but
        // none are available in the pool, it will spawn new until the max cap is reached. The strategy here
        // is to make a small amount of generic object in advance and have them ready to go before any people spawn.

        progressBarsPool = new PoolHandler<ProgressBarUI>(personPrefabs.progressBar,
                                                          defaultPoolFolder,
                                                          50,
                                                          true);

        // Note that the "false" parameter here means that we will never expand past the set amount.
        speechBubblesPool = new PoolHandler<SpeechBubbleUI>(personPrefabs.speechBubble,
                                                            defaultPoolFolder,
                                                            50,
                                                            false);

        // Filth tiles reuse the generic sprite prefab: 8 are made up front, the pool may grow up
        // to 32, and Destroy is handed in as the disposal callback.
        filthTilesPool = new PoolHandler<FilthTile>(otherPrefabs.genericSpriteObject,
                                                    defaultPoolFolder,
                                                    8,
                                                    true,
                                                    32,
                                                    Destroy);

        // Runs after the pools are built and throws if no object carries the GenericSpawnPoint
        // tag, so that tag must be in the scene before this is called.
        genericSpawnPoint = GameObject.FindGameObjectWithTag("GenericSpawnPoint").transform;
    }

    /// <summary>
    /// Retrieves a passenger object and returns it to a PassengerController.
    /// </summary>
    public PassengerController GetPassenger()
    {
        // Copy the object prefab to instantiate it.
        GameObject newPassenger = Instantiate(personPrefabs.passenger);

        // Now return the PassengerController component.
        return newPassenger.GetComponent<PassengerController>();
    }

    /// <summary>
    /// Retrieves an employee object and returns it to a EmployeeController.
    /// </summary>
    public EmployeeController GetEmployee()
    {
        // Copy the object prefab to instantiate it.
        GameObject newEmployee = Instantiate(personPrefabs.employee);

        // Now return the EmployeeController component.
        return newEmployee.GetComponent<EmployeeController>();
    }

    /// <summary>
    /// Retrieves a contractor object and returns it to a ContractorController.
    /// </summary>
    public ContractorController GetContractor()
    {
        // Copy the object prefab to instantiate it.
        GameObject newContractor = Instantiate(personPrefabs.contractor);

        // Now return the ContractorController component.
        return newContractor.GetComponent<ContractorController>();
    }

    /// <summary>
    /// Retrieves a bag object and returns it to a BagController.
    /// </summary>
    public BagController GetBaggage()
    {
        // Copy the object prefab to instantiate it.
        GameObject newBag = Instantiate(assetPrefabs.bag);

        // Now return the BagController component.
        return newBag.GetComponent<BagController>();
    }

    /// <summary>
    /// Retrieves a tool object and returns it to a ToolController.
    /// </summary>
    public ToolController GetTool()
    {
        // Copy the object prefab to instantiate it.
        GameObject newTool = Instantiate(assetPrefabs.tool);

        // Now return the ToolController component.
        return newTool.GetComponent<ToolController>();
    }

    /// <summary>
    /// Retrieves a goods object and returns it to a GoodsController.
    /// </summary>
    public GoodsController GetGoods()
    {
        // Copy the object prefab to instantiate it.
        GameObject newGoods = Instantiate(assetPrefabs.goods);

        // Now return the GoodsController component.
        return newGoods.GetComponent<GoodsController>();
    }

    /// <summary>
    /// Creates a general purpose object, specified by type, inside the default pool folder.
    /// </summary>
    public GameObject GetObject(Enums.ObjectPoolType objectType)
    {
        // Every case here instantiates a fresh copy under the default pool folder and draws
        // nothing from the pools above, so each call allocates a new object.
        switch (objectType)
        {
            // Do a duplicate of the matching prefab.
            case Enums.ObjectPoolType.GenericSpriteObject: return Instantiate(otherPrefabs.genericSpriteObject, defaultPoolFolder);
            // The earth patch comes only through this method; no typed getter exists for it.
            case Enums.ObjectPoolType.EarthPatch: return Instantiate(otherPrefabs.earthPatch, defaultPoolFolder);
            case Enums.ObjectPoolType.ProgressBar: return Instantiate(personPrefabs.progressBar, defaultPoolFolder);
            case Enums.ObjectPoolType.SpeechBubble: return Instantiate(personPrefabs.speechBubble, defaultPoolFolder);
            case Enums.ObjectPoolType.InteractionEffect: return Instantiate(personPrefabs.interactionEffect, defaultPoolFolder);

            // Default case that will only ever occur when something has gone catastrophically wrong.
            default: Debug.LogError("[ERROR]: This action is not allowed!"); return null;
        }
    }

    /// <summary>
    /// Restores the object back into the pool it is from.
    /// </summary>
    public void RestoreObjectToPool(GameObject returnObject)
    {
        // Check if object needs to be removed from SelectionController's clickableObjects
        if (returnObject != null && returnObject.GetComponent<IGameWorldClickHandler>() != null) {
                // Runs before the Destroy below so that the selection list is not left holding a
                // destroyed handler.
                Singleton<SelectionController>.Instance.RemoveClickableObjectFromList(returnObject.GetComponent<IGameWorldClickHandler>());
        }

        // To avoid runtime pool creation issues, some non-destructive pools are fully wiped before a map is reloaded.
        // This makes it look like the object has been successfully returned to the pool, but actually the object
        // has simply been erased. We could find the pool number and set that object inactive, but will simply
        // destroy it here to avoid any potential side effects that can be very difficult to trace.
        if (returnObject != null) Destroy(returnObject);
    }
    #endregion
}
