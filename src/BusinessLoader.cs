/*
 * Loads business and product definitions from data folders and hands each loaded object to
 * callbacks supplied by the caller. QueueBusiness turns category folders into queued
 * subdirectories and tags each one with a business type taken from the folder's suffix. For
 * default content it first skips categories whose GameSettingManager flag is off.
 * ProcessBusinesses drains that queue as a coroutine with progress updates, and
 * ProcessBusinessesDirect drains it in one call; both deserialize the first JSON file of each
 * entry into a Franchise, Airline or Business. Products follow a similar queue: QueueProducts
 * stores directories, and ProcessProducts reads every JSON array in them.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using static Enums;

public class BusinessLoader
{
    /// <summary>
    /// Subdirectories waiting to be loaded, each paired with the business type of its parent
    /// category folder; filled by QueueBusiness and emptied by either processing method.
    /// </summary>
    private readonly Queue<BusinessLoadType> businessQueue;
    /// <summary>
    /// Directories queued by QueueProducts; ProcessProducts scans each one for JSON files.
    /// </summary>
    private readonly Queue<string> productQueue;
    private readonly System.Action<Business> addToBusinesses;
    private readonly System.Action<Product> addToProducts;
    private readonly System.Action<string, int> setLoadingSlider;
    private readonly System.Action<string> throwError;

    /// <summary>
    /// Category suffixes, compared case-insensitively with the end of each queued path both to
    /// apply the enable flags and to choose the business type.
    /// </summary>
    private const string food = "foodfranchises";
    private const string shop = "shopfranchises";
    private const string airlines = "airlines";

    /// <summary>Get count of business queue.</summary>
    public int QueuedBusinesses { get { return businessQueue.Count; } }

    /// <summary>
    /// None of the callbacks are checked for null here, so the caller must supply all four.
    /// </summary>
    public BusinessLoader(System.Action<Business> addToBusinessesAction, System.Action<Product> addToProductsAction, System.Action<string, int> setLoadingSlider, System.Action<string> throwError)
    {
        addToBusinesses = addToBusinessesAction;
        addToProducts = addToProductsAction;
        this.throwError = throwError;
        this.setLoadingSlider = setLoadingSlider;

        businessQueue = new Queue<BusinessLoadType>();
        productQueue = new Queue<string>();
    }

    /// <summary>
    /// Each entry is a category folder whose immediate subdirectories are single businesses; with
    /// isDefault set, a category whose setting flag is off is skipped before anything is enqueued.
    /// </summary>
    public void QueueBusiness(string[] path, bool isDefault = false)
    {
	    for (int i = 0; i < path.Length; i++)
	    {
		    // Backslashes become forward slashes so suffix checks and later "/" concatenation work
		    // the same on every path style.
		    string business = path[i].Replace("\\", "/");
			
            BusinessType businessType = BusinessType.Unspecified;

            if (isDefault)
            {
                if (!GameSettingManager.Airlines && business.ToLower().EndsWith(airlines))
                    continue;
                if (!GameSettingManager.AviationFuelSuppliers && business.ToLower().EndsWith("aviationfuelsuppliers"))
                    continue;
                if (!GameSettingManager.Banks && business.ToLower().EndsWith("banks"))
                    continue;
                if (!GameSettingManager.CateringFoodSuppliers && business.ToLower().EndsWith("cateringfoodsuppliers"))
                    continue;
                if (!GameSettingManager.Contractors && business.ToLower().EndsWith("contractors"))
                    continue;
                if (!GameSettingManager.DeicingFluidSuppliers && business.ToLower().EndsWith("deicingfluidsuppliers"))
                    continue;
                if (!GameSettingManager.FoodFranchies && business.ToLower().EndsWith(food))
                    continue;
                if (!GameSettingManager.ShopFranchies && business.ToLower().EndsWith(shop))
                    continue;
            }

            // Type detection compares the trailing characters with each suffix, and a later match
            // overwrites an earlier one. Example: "Mods/X/ShopFranchises" ends in "shopfranchises"
            // once lowered, so it becomes Franchise; a folder matching no suffix stays Unspecified
            // and loads as a plain Business.
            string getFoodString = Utils.SafeSubstring(business, business.Length - food.Length, food.Length);
            if (getFoodString.ToLower().Equals(food))
		    {
			    businessType = BusinessType.Franchise;
		    }

            string getShopString = Utils.SafeSubstring(business, business.Length - shop.Length, shop.Length);
            if (getShopString.ToLower().Equals(shop))
            {
                businessType = BusinessType.Franchise;
            }

            string getAirline = Utils.SafeSubstring(business, business.Length - airlines.Length, airlines.Length);
		    if (getAirline.ToLower().Equals(airlines))
		    {
			    businessType = BusinessType.Airline;
		    }

		    // Only immediate subdirectories are queued; JSON files lying directly in the category
		    // folder are not read.
		    string[] businesses = Directory.GetDirectories(business);
		    for (int j = 0; j < businesses.Length; j++)
		    {
			    BusinessLoadType busType = new BusinessLoadType() { path = businesses[j], businessType = businessType };
			    businessQueue.Enqueue(busType);
		    }
        }
    }

    /// <summary>
    /// Each business is loaded inside its own try block, so a failing mod shows a dialog, is
    /// logged, and loading continues with the next entry.
    /// </summary>
    public IEnumerator ProcessBusinesses()
    {
        // VSync is off while loading, so frames are not held to the display refresh between
        // yields; the saved setting is restored after the loop.
        QualitySettings.vSyncCount = 0;

		int count = 0;
		// The total is captured before the loop, so the progress denominator stays fixed while the
		// queue shrinks; with an empty queue the loop never runs and no division happens.
		int total = businessQueue.Count;

        Debug.Log("Queued businesses: " + total);

        while (businessQueue.Count > 0)
        {
	        count++;
			try
	        {
				// The percentage is truncated by the int cast: item 3 of 8 gives 3/8*100 = 37.5,
				// shown as 37.
				setLoadingSlider.Invoke(LocalizationManager.GetLocalizedValue("BusinessLoader.cs.key.loading-businesses") + count + "/" + total, (int)(((float)count/(float)total) * 100));
		        ProcessSingleBusiness(businessQueue.Dequeue());
	        }
	        catch (System.Exception e)
	        {
		        DialogPanel.Instance.ShowMessagePanel("A mod failed to load! Try to disable any recently added mods in the main menu and try to load again.", false, TextAlignmentOptions.Center);
				Debug.LogError("Could not load mod. Stack track: " + e.StackTrace);
			}
			

	        // The coroutine yields after every second business, so two businesses load per frame.
	        if (count % 2 == 0)
	        {
		        yield return null;
	        }
        }

        GameSettingManager.Vsync = GameSettingManager.GameSettings.enableVsync;
        
        // The slider moves to the product stage at 95 percent once every business is processed.
        setLoadingSlider.Invoke(LocalizationManager.GetLocalizedValue("BusinessLoader.cs.key.loading-products"), 95);
	}

    /// <summary>
    /// Synchronous variant with no progress and no exception handling: a throwing entry stops the
    /// loop and the exception reaches the caller, leaving the rest queued.
    /// </summary>
    public void ProcessBusinessesDirect()
    {
        while (businessQueue.Count > 0)
        {
            ProcessSingleBusiness(businessQueue.Dequeue());
        }
    }

    /// <summary>
    /// The type fixed at queue time selects the class that the JSON is deserialized into.
    /// </summary>
    private void ProcessSingleBusiness(BusinessLoadType busType)
    {
	    switch (busType.businessType)
	    {
		    case BusinessType.Franchise:
			    LoadBusinessModels<Franchise>(busType.path);
			    break;
		    case BusinessType.Airline:
			    LoadBusinessModels<Airline>(busType.path);
			    break;
		    default:
			    LoadBusinessModels<Business>(busType.path);
			    break;
	    }
    }

    /// <summary>
    /// Only the first file returned by Directory.GetFiles is read. The result is null when the
    /// folder has no JSON file or when an ArgumentException is caught; other exceptions propagate
    /// to the caller.
    /// </summary>
    private Business LoadBusinessModels<T>(string files) where T : Business
	{
		T business = default;

		string[] busFiles = Directory.GetFiles(files, "*.json");
		if (busFiles.Length != 0)
		{
            string dataFile = busFiles[0].Replace("\\", "/");

			try
			{
				business = JsonConvert.DeserializeObject<T>(Utils.ReadFile(dataFile));

				// A customDescription entry for the current game language wins; otherwise
				// description is treated as a localization key. Without customDescription, only
				// descriptions containing "business" are looked up, and other text is kept as
				// written.
				if (business.customDescription != null)
				{
					if (business.customDescription.TryGetValue(GameSettingManager.GameLanguage, out string customDescription))
					{
						business.description = customDescription;
					}
					else
					{
						business.description = LocalizationManager.GetLocalizedValue(business.description);
					}
				}
				else if (business.description.Contains("business"))
                {
					business.description = LocalizationManager.GetLocalizedValue(business.description);
				}

				// Logo paths in the JSON are relative to the business folder and are prefixed with
				// it here.
				business.logoPath = files + "/" + business.logoPath;
				business.invLogoPath = files + "/" + business.invLogoPath;

				// A business named "GA" is still deserialized and post-processed but is not passed
				// to addToBusinesses.
				if (!business.name.Equals("GA"))
				{
					addToBusinesses.Invoke(business);
				}

				if (business is Airline)
				{
					Airline a = business as Airline;

                    if (a.isCustom)
                    {
	                    LiveryImporter.LoadCustomLivery(files, a.name);
                    }
                    
					// fleetCount must have one entry per fleet item; if it is missing or its
					// length differs, it is reset to 1 for each. Example: a fleet of 3 with
					// fleetCount [2,5] becomes [1,1,1].
					int fleetLength = a.fleet.Length;
					if (a.fleetCount == null || a.fleetCount.Length != fleetLength)
					{
						a.fleetCount = new int[fleetLength];
						for (int i = 0; i < fleetLength; i++)
						{
							a.fleetCount[i] = 1;
						}
					}
				}
			}
			catch (System.ArgumentException)
			{
				throwError("ERROR: An error occurred while reading JSON file: " + Path.GetFileName(dataFile));
				Debug.LogError("ERROR: An error occurred while reading JSON file: " + Path.GetFileName(dataFile));
			}
		}

		return business;
	}

    /// <summary>
    /// Initialize only creates the product list once, so repeated calls here keep products already
    /// added.
    /// </summary>
    public void QueueProducts(string[] dataFiles)
    {
        ProductListManager.Initialize();

        for (int i = 0; i < dataFiles.Length; i++)
        {
            productQueue.Enqueue(dataFiles[i]);
        }
    }

    public void ProcessProducts()
    {
		while (productQueue.Count > 0)
        {
			string directory = productQueue.Dequeue();
			string[] productFiles = Directory.GetFiles(directory, "*.json");
			foreach (string productFile in productFiles)
			{
				string dataFile = productFile.Replace("\\", "/");

				try
				{
					Wrapper<Product> jsonData = Wrapper<Product>.CreateFromJSON(Utils.ReadFile(dataFile));
					for (int j = 0; j < jsonData.Length; j++)
					{
						Product product = jsonData[j];
						// Custom products keep the combined path. Built-in products have the
						// Application.dataPath prefix cut off, which requires the directory to lie
						// under that folder; their price is doubled and rounded up, so 2.3 becomes
						// 4.6 and then 5.
						string imagePath = Path.Combine(directory, product.imagePath);
						if (product.isCustom)
						{
							product.imagePath = imagePath;
						}
						else
                        {
							product.imagePath = imagePath.Substring(Application.dataPath.Length, imagePath.Length - Application.dataPath.Length);
							product.pricePerUnit = Mathf.CeilToInt(product.pricePerUnit * 2);
						}
						addToProducts.Invoke(product);
					}
				}
				catch (System.ArgumentException)
				{
					// Only ArgumentException is caught; any other failure stops the remaining
					// files and directories.
					throwError("An error occurred while reading JSON file: " + Path.GetFileName(dataFile));
				}
			}
		}
    }
}
