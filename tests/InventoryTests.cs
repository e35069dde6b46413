/*
 * Checks the bag and the equipment slots. Tooltip use and drag equip or unequip clothes, moving
 * their defence and regeneration bonuses and showing or hiding the model. Slots swap items, and
 * dropped items come back as ItemBox pickups that keep their wear. Pickups stack by name, food and
 * water change stats, and the bag is saved per user and reloaded. Each test builds its starting
 * bag with Play and It entries placed in numbered slots.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests : Saved
{
	/// <summary>
	/// Includes inactive children, so an item in a hidden slot is still found; null means the slot
	/// holds no item.
	/// </summary>
	static Item In(string slot) => Find(slot).GetComponentInChildren<Item>(true);

	static string Defence => Get<Text>("DefenceText").text;

	[Fact]
	public void UseEquipsDragUnequipsAndSwapsAndADroppedBoxComesBackWithItsWear()
	{
		// Wear on the shirt in Slot5 is set to 40, so the dropped box and the item picked up again
		// can be checked to carry 40 instead of the 100 that It gives.
		Play(new InventoryData { db_items = { It("Hook1", 0), It("Wood", 1, 3), It("ManShirt", 5) } });
		In("Slot5").ItemDeterioration = 40;
		Run("click InventoryButton", "click Slot5/Item");
		Assert.Equal("Shirt", Get<Text>("TooltipName").text);
		Assert.True(Find("UseButton").activeInHierarchy);
		Run("click UseButton");
		Assert.Equal("ManShirt", In("Body Slot").ItemName);
		Assert.Equal("Defence: 2.0%", Defence);
		Assert.True(Find("Man/ManShirt").activeSelf);
		Assert.False(Find("TooltipPanel").activeSelf);
		// Dragging the equipped shirt to an empty bag slot unequips it, hides its model and drops
		// defence to zero.
		Run("drag Item#3 Slot6");
		Assert.Equal("ManShirt", In("Slot6").ItemName);
		Assert.Equal("Defence: 0.0%", Defence);
		Assert.False(Find("Man/ManShirt").activeSelf);
		Run("drag Slot1/Item Slot0");
		Assert.Equal("Wood", In("Slot0").ItemName);
		Assert.Equal("Hook1", In("Slot1").ItemName);
		Run("click Slot6/Item", "click DropButton");
		Assert.Equal(0, Bag.GetItemCount("ManShirt"));
		Assert.Equal("ManShirt", Find("ItemBox").tag);
		Assert.Equal(40, Get<Pickupble>("ItemBox").Deterioration);
		Run("trigger Player ItemBox", "wait 0.1");
		Assert.Equal(40, In("Slot2").ItemDeterioration);
		// Find throws once the box has been picked up, so the throw shows the box is gone from the
		// scene.
		Assert.Throws<System.ArgumentException>(() => Find("ItemBox"));
		// Dragging an item onto Sea drops it as an ItemBox tagged with the item's name.
		Run("drag Slot1/Item Sea");
		Assert.Equal("Hook1", Find("ItemBox").tag);
		Run("trigger Player ItemBox", "wait 0.1");
		Assert.Equal("Hook1", In("Slot1").ItemName);
	}

	[Fact]
	public void BagIsSavedPerUserAndLoadedOnTheNextSession()
	{
		StartGame();
		// Wood from a barrel is moved to Slot9 and its count noted; the next session must restore
		// that count in the same slot and the thirst value too.
		Run("wait 1", "trigger Player Barrel", "wait 10", "click InventoryButton", "drag Slot1/Item Slot9");
		int wood = Bag.GetItemCount("Wood");
		Run("quit");
		Restart();
		LogIn();
		Create();
		Assert.Equal(wood, In("Slot9").ItemCount);
		Assert.Equal("Hook1", In("Slot0").ItemName);
		Assert.Equal(0.95f, Stats.Thirst, 3);
		Run("quit");
		Restart();
		// A second account starts with no wood and one Hook1, so the saved bag belongs to the
		// first user only.
		Register("Other", "other@example.com");
		LogIn("other@example.com");
		Create();
		Assert.Equal(0, Bag.GetItemCount("Wood"));
		Assert.Equal(1, Bag.GetItemCount("Hook1"));
	}

	[Fact]
	public void ABagThatFailsToLoadIsNotSavedOverAsANewOne()
	{
		Play(new InventoryData { level = 3, db_items = { It("Wood", 5, 3), It("Axe1", 30), It("Leaves", 8, 4) } });
		Run("quit");
		InventoryData saved = FirebaseManager.instance.LoadInventory(FirebaseManager.instance.AuthId);
		Assert.Equal(3, saved.level);
		Assert.Equal(3, saved.db_items.Count);
	}

	[Fact]
	public void AfterARemovalMovesAndEquipsAreSavedToTheirOwnEntries()
	{
		Play(new InventoryData { db_items = { It("Wood", 5), It("Axe1", 6), It("ManShirt", 7) } });
		// The drop from Slot5 comes first, so the later move and equip must still update their own
		// saved entries after the list has shrunk.
		Run("click InventoryButton", "click Slot5/Item", "click DropButton", "drag Slot6/Item Slot9", "click Slot7/Item", "click UseButton");
		RestartAndCreate();
		Assert.Equal("Axe1", In("Slot9").ItemName);
		Assert.Equal("ManShirt", In("Body Slot").ItemName);
	}

	[Fact]
	public void EquipmentSwapsMoveTheBonusesAndWrongDropsAreRefused()
	{
		Play(new InventoryData { db_items = { It("ManShirt", 26), It("ManJacket", 5), It("ManCap", 6), It("Wood", 7, 2) } });
		Assert.Equal("Defence: 2.0%", Defence);
		// Dropping the jacket on the body slot swaps it with the shirt: defence goes from 2% to
		// 4%, regeneration becomes 0.05 and only the jacket model is shown.
		Run("click InventoryButton", "drag Slot5/Item Body Slot");
		Assert.Equal("ManJacket", In("Body Slot").ItemName);
		Assert.Equal("ManShirt", In("Slot5").ItemName);
		Assert.False(In("Slot5").IsEquiped);
		Assert.Equal("Defence: 4.0%", Defence);
		Assert.Equal(0.05f, Bag.HealthRegenerationValue, 3);
		Assert.True(Find("Man/ManJacket").activeSelf);
		Assert.False(Find("Man/ManShirt").activeSelf);
		// A cap dragged onto the legs slot is refused and stays in Slot6; dragging the body-slot
		// item onto the wood in Slot7 is refused too, so the jacket stays equipped with its icon
		// hidden.
		Run("drag Slot6/Item Legs Slot", "drag Item#4 Slot7");
		Assert.Equal("ManCap", In("Slot6").ItemName);
		Assert.Null(In("Legs Slot"));
		Assert.Equal("ManJacket", In("Body Slot").ItemName);
		Assert.False(Get<Image>("Body Slot/Item/Icon").enabled);
		Assert.Equal("Defence: 4.0%", Defence);
		Run("drag Item#4 Slot5");
		Assert.Equal("ManShirt", In("Body Slot").ItemName);
		Assert.Equal("Defence: 2.0%", Defence);
		Assert.Equal(0, Bag.HealthRegenerationValue);
		Run("drag Item#4 Slot6", "drag Item#4 Body Slot", "drag Slot7/Item Slot0", "drag Slot0/Item Head Slot");
		Assert.Equal("ManShirt", In("Body Slot").ItemName);
		Assert.Equal("ManCap", In("Slot6").ItemName);
		Assert.Equal("Defence: 2.0%", Defence);
		// After the last drags the shirt is still equipped and the cap is in Slot6, and the wood
		// is still a stack of 2 after a refused drop on the head slot.
		Assert.Equal(2, In("Slot0").ItemCount);
	}

	[Fact]
	public void TooltipUseKeepsAndDropTakesOffTheBonusesOfAPieceDraggedOnItsSlot()
	{
		Play(new InventoryData { db_items = { It("ManShirt", 5), It("ManCap", 6) } });
		// Dragging the shirt onto its slot while its tooltip is open and then pressing UseButton
		// applies its bonus once, leaving defence at 2%.
		Run("click InventoryButton", "click Slot5/Item", "drag Slot5/Item Body Slot", "click UseButton");
		Assert.Equal("Defence: 2.0%", Defence);
		Assert.True(Find("Man/ManShirt").activeSelf);
		// Dropping the cap after dragging it onto the head slot leaves defence at 2% and hides the
		// cap model.
		Run("click Slot6/Item", "drag Slot6/Item Head Slot", "click DropButton");
		Assert.Equal("Defence: 2.0%", Defence);
		Assert.False(Find("Man/ManCap").activeSelf);
	}

	[Fact]
	public void PickupsMergeIntoTheStackOfTheirNameButToolsNeverStack()
	{
		// Tools never stack: the second Axe1 takes a new slot with its own wear of 50 while the
		// first keeps 100, but wood merges into Slot12, going from 3 to 5.
		Play(new InventoryData { db_items = { It("Axe1", 0), It("Wood", 12, 3) } });
		ItemTests.Spawn("Wood");
		Run("trigger Player Wood");
		Assert.Equal(4, In("Slot12").ItemCount);
		Get<Abserb>("Player").SpawnItem("Wood", Vector3.zero, 0);
		Run("trigger Player ItemBox", "wait 0.1");
		Get<Abserb>("Player").SpawnItem("Axe1", Vector3.zero, 50);
		Run("trigger Player ItemBox");
		Assert.Equal(5, In("Slot12").ItemCount);
		Assert.Equal(100, In("Slot0").ItemDeterioration);
		Assert.Equal(50, In("Slot1").ItemDeterioration);
		Assert.Equal("Axe1", In("Slot1").ItemName);
	}

	[Fact]
	public void BottleFillsFromTheSeaDrinkingAndEatingRaiseStatsAndGiveTheBottleBack()
	{
		Play(new InventoryData { thirst = 0.5f, hungry = 0.5f, db_items = { It("Bob", 5), It("Bread", 6) } });
		// Using the bottle and then ActionButton fills it from the sea, turning one Bob into one
		// BobSea.
		Run("click InventoryButton", "click Slot5/Item", "click UseButton", "click ActionButton");
		Assert.Equal(0, Bag.Bob);
		Assert.Equal(1, Bag.BobSea);
		Run("drag Slot0/Item Slot7", "click Slot7/Item", "click UseButton");
		Assert.True(Find("ActionButton").activeSelf);
		Assert.Equal("eating_sprite", Get<Image>("ActionButton").sprite.name);
		Run("click ActionButton");
		// Drinking moves Thirst from 0.5 to 0.4 and gives the empty Bob back; eating Bread moves
		// Hungry from 0.5 to 0.85 and uses it up.
		Assert.Equal(0.4f, Stats.Thirst, 2);
		Assert.Equal(0, Bag.BobSea);
		Assert.Equal(1, Bag.Bob);
		Assert.False(Find("ActionButton").activeSelf);
		Run("click Slot6/Item", "click UseButton", "click ActionButton");
		Assert.Equal(0.85f, Stats.Hungry, 2);
		Assert.Equal(0, Bag.GetItemCount("Bread"));
	}
}
