/*
 * Builds the crafting menu from the inventory's item list and turns clicks into crafts. A click
 * records the chosen index. Craft then either spends materials and adds the item after a crafting
 * delay, or shows a rewarded ad whose reward adds the clicked item for free, trying Google Mobile
 * Ads first and Unity Ads second. A paid path buys the item through the purchase manager. While a
 * craft timer runs, clicks and crafts are ignored and the close button is disabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;
using EventTriggerType = UnityEngine.EventSystems.EventTriggerType;
using Entry = UnityEngine.EventSystems.EventTrigger.Entry;
using EventTrigger = UnityEngine.EventSystems.EventTrigger;

public class Crafting : MonoBehaviour 
{
	[SerializeField] private string			appIDAndroid;
	[SerializeField] private string			rewardedIdAndroid;

	[SerializeField] private string			appIDIos;
	[SerializeField] private string			rewardedIdIos;

	private string 							appID;
	private string 							rewardedID;

	/// <summary>
	/// The single shared rewarded-ad object. Its handlers are added in Start and removed in
	/// OnDestroy, so a destroyed menu receives no callbacks.
	/// </summary>
	private RewardBasedVideoAd 				rewardView;

	[SerializeField] private Tooltip 		tooltip;
	[SerializeField] private Inventory		inventory;
	private List<ItemPreview> 				crafts = new List<ItemPreview> ();

	[SerializeField] private GameObject 	craftPrefab;
	[SerializeField] private Transform 		componentContainer;
	[SerializeField] private Transform 		toolsContainer;
	[SerializeField] private Transform 		buildContainer;
	[SerializeField] private Transform 		equipmentContainer;
	[SerializeField] private Button			closeButton;

	/// <summary>
	/// Index of the last click, used by the ad rewards.
	/// </summary>
	private int 							craftID;
	/// <summary>
	/// Index used by material crafting and purchases. Both indexes point into crafts and are only
	/// valid while crafts is as UpdateInfo left it.
	/// </summary>
	private int 							currentCraftID;
	private bool							imWaiting = false;
	private int 							characterTypeID;

	private void Start ()
	{
		// Both ids are taken from the Android fields.
		appID = appIDAndroid;
		rewardedID = rewardedIdAndroid;
		// The hero skin id: it filters equipment by character type, and 0 selects the female
		// icons.
		characterTypeID = PhotonManager.instance.HeroSkin;

		MobileAds.Initialize (appID);
		rewardView = RewardBasedVideoAd.Instance;

		rewardView.OnAdFailedToLoad += HandlerOnAdFailedToLoad;
		rewardView.OnAdLoaded += HandlerOnAdLoaded;
		rewardView.OnAdRewarded += HandlerOnAdRewarded;

		LoadReward ();
	}

	private void OnDestroy()
	{
		rewardView.OnAdFailedToLoad -= HandlerOnAdFailedToLoad;
		rewardView.OnAdLoaded -= HandlerOnAdLoaded;
		rewardView.OnAdRewarded -= HandlerOnAdRewarded;
	}

	public void UpdateInfo()
	{
		crafts = inventory.GetListObjects;

		// Destroy is deferred to the end of the frame, so childCount stays fixed and these loops
		// visit every old entry.
		for (int i = 0; i < componentContainer.childCount; i++) 
		{
			Destroy (componentContainer.GetChild (i).gameObject);
		}

		for (int i = 0; i < toolsContainer.childCount; i++) 
		{
			Destroy (toolsContainer.GetChild (i).gameObject);
		}

		for (int i = 0; i < buildContainer.childCount; i++) 
		{
			Destroy (buildContainer.GetChild (i).gameObject);
		}

		for (int i = 0; i < equipmentContainer.childCount; i++) 
		{
			Destroy (equipmentContainer.GetChild (i).gameObject);
		}

		for (int i = 0; i < crafts.Count; i++) 
		{
			// Equipment is shown only for the player's character type or for Unisex.
			if(crafts [i].itemClass == ItemClass.Equipment && (int)crafts [i].characterType != characterTypeID && crafts[i].characterType != CharacterType.Unisex)
			{
				continue;
			}
			
			// Only items marked craftable or paid get a button, placed in the container for their
			// class.
			if (crafts [i].isCraft || crafts [i].isPaid) 
			{
				GameObject obj = Instantiate (craftPrefab, new Vector3 (0f, 0f, 0f), Quaternion.identity);
				switch (crafts [i].itemClass) 
				{
				case ItemClass.Components:
					obj.transform.SetParent (componentContainer.transform, false);
					break;
				case ItemClass.Tools:
					obj.transform.SetParent (toolsContainer.transform, false);
					break;
				case ItemClass.Build:
					obj.transform.SetParent (buildContainer.transform, false);
					break;
				case ItemClass.Equipment:
					obj.transform.SetParent (equipmentContainer.transform, false);
					break;
				}

				// In the prefab, child 0 is the icon with the click trigger, child 1 the name, and
				// child 2 a level badge whose first child is its text.
				obj.transform.localPosition = new Vector3 (0f, 0f, 0f);

				if(characterTypeID == 0 && crafts [i].needWomanTexture)
				{
					obj.transform.GetChild (0).GetComponent<Image> ().sprite = crafts [i].itemIconWoman;
				}
				else
				{
					obj.transform.GetChild (0).GetComponent<Image> ().sprite = crafts [i].itemIcon;
				}

				obj.transform.GetChild (1).GetComponent<Text> ().text = Localization.GetText(crafts [i].itemName);

				// The badge appears only for items above both the player's level and level 3. For
				// example, a level 5 item for a level 2 player shows "5lvl", while a level 3 item
				// never shows a badge.
				if (crafts[i].itemLevel > inventory.Level && crafts[i].itemLevel > 3)
				{
					obj.transform.GetChild (2).GetChild(0).GetComponent<Text> ().text = crafts [i].itemLevel + "lvl";
					obj.transform.GetChild (2).gameObject.SetActive (true);
				}

				// The loop index is copied so each button's lambda keeps its own value instead of
				// the last one.
				int buttonId = i;
				Entry entry = new Entry ();

				entry.eventID = EventTriggerType.PointerClick;
				entry.callback.AddListener ((eventData) => 
				{
					CraftClicked (buttonId);
				});

				obj.transform.GetChild (0).GetComponent<EventTrigger> ().triggers.Add (entry);
			}
		}
	}

	private void LoadReward()
	{
		// A new ad is requested only when none is ready.
		if (!rewardView.IsLoaded ()) 
		{
			AdRequest request = new AdRequest.Builder().Build ();
			rewardView.LoadAd (request, rewardedID);
		}
	}

	public void CraftClicked(int id)
	{
		// Clicks are ignored while a craft timer runs, so the index the timer will use cannot
		// change.
		if (imWaiting) 
		{
			return;
		}

		tooltip.ShowCraft (crafts [id], false);
		craftID = id;

		if (!imWaiting) 
		{
			currentCraftID = id;
		}
	}

	public void CraftPaid()
	{
		IAPManager.instance.BuyConsumable (0, PaidAdd);
	}

	private void PaidAdd()
	{
		inventory.AddItem (crafts [currentCraftID], 0f);
	}

	public void Craft(bool isRewarded)
	{
		if (imWaiting) 
		{
			return;
		}

		if (isRewarded) 
		{
			// A ready Google ad is shown. Otherwise Unity's rewarded video is tried and a new
			// Google ad is requested; if neither is ready, nothing is granted.
			if (rewardView.IsLoaded ()) 
			{
				rewardView.Show ();
			} 
			else
			{
				if (Advertisement.IsReady ("rewardedVideo")) 
				{
					var options = new ShowOptions { resultCallback = HandleShowResult };
					Advertisement.Show ("rewardedVideo", options);
				}

				LoadReward ();
			}
		} 

		else 
		{
			// All six materials are checked before any is taken, so one shortfall aborts the craft
			// without partial spending.
			if (inventory.Leaves < crafts [currentCraftID].leavesCount)
				return;
			if (inventory.Ropes < crafts [currentCraftID].ropesCount)
				return;
			if (inventory.Scraps < crafts [currentCraftID].scrapCount)
				return;
			if (inventory.Woods < crafts [currentCraftID].woodCount)
				return;
			if (inventory.Logs < crafts [currentCraftID].logCount)
				return;
			if (inventory.Skins < crafts[currentCraftID].skinCount)
				return;

			inventory.Leaves -= crafts [currentCraftID].leavesCount;
			inventory.Ropes -= crafts [currentCraftID].ropesCount;
			inventory.Scraps -= crafts [currentCraftID].scrapCount;
			inventory.Woods -= crafts [currentCraftID].woodCount;
			inventory.Logs -= crafts [currentCraftID].logCount;
			inventory.Skins -= crafts [currentCraftID].skinCount;
			// Integer Random.Range excludes the top value, so this grants 3 to 5 experience.
			inventory.Exp += UnityEngine.Random.Range(3, 6);

			// The item is added after the recipe's crafting time. currentCraftID is read at that
			// point, and it is still the same index because clicks are blocked meanwhile.
			Wait (crafts [currentCraftID].craftingTime, () => 
			{
				inventory.AddItem (crafts [currentCraftID], 0f);
			});
			tooltip.ShowCraft (crafts [currentCraftID], true);
		}
	}

	private void Wait(float seconds, Action action)
	{
		StartCoroutine (_wait (seconds, action));
	}

	private IEnumerator _wait(float time, Action callback)
	{
		// The lock is set before the delay and cleared only after the item is added.
		imWaiting = true;
		closeButton.interactable = false;
		yield return new WaitForSeconds (time);
		callback ();
		imWaiting = false;
		closeButton.interactable = true;
	}

	private void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		// Only a finished Unity ad grants the clicked item and 1 or 2 experience; a skipped or
		// failed ad only logs.
		case ShowResult.Finished:
		{
			if (inventory != null) 
			{
				inventory.AddItem (crafts [craftID], 0f);
				inventory.Exp += UnityEngine.Random.Range (1, 3);
			}
			break;
		}
		case ShowResult.Skipped:
		{
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		}
		case ShowResult.Failed:
		{
			Debug.LogError ("The ad failed to be shown.");
			break;
		}
		}
	}

	private void HandlerOnAdLoaded (object sender, EventArgs args)
	{
		Debug.Log ("ad loaded");
	}

	private void HandlerOnAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log ("Filed Loading Ad : " + args.Message);
	}

	/// <summary>
	/// Google's reward grants the same as a finished Unity ad.
	/// </summary>
	private void HandlerOnAdRewarded (object sender, Reward args) 
	{
		if (inventory != null)
		{
			inventory.AddItem (crafts [craftID], 0f);
			inventory.Exp += UnityEngine.Random.Range (1, 3);
		}
	}
}
