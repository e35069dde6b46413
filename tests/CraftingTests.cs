/*
 * Checks crafting from the panel: a craft takes its resources, shows a progress state and gives
 * the item only once its time has passed. Too few of one resource crafts nothing, and an ad reward
 * crafts without any resources. The lists follow the chosen skin and the player's level. Most
 * tests start from a saved inventory built with Play and It from Saved.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class CraftingTests : Saved
{
	/// <summary>
	/// Clicks the second Icon in ComponentsContainer, which the tooltip assertion shows to be the
	/// empty bottle.
	/// </summary>
	const string Bottle = "click ComponentsContainer/CraftItem/Icon#2";

	/// <summary>
	/// Reads the sprite names of all images named Icon in a container, inactive ones included, in
	/// child order.
	/// </summary>
	static string[] Listed(string container) =>
		Find(container).GetComponentsInChildren<Image>(true).Where(i => i.name == "Icon").Select(i => i.sprite.name).ToArray();

	[Fact]
	public void CraftTakesItsResourcesAndGivesTheItemAfterItsTime()
	{
		StartGame();
		Run("click RewardButton", "click RewardScrapButton", "click RewardCloseButton", "click CraftingButton", Bottle);
		Assert.Equal("Empty bottle", Get<Text>("TooltipName").text);
		// The scrap reward gives 10 and a bottle needs 2, so the first craft leaves 8 and the
		// second leaves 6.
		Assert.Equal("10/2", Get<Text>("NeedScrapText").text);
		Run("click CraftButton");
		Assert.Equal(8, Bag.Scraps);
		Assert.True(Find("CraftingText").activeSelf);
		Assert.False(Get<Button>("CraftCloseButton").interactable);
		Assert.InRange(Bag.Exp, 3, 5);
		// Nothing is given at 2.9, so the bottle arrives only after the craft time; after the
		// second craft and 3.1 more seconds there are two.
		Run("wait 2.9");
		Assert.Equal(0, Bag.Bob);
		Run("wait 0.2", Bottle, "click CraftButton", "wait 3.1");
		Assert.Equal(2, Bag.Bob);
		Assert.Equal(6, Bag.Scraps);
		Assert.True(Get<Button>("CraftCloseButton").interactable);
	}

	[Fact]
	public void PanelListsCraftsByClassForTheSkinWithLevelLocks()
	{
		Register();
		LogIn();
		Run("click Woman");
		Create();
		Assert.Equal(new[] { "Rope", "Bob", "Bullets" }, Listed("ComponentsContainer"));
		string[] clothes = Listed("EquipmentContainer");
		Assert.Contains("WomanTop", clothes);
		Assert.Contains("BandanaWoman", clothes);
		Assert.DoesNotContain("ManShirt", clothes);
		Assert.Equal(12, clothes.Length);
		Assert.Equal("Axe1", Listed("ToolsContainer")[0]);
		Assert.False(Find("ToolsContainer/CraftItem/Lock#1").activeSelf);
		Assert.Equal("4lvl", Get<Text>("ToolsContainer/CraftItem/Lock/LockText#2").text);
	}

	[Fact]
	public void TooFewOfOneResourceCraftsNothingAndTakesNothing()
	{
		Play(new InventoryData { db_items = { It("Leaves", 1, 8), It("Rope", 2, 1) } });
		Run("click CraftingButton", "click EquipmentContainer/CraftItem/Icon", "click CraftButton", "wait 6");
		Assert.Equal(8, Bag.Leaves);
		Assert.Equal(1, Bag.Ropes);
		Assert.Equal(0, Bag.GetItemCount("ManShirt"));
		Assert.Equal(0, Bag.Exp);
		Assert.True(Find("CraftButton").activeSelf);
		Assert.False(Find("CraftingText").activeSelf);
	}

	[Fact]
	public void ARewardedStackLeavesTheCraftedCountAsItWas()
	{
		Play(new InventoryData { db_items = { It("Leaves", 1, 3) } });
		// Crafting a rope after the five rewarded ropes are dropped must give exactly one rope,
		// not a count added to the old stack.
		Run("click RewardButton", "click RewardRopeButton", "click RewardCloseButton", "click InventoryButton", "drag Slot0/Item Slot5", "click Slot5/Item", "click DropButton 5");
		Assert.Equal(0, Bag.Ropes);
		Run("click InventoryCloseButton", "wait 0.5", "click CraftingButton", "click ComponentsContainer/CraftItem/Icon", "click CraftButton", "wait 2.1");
		Assert.Equal(1, Bag.Ropes);
	}

	[Fact]
	public void RewardedCraftGivesTheItemForAnAdWithoutResources()
	{
		StartGame();
		Run("click CraftingButton", Bottle, "click CraftRewardButton");
		Assert.Equal(1, Bag.Bob);
		Assert.InRange(Bag.Exp, 1, 2);
		Run("click CraftRewardButton");
		Assert.Equal(2, Bag.Bob);
		Assert.Equal(0, Bag.Scraps);
	}
}
