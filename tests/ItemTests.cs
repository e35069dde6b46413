/*
 * Checks pickups and the experience bar. Drifting items, palm resources and barrels add resources
 * and experience, and every fourth barrel doubles its loot. A full bar raises the level and
 * unlocks crafts. Wear and count show on an item, and an item at zero is removed from the bag and
 * the save. Each reward button gives its resource.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ItemTests : Saved
{
	/// <summary>A drifting item as GameManager spawns it.</summary>
	public static GameObject Spawn(string name) => PhotonNetwork.Instantiate("Prefabs/Items/" + name, new Vector3(3, -0.5f, 3), Quaternion.identity, 0);

	/// <summary>
	/// Counts live objects by name, since instantiated copies carry the (Clone) suffix.
	/// </summary>
	static int Live(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");

	[Fact]
	public void DriftingItemsPalmsAndBarrelsFillTheBagAndEveryFourthBarrelsAdDoublesItsLoot()
	{
		StartGame();
		Run("wait 1");
		// Barrels are spawned until at least four exist, so the fourth pickup is one whose loot is
		// doubled.
		while (Live("Barrel") < 4)
			Spawn("Barrel");
		for (int i = 1; i <= 3; i++)
		{
			Run("trigger Player Barrel");
			Assert.Equal(i, Bag.GetItemCount("Scrap"));
			Assert.Equal(2 * i, Bag.GetItemCount("Log"));
		}
		// Each barrel gives 1 Scrap and 2 Log and the fourth gives double, 2 and 4, so the totals
		// reach 5 and 10 and the message reads Log +4.
		Run("trigger Player Barrel");
		Assert.Equal(5, Bag.GetItemCount("Scrap"));
		Assert.Equal(10, Bag.GetItemCount("Log"));
		Assert.Contains("Log +4", MessageArray.message);
		Assert.Equal(0, Live("Barrel"));
		int wood = Bag.GetItemCount("Wood");
		Spawn("Wood");
		Spawn("PalmResources");
		Run("trigger Player Wood", "trigger Player PalmResources");
		Assert.Equal(wood + 1, Bag.GetItemCount("Wood"));
		Assert.Contains("Wood +1", MessageArray.message);
		Assert.InRange(Bag.GetItemCount("Leaves"), 4, 11);
		Assert.Contains("Leaves +" + Bag.GetItemCount("Leaves"), MessageArray.message);
		Assert.InRange(Bag.GetItemCount("Log"), 11, 12);
		// An experience of 3.1 shows as a fill of 0.031, a bar of 100 points.
		Assert.Equal(3.1f, Bag.Exp, 3);
		Assert.Equal(0.031f, Get<Image>("ExperienceLevel").fillAmount, 3);
		Assert.Equal(MessageArray.message[0], Get<Text>("MessageText").text);
	}

	[Fact]
	public void AFullBarAddsOneLevelDropsTheRestAndUnlocksCrafts()
	{
		// An experience of 99.8 at level 3 is short of a full bar; the barrel fills it, the level
		// becomes 4 and the extra points are dropped, so experience reads 0.
		Play(new InventoryData { level = 3, experience = 99.8f });
		Assert.Equal("3 lvl", Get<Text>("LevelText").text);
		Assert.True(Find("ToolsContainer/CraftItem/Lock#2").activeSelf);
		Spawn("Barrel");
		Run("trigger Player Barrel");
		Assert.Equal(4, Bag.Level);
		Assert.Equal(0, Bag.Exp);
		Assert.Equal("4 lvl", Get<Text>("LevelText").text);
		Assert.Equal(0, Get<Image>("ExperienceLevel").fillAmount);
		Assert.False(Find("ToolsContainer/CraftItem/Lock#2").activeSelf);
	}

	[Fact]
	public void WearShowsInBandsAndNoWearOrNoCountRemovesTheItemFromBagAndSave()
	{
		Play(new InventoryData { db_items = { It("Axe1", 0), It("Wood", 1, 3), It("Hook1", 2) } });
		Item axe = Get<Item>("Slot0/Item");
		Image wear = Get<Image>("Slot0/Item/Wear");
		axe.ItemDeterioration = 35;
		// Wear maps straight to the fill, 35 to 0.35; the colour is (1, 0.63, 0) at 35 and (1, 0,
		// 0) at 19, both with alpha 0.2.
		Assert.Equal(0.35f, wear.fillAmount, 3);
		Assert.Equal(new Color(1, 0.63f, 0, 0.2f), wear.color);
		axe.ItemDeterioration = 19;
		Assert.Equal(new Color(1, 0, 0, 0.2f), wear.color);
		Get<Item>("Slot1/Item").ItemCount = 2;
		Assert.Equal("2", Get<Text>("Slot1/Item/Count").text);
		axe.ItemDeterioration = 0;
		Get<Item>("Slot1/Item").ItemCount = 0;
		Run("wait 0.1");
		// Setting wear or count to zero empties both slots after a short wait, and after quitting
		// only the Hook1 entry, in slot 2, stays in the save.
		Assert.Equal(0, Find("Slot0").transform.childCount + Find("Slot1").transform.childCount);
		Assert.Equal(0, Bag.GetItemCount("Wood") + Bag.GetItemCount("Axe1"));
		Run("quit");
		ItemData hook = FirebaseManager.instance.LoadInventory(FirebaseManager.instance.AuthId).db_items.Single();
		Assert.Equal(2, hook.slot_id);
	}

	[Fact]
	public void EachRewardAdGivesItsResource()
	{
		StartGame();
		string[] names = { "Leaves", "Scrap", "Wood", "Log", "Rope", "Seed" };
		Run("click RewardButton");
		foreach (string n in names)
			Run("click Reward" + n + "Button");
		Assert.Equal(new[] { 15, 10, 10, 10, 5, 1 }, names.Select(Bag.GetItemCount));
	}
}
