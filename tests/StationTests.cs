/*
 * Covers the raft's stations and hand tools, starting each test from a saved raft. Part builds one
 * saved Info record, StartOn saves a map of those records for the logged-in owner and then creates
 * the room that loads it, and Near walks the player into a station's trigger, presses a button and
 * walks out again. The tests check what each station takes and gives, that taking a product ends
 * its run, that a replanted palm can't be cut, and how tools cut, light and wear out.
 */
using UnityEngine;
using Xunit;

public class StationTests : Harness
{
	internal static Info Part(string name, float z, bool on = false, float progress = 0, int hits = 0)
	{
		// Every part sits at (0, 0, z) with zero rotation; on, progress and hits are stored in
		// someBool, someFloat and someInt.
		return new Info { name = name, position = new[] { 0, 0, z }, rotation = new float[3], someBool = on, someFloat = progress, someInt = hits };
	}

	/// <summary>Starts the game on a raft the owner saved in an earlier session.</summary>
	internal static void StartOn(params Info[] parts)
	{
		// Order matters: the map can only be saved under AuthId after logging in, and the room
		// named MyRaft must be created after the save so that it loads these parts.
		Register();
		LogIn();
		Data map = new Data("MyRaft");
		map.builds.AddRange(parts);
		FirebaseManager.instance.SaveMap(FirebaseManager.instance.AuthId, map);
		// The short wait gives the raft time to load.
		Run("type RoomName MyRaft", "click Create", "wait 0.1");
	}

	static void Near(string station, string button = "ActionButton")
	{
		// Leaving the trigger afterwards means the next station's button is not shared with this
		// one.
		Run("trigger Player " + station, "click " + button, "untrigger Player " + station);
	}

	[Fact]
	public void EachStationTakesItsInputAndGivesItsProduct()
	{
		// PotatoTree and FishTrap start on with progress 1, so they are ready to give produce at
		// once.
		StartOn(Part("Sawmill", 0), Part("Mill", 0), Part("Stove", 0), Part("Filter", 0), Part("Cooking", 0), Part("PalmTree", 0),
			Part("PotatoTree", 0, true, 1), Part("FishTrap", 0, true, 1), Part("Chest", 0), Part("Torch", 0), Part("WaterWhell", 0));
		foreach (string item in new[] { "Log", "Seed", "Flour", "BobSea", "Fish" })
			Bag.TakeItem(item, item == "Seed" ? 2 : 1);
		foreach (string station in new[] { "Sawmill", "Mill", "Stove", "Filter", "PalmTree" })
			Near(station);
		Near("Cooking", "CookFishButton");
		foreach (string item in new[] { "Log", "Seed", "Flour", "BobSea", "Fish" })
			Assert.Equal(0, Bag.GetItemCount(item));
		// Eighty seconds let every run finish and the planted palm grow.
		Run("wait 80");
		Assert.True(Find("Palm").transform.localScale.x > 0);
		foreach (string station in new[] { "Sawmill", "Mill", "Stove", "Filter", "Cooking", "FishTrap", "PotatoTree" })
			Near(station);
		// The one log is sawn into 4 wood.
		Assert.Equal(4, Bag.GetItemCount("Wood"));
		Assert.Equal(1, Bag.GetItemCount("Flour"));
		Assert.Equal(1, Bag.GetItemCount("Bread"));
		Assert.Equal(1, Bag.GetItemCount("BobNormal"));
		Assert.Equal(1, Bag.GetItemCount("FishCooked"));
		// Ranges are used because the trap and the tree can yield more than one item.
		Assert.InRange(Bag.GetItemCount("Fish"), 1, 2);
		int potatoes = Bag.GetItemCount("Potato");
		Assert.InRange(potatoes, 1, 4);
		Near("PotatoTree");
		// Visiting the tree once more takes one potato back out of the bag.
		Assert.Equal(potatoes - 1, Bag.GetItemCount("Potato"));

		Run("trigger Player Chest", "click ActionButton");
		// Each press of the chest's button swaps the sprite between chestClose and chestOpen.
		Assert.Equal("chestClose", Get<UnityEngine.UI.Image>("ActionButton").sprite.name);
		Run("click ActionButton");
		Assert.Equal("chestOpen", Get<UnityEngine.UI.Image>("ActionButton").sprite.name);
		Run("trigger Player Torch");
		// The torch's fire shows only while the player is inside its trigger and goes out once the
		// player leaves.
		Assert.True(Find("Torch/Fire").activeSelf);
		Run("untrigger Player Torch", "trigger Player WaterWhell");
		Assert.False(Find("Torch/Fire").activeSelf);
		Assert.True(Find("WaterWhell/Wheel").activeSelf);
	}

