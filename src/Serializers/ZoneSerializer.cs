/*
 * Saves the merged tile zones to ZoneData.json and rebuilds tiles, zone markings and planned
 * construction from it. Saving snapshots TileMerger's merged tiles, keeps the serializable ones,
 * converts them to JSON, checks that it parses back, and writes the file. Loading first applies
 * the per-position generic and specific zone lists to the grid, then expands each merged tile into
 * unit or snapped tiles, and finally revalidates all buildable tiles.
 */
using System;
using System.IO;
using UnityEngine;

namespace Serializers
{
    public static class ZoneSerializer
    {
		/// <summary>
		/// Returns true only when the snapshot, every tile conversion, the JSON step, the
		/// parse-back check and the write all succeed; the first exception aborts with its stack
		/// trace in latestException.
		/// </summary>
		public static bool TrySerializeZones(bool debugPrints, string savePath, out string latestException)
		{
			// The incoming flag is overwritten, so the count at the end is logged whatever the
			// caller passes.
			debugPrints = true;
			latestException = "";
			ZoneArrayWrapper zonesWrapper;
			MergedTile[] mergedTilesConverted;
			try
			{
				zonesWrapper = new ZoneArrayWrapper();
				// ToArray copies the merged tiles into a new array, so the loop below walks a
				// fixed snapshot.
				mergedTilesConverted = TileMerger.mergedTiles.ToArray();
			}
			catch (Exception e)
			{
				Debug.LogError("[Saving] ERROR: ZoneWrapper and tiles couldn't be loaded! Stack: " + e.StackTrace);
				latestException = e.StackTrace;
				return false;
			}

			for (int i = 0; i < mergedTilesConverted.Length; i++)
			{
				try
				{
					MergedTile mergedTile = mergedTilesConverted[i];
					// Tiles with IsSerializable false are left out. An exception from any tile
					// aborts the save with no file written.
					if (mergedTile.IsSerializable)
						zonesWrapper.zones.Add(mergedTile.GetSerializable());
				}
				catch (Exception e)
				{
					Debug.LogError("[Saving] ERROR: Tile couldn't be serialized! Stack: " + e.StackTrace);
					latestException = e.StackTrace;
					return false;
				}
			}

			string json = string.Empty;
			try
			{
				json = JsonUtility.ToJson(zonesWrapper);
			}
			catch (Exception e)
			{
				Debug.LogError($"[Saving] ERROR: ZoneWrapper object couldn't be serialized! Stack: " + e.StackTrace);
				latestException = e.StackTrace;
				return false;
			}
			
			// Parse-back check before writing; a null result fails the save and leaves
			// latestException empty.
			if (Utils.CreateFromJSON<ZoneArrayWrapper>(json) == null)
			{
				Debug.LogError("[Saving] ERROR: .json ZoneData not validated!");
				return false;
			}
			// On a write failure, TryWriteFile supplies the text in latestException.
			if (!Utils.TryWriteFile(json, Path.Combine(savePath, "ZoneData.json"), out latestException))
			{
				Debug.LogError("[Saving] ERROR: Error when writing save file to: " + savePath + "/ZoneData.json");
				return false;
			}
			if (debugPrints) Debug.Log($"[Saving]: {zonesWrapper.zones.Count} zones were serialized!");
			return true;
		}

