/*
 * Drives a menu panel that binds eight default-content toggles to GameSettingManager flags and
 * lists installed native mods and subscribed Steam Workshop mods. InitializePanel wires the
 * toggles, builds onLoad and then hides the panel. Showing the panel reapplies the stored settings
 * and calls UpdateModLists, which starts the UpdateMods coroutine. That coroutine rebuilds the
 * native list frame by frame and, on a connected Steam build, queries the Workshop while a Timeout
 * coroutine waits for OnItemsCallCompleted. modsUpdateInProgress and callbackSuccess are the state
 * these routines and the hide path share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LapinerTools.Steam.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NativeModsPanel : MonoBehaviour, IPanel
{
	/// <summary>
	/// Enabled and disabled together with the GameObject in ShowHidePanel.
	/// </summary>
	private Canvas canvas;

	public Transform nativeModsPanel;

	public Transform workshopModsPanel;

	public GameObject steamPanel;

	public GameObject steamConnectionInfo;

	/// <summary>
	/// Built in InitializePanel over the toggles found there; each time the panel is shown it
	/// copies the current GameSettingManager values into them.
	/// </summary>
	private Action onLoad;

	public GameObject nativeContainer;

	public GameObject workshopContainer;

	/// <summary>
	/// Cleared before each Workshop query and set by OnItemsCallCompleted; Timeout polls it to
	/// decide whether the query answered in time.
	/// </summary>
	private bool callbackSuccess;

	/// <summary>
	/// Guards UpdateModLists so only one refresh runs at a time. It is cleared when the panel
	/// hides, when a refresh ends without Steam, on timeout, and when the Workshop callback
	/// arrives.
	/// </summary>
	private bool modsUpdateInProgress;

	public bool IsDisplayed { get; set; }

	Transform IPanel.transform
	{
		get
		{
			return base.transform;
		}
	}
	private void Awake()
	{
		this.InitializePanel();
	}
	public void InitializePanel()
	{
		this.canvas = base.transform.GetComponent<Canvas>();
		Toggle foodBusiness = base.transform.Find("DefaultToggles/DefaultFoodBusinessesToggle").GetComponent<Toggle>();
		// Each toggle writes straight through to its matching GameSettingManager flag, so there is
		// no separate apply step.
		foodBusiness.onValueChanged.AddListener(delegate(bool value)
		{
			GameSettingManager.FoodFranchies = value;
		});
		Toggle shopBusiness = base.transform.Find("DefaultToggles/DefaultShopBusinessesToggle").GetComponent<Toggle>();
		shopBusiness.onValueChanged.AddListener(delegate(bool value)
		{
			GameSettingManager.ShopFranchies = value;
		});
		Toggle airlines = base.transform.Find("DefaultToggles/DefaultAirlineToggle").GetComponent<Toggle>();
		airlines.onValueChanged.AddListener(delegate(bool value)
		{
			GameSettingManager.Airlines = value;
		});
		Toggle contractors = base.transform.Find("DefaultToggles/DefaultContractorsToggle").GetComponent<Toggle>();
		contractors.onValueChanged.AddListener(delegate(bool value)
		{
			GameSettingManager.Contractors = value;
		});
		Toggle deicingFluid = base.transform.Find("DefaultToggles/DefaultDeicingToggle").GetComponent<Toggle>();
		deicingFluid.onValueChanged.AddListener(delegate(bool value)
		{
			GameSettingManager.DeicingFluidSuppliers = value;
		});
		Toggle banks = base.transform.Find("DefaultToggles/DefaultBanksToggle").GetComponent<Toggle>();
		banks.onValueChanged.AddListener(delegate(bool value)
		{
			GameSettingManager.Banks = value;
		});
		Toggle cateringFood = base.transform.Find("DefaultToggles/DefaultCateringToggle").GetComponent<Toggle>();
		cateringFood.onValueChanged.AddListener(delegate(bool value)
		{
			GameSettingManager.CateringFoodSuppliers = value;
		});
		Toggle fuel = base.transform.Find("DefaultToggles/DefaultFuelToggle").GetComponent<Toggle>();
		fuel.onValueChanged.AddListener(delegate(bool value)
		{
			GameSettingManager.AviationFuelSuppliers = value;
		});
		// Setting isOn raises onValueChanged, which writes the same value back to
		// GameSettingManager, so loading changes no setting.
		this.onLoad = delegate()
		{
			foodBusiness.isOn = GameSettingManager.FoodFranchies;
			shopBusiness.isOn = GameSettingManager.ShopFranchies;
			airlines.isOn = GameSettingManager.Airlines;
			contractors.isOn = GameSettingManager.Contractors;
			deicingFluid.isOn = GameSettingManager.DeicingFluidSuppliers;
			banks.isOn = GameSettingManager.Banks;
			cateringFood.isOn = GameSettingManager.CateringFoodSuppliers;
			fuel.isOn = GameSettingManager.AviationFuelSuppliers;
		};
		// Runs before the ShowHidePanel(false) below, which calls TogglePanel on
		// InternetInteractionPanel.Instance.
		base.transform.Find("NewInternetInteractionPanel").GetComponent<InternetInteractionPanel>().Awake();
		this.ShowHidePanel(false);
	}
	public void ShowHidePanel(bool value)
	{
		this.canvas.enabled = value;
		this.IsDisplayed = value;
		Utils.AttemptEnableDisableGameObject(base.gameObject, value);
		// Showing refreshes the toggles and then the mod lists. Hiding clears the flag so the next
		// show can start a new refresh, and closes the internet panel.
		if (value)
		{
			this.onLoad();
			this.UpdateModLists();
			return;
		}
		this.modsUpdateInProgress = false;
		InternetInteractionPanel.Instance.TogglePanel(false);
	}
	private void HidePanel()
	{
		this.ShowHidePanel(false);
	}
	private void ResetPanel()
	{
		// Object.Destroy is deferred to the end of the frame, so childCount stays fixed during
		// these loops and every child is removed.
		for (int i = 0; i < this.nativeModsPanel.childCount; i++)
		{
			UnityEngine.Object.Destroy(this.nativeModsPanel.GetChild(i).gameObject);
		}
		for (int j = 0; j < this.workshopModsPanel.childCount; j++)
		{
			UnityEngine.Object.Destroy(this.workshopModsPanel.GetChild(j).gameObject);
		}
	}
	public void UpdatePanel()
	{
	}
	public void UpdateModLists()
	{
		// A second call while a refresh is running is dropped rather than queued.
		if (this.modsUpdateInProgress)
		{
			return;
		}
		this.modsUpdateInProgress = true;
		base.StartCoroutine(this.UpdateMods());
	}
	private IEnumerator UpdateMods()
	{
		InternetInteractionPanel.Instance.SetText("DOWNLOADING");
		Utils.AttemptEnableDisableGameObject(this.steamConnectionInfo, false);
		// Non-Steam or uninitialized Steam builds hide the Workshop side for the whole refresh.
		if (!SteamManager.Initialized || SteamManager.Instance.isNonSteamVersion)
		{
			Utils.AttemptEnableDisableGameObject(this.steamPanel, false);
		}
		this.ResetPanel();
		// Realtime waits keep running when Time.timeScale is zero.
		yield return new WaitForSecondsRealtime(0.5f);
		ModData[] allNativeMods = ModManager.GetAllNativeMods();
		for (int i = 0; i < allNativeMods.Length; i++)
		{
			UnityEngine.Object.Instantiate<GameObject>(this.nativeContainer, this.nativeModsPanel).GetComponent<NativeModContainer>().SetModContainer(allNativeMods[i]);
			// One container per frame spreads the instantiation cost; a list of 40 mods takes 40
			// frames.
			yield return null;
		}
		if (!SteamManager.Instance.isNonSteamVersion)
		{
			if (SteamManager.Initialized)
			{
				yield return new WaitForSecondsRealtime(0.5f);
				base.StopCoroutine("Timeout");
				this.callbackSuccess = false;
				// callbackSuccess is cleared before querying so a result from an earlier refresh
				// cannot end the new Timeout early.
				ModManager.QueryWorkshopItemList(1U, new Action<WorkshopItemListEventArgs>(this.OnItemsCallCompleted));
				base.StartCoroutine(this.Timeout(60));
			}
			else
			{
				// On a Steam build without a Steam connection, the connection notice is shown and
				// the refresh ends here.
				Utils.AttemptEnableDisableGameObject(this.steamConnectionInfo, true);
				InternetInteractionPanel.Instance.TogglePanel(false);
				this.modsUpdateInProgress = false;
			}
		}
		else
		{
			this.modsUpdateInProgress = false;
			InternetInteractionPanel.Instance.TogglePanel(false);
		}
		yield break;
	}
	private IEnumerator Timeout(int timeout)
	{
		int counter = 0;
		// Polls once per real second; with timeout 60 it gives up after about 60 seconds unless
		// callbackSuccess turns true between checks.
		while (counter < timeout && !this.callbackSuccess)
		{
			counter++;
			yield return new WaitForSecondsRealtime(1f);
		}
		if (!this.callbackSuccess)
		{
			Utils.AttemptEnableDisableGameObject(this.steamConnectionInfo, true);
			DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("main-menu.key.mod-steam-timed-out"), false, TextAlignmentOptions.Center);
		}
		// Runs on both success and timeout, so the flag is released either way.
		this.modsUpdateInProgress = false;
		InternetInteractionPanel.Instance.TogglePanel(false);
		yield break;
	}
	private void OnItemsCallCompleted(WorkshopItemListEventArgs callback)
	{
		// On error no containers are created and only a failure message appears.
		if (!callback.IsError)
		{
			List<WorkshopItem> items = callback.ItemList.Items;
			for (int i = 0; i < items.Count; i++)
			{
				WorkshopItem workshopItem = items[i];
				// Only subscribed items with a non-empty installed folder whose mod data can be
				// read get a container; all others are skipped silently.
				if (workshopItem.IsSubscribed)
				{
					ModManager.AttemptDownloadMod(workshopItem);
					ModData modData;
					if (!string.IsNullOrEmpty(workshopItem.InstalledLocalFolder) && ModManager.GetModData(workshopItem.InstalledLocalFolder, out modData))
					{
						// Finding any subscribed mod of type "Save" unlocks the TheExplorer
						// achievement.
						if (modData.modType == "Save")
						{
							SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.TheExplorer);
						}
						ModManager.WritePublishedIDToModData(modData, workshopItem.SteamNative.m_nPublishedFileId.m_PublishedFileId, workshopItem.InstalledLocalFolder);
						// Each container receives UpdateModLists and HidePanel so it can trigger a
						// refresh or close this panel itself.
						UnityEngine.Object.Instantiate<GameObject>(this.workshopContainer, this.workshopModsPanel).GetComponent<WorkshopModContainer>().SetModContainer(workshopItem, new Action(this.UpdateModLists), new Action(this.HidePanel), modData);
					}
				}
			}
		}
		else
		{
			DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("main-menu.key.mod-steam-failed"), false, TextAlignmentOptions.Center);
		}
		InternetInteractionPanel.Instance.TogglePanel(false);
		this.modsUpdateInProgress = false;
		// Set last, so Timeout sees success only after the list is built and the flags are
		// cleared.
		this.callbackSuccess = true;
	}
}
