/*
 * Handles the local player's trigger contacts. Objects on layer 10 are picked up into the
 * inventory once each, and layer 16 toggles an interaction button. Each pickup grants items by
 * tag, then asks the master client through an RPC to network-destroy the object. Item boxes are
 * spawned the same way. Barrels run on a counter that sends one pickup per cycle to an ad.
 * Rewarded ads and a purchase add fixed resource packs through result callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class Abserb : Photon.PunBehaviour {
	Inventory inventory;
	/// <summary>
	/// Holds objects already picked up while they still touch the trigger, so repeated enter events
	/// cannot grant them twice until exit removes them.
	/// </summary>
	List<GameObject> collideGO = new List<GameObject>();
	int rewardItemId;
	int barrelCount;

	void Start() {
		inventory = GetComponentInChildren<Inventory>();
	}

	void OnTriggerEnter(Collider other) {
		// Get object on the item
		if(photonView == null || !photonView.isMine || other.tag == "Hook") return;
		if(other.gameObject.layer == 10 && !collideGO.Contains(other.gameObject)) {
			collideGO.Add(other.gameObject);
			PickupItem(other.gameObject);
		} else if(other.gameObject.layer == 16) {
			inventory.ActivateButton(other.tag, other.transform, true, null);
		}
	}

	void OnTriggerExit(Collider other) {
		if(photonView == null || !photonView.isMine) return;
		// Leave item
		if(other.gameObject.layer == 10) {
			// Decrementing after RemoveAt keeps the index on the element that slid into the
			// removed slot. Destroyed objects compare equal to null and are pruned in the same
			// pass.
			for(int a = 0; a < collideGO.Count; a++) {
				// Await null object and find needed
				if(collideGO[a] == null || collideGO[a].Equals(other.gameObject)) collideGO.RemoveAt(a--);
			}
		}
		// Leave interactionBack
		if(other.gameObject.layer == 16)
			inventory.ActivateButton(other.tag, other.transform, false, null);
	}

	void PickupItem(GameObject gObject) {
		switch(gObject.tag) {
			case "Barrel":
				// barrelCount values 0, 1 and 2 give loot and 3 shows the ad. Values 4 and 5 give
				// loot, and 6 resets to 0 before looting, so the increment restarts the cycle at
				// 1.
				if(barrelCount == 3) {
					ShowAdVideo();
				} else {
				    if (barrelCount >= 6) barrelCount = 0;
					BarrelLoot(1);
				}
				barrelCount++;
				break;
			case "PalmResources":
				// Integer Random.Range excludes its upper bound, so this gives 4 to 11 leaves and
				// 1 to 2 logs, and the Exp bonus is always 1.
				int leaf = Random.Range(4,12);
				inventory.TakeItem("Leaves", leaf);
				MessageArray.message.Add(Localization.GetText("Leaves") + " +" + leaf);
				int log = Random.Range(1,3);
				inventory.TakeItem("Log", log);
				MessageArray.message.Add(Localization.GetText("Log") + " +" + log);
				inventory.Exp += Random.Range(1, 2);
				break;
			default:
				// Items carrying Pickupble pass their deterioration along and add no message or
				// Exp.
				if(gObject.GetComponent<Pickupble>() != null) {
					inventory.TakeItem(gObject.tag, 1, gObject.GetComponent<Pickupble>().Deterioration);
				} else {
					inventory.TakeItem(gObject.tag, 1);
					MessageArray.message.Add(Localization.GetText(gObject.tag) + " +1");
					inventory.Exp += 0.1f;
				}
				break;
		}
		// Get PhotonView and destroy
		PhotonView itemView = gObject.GetComponent<PhotonView>();
		if(itemView != null) {
			// Only the master client destroys the network object; the items were already granted
			// locally.
			photonView.RPC("RpcDestroyItem", PhotonTargets.MasterClient, itemView.viewID);
		}
	}

	void BarrelLoot(int reward) {
		// rnd is 1 to 3 and rnd1 is 1 to 2. With reward 2, rnd 2 and rnd1 1, this gives Wood 4,
		// Scrap 2, Log 4 and Seed 2, and Exp stays 0.5.
		int rnd = Random.Range(1,4);
		inventory.TakeItem("Wood", rnd*reward);
		MessageArray.message.Add(Localization.GetText("Wood") + " +" + rnd*reward);

		int rnd1 = Random.Range(1,3);
		inventory.TakeItem("Scrap", rnd1*reward);
		MessageArray.message.Add(Localization.GetText("Scrap") + " +" + rnd1*reward);

		inventory.TakeItem("Log", (rnd1+1)*reward);
		MessageArray.message.Add(Localization.GetText("Log") + " +" + (rnd1+1)*reward);
		inventory.Exp += 0.5f;
		if(rnd == 2) {
			inventory.TakeItem("Seed", reward);
			MessageArray.message.Add(Localization.GetText("Seed") + " +" + reward);
		} else if(rnd == 3) {
			inventory.TakeItem("Potato", reward);
			MessageArray.message.Add(Localization.GetText("Potato") + " +" + reward);
		}
	}

	[PunRPC]
	void RpcDestroyItem(int viewID) {
		PhotonView itemView = PhotonView.Find(viewID);
		if(itemView != null && itemView.gameObject.layer == 10)
			PhotonNetwork.Destroy(itemView.gameObject);
	}

	public void SpawnItem(string _name, Vector3 _pos, float deterioration) {
		photonView.RPC("RpcSpawnItem", PhotonTargets.MasterClient, _name, _pos, deterioration);
	}

	[PunRPC]
	void RpcSpawnItem(string _name, Vector3 _pos, float deterioration) {
		// Runs on the master client, and the spawned box carries the item's identity in its tag.
		GameObject _itemBox = PhotonNetwork.Instantiate("Prefabs/Items/ItemBox", _pos, Quaternion.identity, 0);
		_itemBox.GetComponent<Pickupble>().Deterioration = deterioration;
		_itemBox.tag = _name;
	}

	public void RewardResources(int id) {
		if(Advertisement.IsReady("rewardedVideo")) {
			// Stored for the callback, which grants nothing for unknown ids and clears the id only
			// after a finished view.
			rewardItemId = id;
			ShowOptions options = new ShowOptions() {resultCallback = HandleShowResult};
			Advertisement.Show("rewardedVideo", options);
		}
	}

	void HandleShowResult(ShowResult result) {
		switch(result) {
			case ShowResult.Finished:
				switch(rewardItemId) {
					case 1: inventory.TakeItem("Leaves", 15); break;
					case 2: inventory.TakeItem("Scrap", 10); break;
					case 3: inventory.TakeItem("Wood", 10); break;
					case 4: inventory.TakeItem("Log", 10); break;
					case 5: inventory.TakeItem("Rope", 5); break;
					case 6: inventory.TakeItem("Seed", 1); break;
				}
				rewardItemId = 0;
				break;
			case ShowResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;
			case ShowResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
		}
	}

	public void BuyResources() {
		IAPManager.instance.BuyConsumable(1, AddResourcesPack);
	}

	void AddResourcesPack() {
		inventory.TakeItem("Leaves", 999);
		inventory.TakeItem("Scrap", 450);
		inventory.TakeItem("Wood", 700);
		inventory.TakeItem("Log", 500);
		inventory.TakeItem("Rope", 300);
	}

	void ShowAdVideo() {
    	if(Advertisement.IsReady("video")) {
			ShowOptions options = new ShowOptions() { resultCallback = HandleVideoResult };
			Advertisement.Show("video", options);
		} else {
			// Without a ready ad the barrel still yields normal loot.
			BarrelLoot(1);
		}
	}

	void HandleVideoResult(ShowResult result) {
		switch(result) {
			case ShowResult.Finished:
				// A fully watched ad doubles every barrel amount except Exp.
				BarrelLoot(2);
				break;
			case ShowResult.Skipped:
			case ShowResult.Failed:
				BarrelLoot(1);
				break;
		}
	}
}