		/// <summary>
		/// Applies the saved zone data to the grid and the tile manager; there is no error
		/// handling, so an exception stops the load partway.
		/// </summary>
		public static void DeserializeZones(bool debugPrints, string savePath)
		{
			// Overwritten here as well, so the zone count is always logged.
			debugPrints = true;
			ZoneArrayWrapper zonesWrapper = ZoneArrayWrapper.CreateFromJSON(Utils.ReadFile(savePath + "/ZoneData.json"));

			for (int i = 0; i < zonesWrapper.genericZones.Count; i++)
			{
				// Generic zones are not placed where a TerminalWall structure already stands;
				// specific zones below are set without that check.
				if (!SingletonNonDestroy<GridController>.Instance.CheckIfStructureTypeExistOnPos(zonesWrapper.genericZones[i].position, Enums.StructureType.TerminalWall))
					SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPosition(zonesWrapper.genericZones[i].position, zonesWrapper.genericZones[i].genericZoneType);
			}
			for (int i = 0; i < zonesWrapper.specificZones.Count; i++)
			{
				SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPosition(zonesWrapper.specificZones[i].position, zonesWrapper.specificZones[i].specificZoneType);
			}

			for (int i = 0; i < zonesWrapper.zones.Count; i++)
			{
				MergedTileSerializeable mergedTileSerializeable = zonesWrapper.zones[i];
				Vector2 size = mergedTileSerializeable.size;
				// For quarter turns the stored size goes through Utils.Reverse, and that result
				// sets both the corner and the loop bounds below.
				if (mergedTileSerializeable.rotation == 90 || mergedTileSerializeable.rotation == 270)
				{
					size = Utils.Reverse(size);
				}
				// The stored position is the centre, so half the size is taken off. Position
				// (10,6) with size (4,2) and rotation 0 gives corner (8,5).
				Vector2 corner = new Vector2(mergedTileSerializeable.position.x - size.x / 2, mergedTileSerializeable.position.y - size.y / 2);
				// With SnapSize 1 a fractional corner is rounded up. Position (10,6) with size
				// (3,3) gives (8.5,4.5), which becomes (9,5).
				if (mergedTileSerializeable.SnapSize == 1)
				{
					corner = new Vector2(Mathf.CeilToInt(corner.x), Mathf.CeilToInt(corner.y));
				}
				switch (mergedTileSerializeable.tileType)
				{
					case Enums.TileType.Floor:
					case Enums.TileType.Wall:
					case Enums.TileType.Taxiway:
					case Enums.TileType.Sidewalk:
					case Enums.TileType.Tarmac:
					case Enums.TileType.FlowerBed:
					case Enums.TileType.Fence:
					case Enums.TileType.Pond:
						// SnapSize 4 shifts each tile by 2, half of the 4-unit step; any other
						// snap size uses no shift.
						float floatTileOffset = (float)mergedTileSerializeable.SnapSize == 4 ? 2 : 0;
						// Steps by SnapSize. With SnapSize 4, size (8,4) and corner (0,0), tiles
						// land at (2,2) and (6,2).
						for (int x = 0; x < size.x; x += mergedTileSerializeable.SnapSize)
						{
							for (int y = 0; y < size.y; y += mergedTileSerializeable.SnapSize)
							{
								// The floor goes in z. w is 1 for walls and 0 otherwise, the same
								// w that the wall lookup in the zone branch uses.
								Vector4 tilePosition = new Vector4(corner.x + x + floatTileOffset, corner.y + y + floatTileOffset, mergedTileSerializeable.floor, mergedTileSerializeable.tileType == Enums.TileType.Wall ? 1 : 0);
								switch (mergedTileSerializeable.tileType)
								{
									case Enums.TileType.Sidewalk:
										Singleton<TiledObjectsManager>.Instance.AddTileable(new SidewalkTile(tilePosition, mergedTileSerializeable.isPlanned));
										break;
									case Enums.TileType.FlowerBed:
										Singleton<TiledObjectsManager>.Instance.AddTileable(new FlowerBed(tilePosition, mergedTileSerializeable.isPlanned, mergedTileSerializeable.quality));
										break;
									case Enums.TileType.Tarmac:
										Singleton<TiledObjectsManager>.Instance.AddTileable(new DecorationTile(tilePosition, mergedTileSerializeable.isPlanned, mergedTileSerializeable.quality));
										break;
									case Enums.TileType.Taxiway:
										Singleton<TiledObjectsManager>.Instance.AddTileable(new TaxiwayTile(tilePosition, mergedTileSerializeable.isPlanned, mergedTileSerializeable.quality));
										break;
									case Enums.TileType.Floor:
										Singleton<TiledObjectsManager>.Instance.AddTileable(new TerminalFloor(tilePosition, mergedTileSerializeable.isPlanned, mergedTileSerializeable.quality));
										break;
									case Enums.TileType.Wall:
										Singleton<TiledObjectsManager>.Instance.AddTileable(new WallTile(tilePosition, mergedTileSerializeable.isPlanned));
										break;
									case Enums.TileType.Fence:
										Singleton<TiledObjectsManager>.Instance.AddTileable(new FenceTile(tilePosition, mergedTileSerializeable.isPlanned));
										break;
									case Enums.TileType.Pond:
										Singleton<TiledObjectsManager>.Instance.AddTileable(new PondTile(tilePosition, mergedTileSerializeable.isPlanned));
										break;
									default:
										break;
								}
								if (mergedTileSerializeable.isPlanned)
								{
									if (mergedTileSerializeable.tileType == Enums.TileType.Floor)
									{
										// The flag only ever goes from false to true, when a
										// planned floor tile has a non-zero quality.
										if (!TiledObjectsManager.floorChanged && mergedTileSerializeable.quality != 0)
										{
											TiledObjectsManager.floorChanged = true;
										}

										// Several floor cells can share one centre, so a 4.0-sized
										// buildable is added only the first time that centre
										// appears.
										Vector4 tileCenterPosition = TiledObjectsManager.GetCenterPosition(tilePosition);
										if (!Singleton<TiledObjectsManager>.Instance.ContainsBuildable(tileCenterPosition))
											Singleton<TiledObjectsManager>.Instance.AddBuildableTile(new BuildableTile(tileCenterPosition, Enums.ConstructionType.Planned, 4.0f));
									}
									else
										Singleton<TiledObjectsManager>.Instance.AddBuildableTile(new BuildableTile(tilePosition, Enums.ConstructionType.Planned, mergedTileSerializeable.SnapSize));
								}
							}
						}
						break;
					case Enums.TileType.SecureZone:
					case Enums.TileType.InternationalZone:
					case Enums.TileType.StaffZone:
						// Zone tiles are marked one unit cell at a time, whatever their SnapSize.
						for (int x = 0; x < size.x; x++)
						{
							for (int y = 0; y < size.y; y++)
							{
								Vector3 newPos = new Vector3(corner.x + x, corner.y + y, mergedTileSerializeable.floor);
								// Cells that already hold a wall are not zoned. The check runs at
								// this point in the loop, so it sees only tiles added before this
								// entry.
								if (Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetW(newPos, 1), Enums.TileType.Wall))
									continue;
								switch (mergedTileSerializeable.tileType)
								{
									case Enums.TileType.SecureZone:
										SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPosition(newPos, Enums.GenericZoneType.SecureZone);
										break;
									case Enums.TileType.InternationalZone:
										SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPosition(newPos, Enums.SpecificZoneType.InternationalZone);
										break;
									case Enums.TileType.StaffZone:
										SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPosition(newPos, Enums.SpecificZoneType.StaffZone);
										break;
									default:
										break;
								}
							}
						}
						break;
					default:
						break;
				}
			}
			// Runs once, after every tile and every buildable has been added.
			Singleton<TileRenderManager>.Instance.VaildateAllBuildableTiles();
			if (debugPrints) Debug.Log(zonesWrapper.zones.Count + " Zones were deseraliazed");
		}
	}
}