	/// <summary>
	/// Taking the product out while the station's last step still runs: that run is over, so it neither shows the
	/// product again nor puts out the next run's fire.
	/// </summary>
	[Fact]
	public void TakingTheProductEndsTheStationsRun()
	{
		// Every station starts finished (on, progress 1), and Cooking also has one hit stored.
		StartOn(Part("Cooking", 0, true, 1, 1), Part("Filter", 0, true, 1), Part("FishTrap", 0, true, 1), Part("PotatoTree", 0, true, 1),
			Part("Sawmill", 0, true, 1));
		Bag.TakeItem("Fish", 1);
		Bag.TakeItem("BobSea", 1);
		Bag.TakeItem("Log", 1);
		foreach (string station in new[] { "Cooking", "Filter", "FishTrap", "PotatoTree", "Sawmill" })
			Near(station);
		Assert.False(Find("Cooking/Fire").activeSelf || Find("Filter/Fire").activeSelf);
		Near("Cooking", "CookFishButton");
		Near("Filter");
		Near("Sawmill");
		// After 30 seconds the new runs are still going: the finished runs did not stop them, and
		// the trap and the tree show no product again.
		Run("wait 30");
		Assert.True(Find("Cooking/Fire").activeSelf && Find("Filter/Fire").activeSelf && Find("Sawmill/Working").activeSelf);
		Assert.False(Find("FishTrap/Fish").activeSelf);
		Assert.Equal(Vector3.zero, Find("PotatoTree/Potato").transform.localScale);
	}

	/// <summary>
	/// A cut palm loses its tag, so the axe can't cut its replanted sapling (this palm stands where the axe's ray is low
	/// enough to reach it): the sapling grows on and no second palm drops.
	/// </summary>
	[Fact]
	public void ACutPalmsSaplingCannotBeCut()
	{
		Info palm = Part("PalmTree", 4, true, 1);
		palm.position[0] = 0.08f;
		StartOn(palm);
		// Twenty-six seconds let the saved palm grow enough to be cut.
		Run("wait 26");
		Bag.TakeItem("Axe3", 1);
		Bag.TakeItem("Seed", 1);
		// Equips the axe and swings it four times.
		Run("click QuickBar/Slot1/Item", "click ActionButton 4");
		Run("trigger Player PalmPosition/Palm", "wait 0.1");
		// Walking into the fallen palm picks it up, so nothing is left under PalmPosition.
		Assert.Equal(0, Find("PalmTree/PalmPosition").transform.childCount);
		// Replants the spot with the seed from the bag.
		Near("PalmTree");
		// After the sapling has grown, four more swings must fail, which the checks below confirm.
		Run("wait 230", "click QuickBar/Slot1/Item", "click ActionButton 4", "wait 26");
		Assert.True(Find("PalmTree/Palm").transform.localScale.x > 0);
		Assert.Equal(0, Find("PalmTree/PalmPosition").transform.childCount);
	}

	[Fact]
	public void ToolsCutPalmsLightTorchesAndWearOut()
	{
		StartOn(Part("PalmTree", 3, true, 1));
		Run("wait 26");
		Bag.TakeItem("Axe3", 1);
		Bag.TakeItem("Torch1", 1);
		Bag.TakeItem("Axe1", 1, 0.3f);
		Run("click QuickBar/Slot1/Item", "click ActionButton 4");
		// Four Axe3 swings drop a palm tagged PalmResources and shrink the tree to zero scale.
		Assert.Equal("PalmResources", Find("PalmPosition/Palm").tag);
		Assert.Equal(Vector3.zero, Find("PalmTree/Palm").transform.localScale);
		// The four swings take the axe down to 99.8.
		Assert.Equal(99.8f, Get<Item>("QuickBar/Slot1/Item").ItemDeterioration, 3);

		Run("click QuickBar/Slot2/Item", "click ActionButton");
		Assert.True(Find("Torch1_M").activeSelf);
		// Lighting the torch sets its ItemDeterioration to 80.
		Assert.Equal(80, Get<Item>("QuickBar/Slot2/Item").ItemDeterioration);
		Run("click ActionButton");
		// A second press puts the torch away and hides the action button.
		Assert.False(Find("Torch1_M").activeSelf || Find("ActionButton").activeSelf);

		Run("click QuickBar/Slot3/Item", "click ActionButton");
		Assert.True(Find("Axe1_M").activeSelf);
		Run("click ActionButton");
		Assert.False(Find("Axe1_M").activeSelf || Find("ActionButton").activeSelf);
		// Axe1 is given with an extra 0.3 argument, and after one use it is gone from the bag.
		Assert.Equal(0, Bag.GetItemCount("Axe1"));
	}
}
