/*
 * Saves the airport's live assets to AssetData.json in a save folder and rebuilds them from it on
 * load. Saving walks the asset array and sorts each model into the bag, tool or goods list of one
 * AssetWrapper. The wrapper is turned to JSON, parsed back as a check, then written. Any failure
 * logs the error, puts the stack trace in latestException and returns false. Loading reads the
 * file back into an AssetWrapper and, for each entry, takes a pooled controller, initializes it,
 * restores the saved model and launches it. Entries whose reference ID already belongs to a live
 * asset are skipped, as are those that fail their owner or flight checks.
 */
using UnityEngine;
using System;
using System.IO;

namespace Serializers
{
    public static class AssetSerializer
    {
        /// <summary>
        /// Returns true only when the file was written. latestException starts empty and takes the
        /// stack trace of the first caught exception. After a failed round-trip check it is still
        /// empty; after a failed write it holds what TryWriteFile put there.
        /// </summary>
        public static bool TrySerializeAssets(bool debugPrints, string savePath, out string latestException)
        {
            // Initialization of array
            latestException = "";
            DynamicSimpleArray<AssetController> allAssets;
            try
            {
                // Any exception while reading the array ends the save with false instead of
                // propagating to the caller.
                allAssets = AirportController.Instance.allAssetsArray;
            }
            catch (Exception e)
            {
                Debug.LogError("[Saving] ERROR: Assets array couldn't be initialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            // Serializing
            AssetWrapper allSerializedAssets = new AssetWrapper();
            // allAssets.Length bounds the loop rather than the backing array's size. Empty slots
            // and assets without a model are skipped.
            for (int i = 0; i < allAssets.Length; i++)
            {
                AssetController asset = allAssets.array[i];
                if (asset == null || asset.GetModel<AssetModel>() == null)
                    continue;

                try
                {
                    // This runs inside the same try as the sorting below, so an exception here
                    // aborts the whole save before anything is written.
                    asset.SetPositionAndRotation();

                    // Models of any other AssetModel type fall through every branch and are not
                    // stored, even though SetPositionAndRotation has already run on them.
                    if (asset.AssetModel is BagModel)
                    {
                        allSerializedAssets.bags.Add(asset.GetModel<BagModel>());
                    }
                    else if (asset.AssetModel is ToolModel)
                    {
                        allSerializedAssets.tools.Add(asset.GetModel<ToolModel>());
                    }
                    else if (asset.AssetModel is GoodsModel)
                    {
                        allSerializedAssets.commodities.Add(asset.GetModel<GoodsModel>());
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[Saving] ERROR: Couldn't serialize asset! Stack: " + e.StackTrace);
                    latestException = e.StackTrace;
                    // A single failing asset ends the save; no file has been touched at this
                    // point.
                    return false;
                }

            }
            string json;

            // Convert AssetWrapper object to JSON string
            try
            {
                json = JsonUtility.ToJson(allSerializedAssets);
            }
            catch (Exception e)
            {
                Debug.LogError("[Saving] ERROR: AssetWrapper object couldn't be serialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            //Debug
            AssetWrapper testImportData = Utils.CreateFromJSON<AssetWrapper>(json);
            // A null result from parsing the JSON back returns false with latestException still
            // empty, and the write below never happens.
            if (testImportData == null)
            {
                Debug.LogError("[Saving] ERROR: .json AssetData not validated!");
                return false;
            }

            // Path.Combine builds the target path here, while the error message and
            // DeserializeAssets join savePath and the name with '/'.
            if (!Utils.TryWriteFile(json, Path.Combine(savePath, "AssetData.json"), out latestException))
            {
                Debug.LogError($"[Saving] ERROR: Error when writing save file to: {savePath}/AssetData.json");
                return false;
            }
            if (debugPrints)
            {
                Debug.Log($"[Saving]: " + allSerializedAssets.TotalObjectsCount + " assets were serialized!");
            }
            return true;
        }

        /// <summary>
        /// Returns nothing and expects AssetData.json to exist and parse. Bags, tools and goods are
        /// handled in that order, and each entry is skipped when a live asset already has its
        /// reference ID, so assets already in the scene are not duplicated.
        /// </summary>
        public static void DeserializeAssets(bool debugPrints, string savePath)
        {
            AssetWrapper allLoadedAssets = AssetWrapper.CreateFromJSON(Utils.ReadFile(savePath + "/AssetData.json"));

            for (int i = 0; i < allLoadedAssets.bags.Count; i++)
            {
                //Make sure that we are not already displaying asset
                if (AirportController.Instance.GetAssetByReferenceID(allLoadedAssets.bags[i].referenceID) == null)
                {
                    //Make sure bag is attached to a flight
                    switch (allLoadedAssets.bags[i].travelDirection)
                    {
                        // Arrival bags are restored only when their owning person is already in
                        // the airport, so persons have to be loaded before this runs for these
                        // bags to appear.
                        case Enums.TravelDirection.Arrival:

                            if (AirportController.Instance.GetPersonByReferenceID<PersonController>(allLoadedAssets.bags[i].owningParentReferenceID) != null)
                            {
                                BagController loadedBag = ObjectPoolController.Instance.GetBaggage();
                                loadedBag.Initialize();
                                loadedBag.RestoreBagFromSerializer(allLoadedAssets.bags[i]);
                                loadedBag.Launch();
                            }
                            break;

                        case Enums.TravelDirection.Departure:

                            // Departure bags find their flight through
                            // destinationObjectReferenceID; when no such flight exists the bag is
                            // dropped.
                            CommercialFlightModel flightFromSerializer = AirTrafficController.Instance.GetFlightByReferenceID<CommercialFlightModel>(allLoadedAssets.bags[i].destinationObjectReferenceID);

                            if (flightFromSerializer == null)
                                break;

                            // Can check if cargo loading is complete too as this implies it has gone through security.
                            if (allLoadedAssets.bags[i].containerType == Enums.DeliveryContainerType.CheckedInBaggage && (flightFromSerializer.cargoLoadingToAircraftCompleted || (flightFromSerializer.pushbackRequested && flightFromSerializer.pushbackCompleted) || flightFromSerializer.isCompleted))
                                break;

                            // A bag that is not yet checked in also needs its owner present. A
                            // checked-in bag that passed the previous filter is restored even
                            // without an owner.
                            if (allLoadedAssets.bags[i].hasBeenCheckedIn == false && AirportController.Instance.GetPersonByReferenceID<PersonController>(allLoadedAssets.bags[i].owningParentReferenceID) == null)
                                break;

                            if (flightFromSerializer != null)
                            {
                                BagController loadedBag = ObjectPoolController.Instance.GetBaggage();
                                loadedBag.Initialize();
                                loadedBag.RestoreBagFromSerializer(allLoadedAssets.bags[i]);
                                loadedBag.Launch();
                            }
                            break;

                        // Any other travel direction restores the bag with no owner or flight
                        // check.
                        default:
                            {
                                BagController loadedBag = ObjectPoolController.Instance.GetBaggage();
                                loadedBag.Initialize();
                                loadedBag.RestoreBagFromSerializer(allLoadedAssets.bags[i]);
                                loadedBag.Launch();
                            }
                            break;
                    }
                }
            }

            for (int i = 0; i < allLoadedAssets.tools.Count; i++)
            {
                // A tool is restored only when its owning person is live and no live asset already
                // uses its reference ID.
                if (AirportController.Instance.GetPersonByReferenceID<PersonController>(allLoadedAssets.tools[i].owningParentReferenceID) == null || AirportController.Instance.GetAssetByReferenceID(allLoadedAssets.tools[i].referenceID) != null)
                    continue;
                ToolController loadedTool = ObjectPoolController.Instance.GetTool();
                loadedTool.Initialize();
                loadedTool.RestoreToolFromSerializer(allLoadedAssets.tools[i]);
                loadedTool.Launch();
                // This is set after Launch, so it replaces whatever colour the restored model
                // carried.
                loadedTool.AssetModel.assetColor = Color.white;
            }

            // Goods have no owner check; an entry is skipped when a live asset already has its
            // reference ID.
            for (int i = 0; i < allLoadedAssets.commodities.Count; i++)
            {
                if (AirportController.Instance.GetAssetByReferenceID(allLoadedAssets.commodities[i].referenceID) != null)
                    continue;
                GoodsController loadedCommodity = ObjectPoolController.Instance.GetGoods();
                loadedCommodity.Initialize();
                loadedCommodity.RestoreGoodsFromSerializer(allLoadedAssets.commodities[i]);
                loadedCommodity.Launch();
            }

            if (debugPrints)
            {
                // The count comes from the loaded wrapper, so it reflects the entries in the file,
                // not how many assets were actually restored.
                Debug.Log(allLoadedAssets.TotalObjectsCount + " assets were deseraliazed!");
            }
        }
    }
}
