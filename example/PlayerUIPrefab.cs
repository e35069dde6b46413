/*
 * Lays out the canvas under the player with every panel, button and text the UI scripts use, then
 * passes them to Inventory, Crafting, Tooltip, ChatView, MessageArray, PlayerStats and PlayerUI by
 * field name through Set. Each Btn call names the component and method its click reaches, with an
 * argument where one is given, and On binds a further target and method to an existing button.
 * Make also fills the static ActionButton, CatchButton and HookPower, which PlayerPrefab reads
 * only after this returns. Panels are switched off once their contents exist, and the small
 * prefabs are made without a parent and handed over as fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static Build;

/// <summary>
/// The player's UI canvas inside the "Player" prefab: HUD, quick bar, action buttons, the panels
/// (inventory, equipment, crafting, rewards, settings, chat, death, admin) and the small prefabs
/// (item, craft button, chat line, player row), each button bound as the scene would bind it.
/// </summary>
public static class PlayerUIPrefab
{
	public static GameObject ActionButton, CatchButton;
	public static Image HookPower;

	/// <summary>
	/// Every name is both an Inventory field and a sprite name, and each is set to its sprite after
	/// the main wiring.
	/// </summary>
	static readonly string[] icons = { "eating_sprite", "hammock_sprite", "sawEnable", "sawDisable", "seedSprite", "flourSprite",
		"breadSprite", "potatoSprite", "filterEnable", "filterDisable", "waterEnable", "fishSprite", "cookingFish", "cookingShark",
		"cookingMeat", "cookingPotato", "crowbar", "axe1", "axe2", "axe3", "torch1", "torch2", "torch3", "hammer1", "hammer2",
		"hammer3", "hook1", "hook2", "hook3", "hook4", "hook5", "hook6", "spear1", "spear2", "spear3", "spear4", "fireGun",
		"fishingRog", "chestOpen", "chestClose" };

	public static GameObject Make(GameObject player, Camera cam, GameObject sleepCam, GameObject equipCam, Transform dropPoint)
	{
		// Inventory, Crafting, Tooltip, ChatView and MessageArray live on the canvas itself, while
		// PlayerUI, PlayerStats, Building and Abserb are read from the player root, so
		// PlayerPrefab must have added them first.
		GameObject canvas = Build.Node("PlayerCanvas", player.transform, typeof(Canvas), typeof(Crafting), typeof(Inventory),
			typeof(Tooltip), typeof(ChatView), typeof(MessageArray));
		Transform c = canvas.transform;
		Inventory inv = canvas.GetComponent<Inventory>();
		Crafting crafting = canvas.GetComponent<Crafting>();
		PlayerUI ui = player.GetComponent<PlayerUI>();
		PlayerStats stats = player.GetComponent<PlayerStats>();
		Building building = player.GetComponent<Building>();
		Abserb abserb = player.GetComponent<Abserb>();
		ChatView chat = canvas.GetComponent<ChatView>();

		Image blur = Img("Blur", c);
		blur.enabled = false;
		Image blood = Img("Blood", c);
		// The blood overlay starts red with zero alpha, so it is invisible until its colour
		// changes.
		blood.color = new Color(1, 0, 0, 0);
		Transform statsPanel = Node("StatsPanel", c);
		Image sleep = Img("SleepLevel", statsPanel), thirst = Img("ThirstLevel", statsPanel), hunger = Img("HungryLevel", statsPanel),
			health = Img("HealthLevel", statsPanel);
		Text message = Txt("MessageText", c), banned = Txt("BannedMsgText", c);
		GameObject sleepEffect = Img("SleepEffect", c).gameObject;
		sleepEffect.SetActive(false);

		// Buttons along the screen edge.
		Transform buttons = Node("ButtonPanel", c);
		Btn("InventoryButton", buttons, ui, "ShowInventory");
		Btn("CraftingButton", buttons, ui, "ShowCrafting");
		Btn("RewardButton", buttons, ui, "ShowRewarding");
		Button chatBtn = Btn("ChatButton", buttons, ui, "ShowChat");
		On(chatBtn, chat, "SetMessageCount", 0);
		Text msgCount = Txt("MsgCountText", chatBtn.transform);
		Btn("SettingsButton", buttons, ui, "ShowSettings");
		Btn("CameraButton", buttons, ui, "CameraSwitch");
		Btn("DanceButton", buttons, player.GetComponent<PlayerController>(), "DancePlay", 14);

		// Quick bar (slots 0-4) and the context buttons.
		Transform using_ = Node("UsingPanel", c);
		Transform quick = Node("QuickBar", using_);
		List<Slot> slots = new List<Slot>();
		// Slots are added in number order, so each slot's index in this list equals the number in
		// its name.
		for (int i = 0; i < 5; i++)
			slots.Add(Slot("Slot" + i, quick, SlotType.None));
		Button action = Btn("ActionButton", using_);
		// The action button carries a HookHandler that starts disabled, and the button itself
		// starts hidden.
		action.gameObject.AddComponent<HookHandler>().enabled = false;
		ActionButton = action.gameObject;
		// HookPower is the fill image inside the action button, emptied to 0, which the Hook on
		// the player is given.
		HookPower = Img("HookPower", action.transform);
		HookPower.fillAmount = 0;
		// The three backgrounds inside the action button go to Inventory as defaultBg, greenBg and
		// redBg.
		GameObject bgDefault = Img("ActionBgDefault", action.transform).gameObject, bgGreen = Img("ActionBgGreen", action.transform).gameObject,
			bgRed = Img("ActionBgRed", action.transform).gameObject;
		action.gameObject.SetActive(false);
		Transform hammer = Node("BuildButtons", using_);
		// The build, rotate and remove buttons call Building and sit in BuildButtons, which is
		// handed to Inventory as hammerBtn and starts hidden.
		Button buildBtn = Btn("BuildButton", hammer, building, "BuildingClick");
		Btn("RotateButton", hammer, building, "RotateClick");
		Btn("RemoveButton", hammer, building, "RemoveClick");
		hammer.gameObject.SetActive(false);
		Transform cook = Node("CookButtons", using_);
		foreach (string n in new[] { "CookFishButton", "CookMeatButton", "CookPotatoButton", "CookSharkButton" })
			Btn(n, cook);
		cook.gameObject.SetActive(false);
		GameObject catchBtn = Btn("CatchButton", using_).gameObject;
		// The catch button gets a disabled Animator and starts hidden; PlayerPrefab gives it to
		// each fishing float.
		catchBtn.AddComponent<Animator>().enabled = false;
		catchBtn.SetActive(false);
		CatchButton = catchBtn;
		Image exp = Img("ExperienceLevel", using_);
		exp.fillAmount = 0;
		Text level = Txt("LevelText", using_);

		// Inventory: the bag (slots 5-24) and the equipment slots (25 Head, 26 Body, 27 Legs).
		GameObject invPanel = Build.Node("InventoryPanel", c, typeof(Animator));
		// The close button calls ShowInventory, the same method as the open button; crafting,
		// rewards, settings and chat close the same way.
		Btn("InventoryCloseButton", invPanel.transform, ui, "ShowInventory");
		Transform bag = Node("Bag", invPanel.transform);
		for (int i = 5; i < 25; i++)
			slots.Add(Slot("Slot" + i, bag, SlotType.None));
		GameObject equipPanel = Build.Node("EquipmentPanel", c);
		foreach (SlotType t in new[] { SlotType.Head, SlotType.Body, SlotType.Legs })
			slots.Add(Slot(t + " Slot", equipPanel.transform, t));
		Text defence = Txt("DefenceText", equipPanel.transform), thirstReg = Txt("ThirstRegenerationText", equipPanel.transform),
			hungryReg = Txt("HungryRegenerationText", equipPanel.transform), healthReg = Txt("HealthRegenerationText", equipPanel.transform);

		// Crafting: a list per item class, filled by Crafting.UpdateInfo.
		GameObject craftPanel = Build.Node("CraftingPanel", c, typeof(Animator));
		Transform cp = craftPanel.transform;
		Button close = Btn("CraftCloseButton", cp, ui, "ShowCrafting");
		Text compText = Txt("ComponentsHeader", cp);
		Transform compBox = Node("ComponentsContainer", cp);
		Text toolsText = Txt("ToolsHeader", cp);
		Transform toolsBox = Node("ToolsContainer", cp);
		Text buildsText = Txt("BuildsHeader", cp);
		Transform buildBox = Node("BuildContainer", cp);
		Text equipText = Txt("EquipHeader", cp);
		Transform equipBox = Node("EquipmentContainer", cp);

		// The tooltip, shared by the inventory and crafting panels.
		GameObject tip = Build.Node("TooltipPanel", c);
		Transform tp = tip.transform;
		Text tipName = Txt("TooltipName", tp), tipDesc = Txt("TooltipDescription", tp);
		Image tipIcon = Img("TooltipIcon", tp);
		Transform itemButtons = Node("TooltipItemButtons", tp);
		Btn("UseButton", itemButtons, inv, "Use");
		Btn("DropButton", itemButtons, inv, "DropItem");
		Transform tcp = Node("TooltipCraftPanel", tp);
		Text lvl = Txt("CraftLevelText", tcp);
		Text[] need = new Text[6];
		string[] res = { "Leaves", "Ropes", "Scrap", "Wood", "Logs", "Skins" };
		for (int i = 0; i < 6; i++)
			need[i] = Txt("Need" + res[i] + "Text", tcp);
		// Craft receives false from the plain button and true from the rewarded one; the paid
		// button calls CraftPaid with no argument.
		Button craftBtn = Btn("CraftButton", tcp, crafting, "Craft", false);
		Button rewardCraft = Btn("CraftRewardButton", tcp, crafting, "Craft", true);
		Button paidCraft = Btn("CraftPaidButton", tcp, crafting, "CraftPaid");
		Text craftingText = Txt("CraftingText", tcp);

		// Rewards: an ad per resource or stat, and the resource pack.
		GameObject reward = Build.Node("RewardPanel", c);
		Transform rp = reward.transform;
		Btn("RewardCloseButton", rp, ui, "ShowRewarding");
		string[] rewards = { "Leaves", "Scrap", "Wood", "Log", "Rope", "Seed" };
		Text[] rewardTexts = new Text[6];
		for (int i = 0; i < 6; i++)
			rewardTexts[i] = Txt("Reward" + rewards[i] + "Text", Btn("Reward" + rewards[i] + "Button", rp, abserb, "RewardResources", i + 1).transform);
		string[] regen = { "Thirst", "Hunger", "Health", "Sleep" };
		for (int i = 0; i < 4; i++)
			Btn("Reward" + regen[i] + "Button", rp, stats, "RewardRegenerate", i);
		Text buyText = Txt("BuyResourcesText", Btn("BuyResourcesButton", rp, abserb, "BuyResources").transform);

		// Settings and the host's admin panel.
		GameObject settings = Build.Node("SettingsPanel", c);
		Transform sp = settings.transform;
		Btn("SettingsCloseButton", sp, ui, "ShowSettings");
		Btn("AutoHookButton", sp, ui, "HookSwitch");
		Btn("LeaveButton", sp, building, "LeaveGame");
		GameObject admin = Build.Node("AdminPanel", c);
		// The admin button shows the admin panel with SetActive(true), calls ShowAdminPanel and
		// ShowAdminMenu(true), then hides the settings panel; the close button hides the panel and
		// calls ShowAdminMenu(false).
		Button adminBtn = Btn("AdminButton", sp, admin, "SetActive", true);
		On(adminBtn, ui, "ShowAdminPanel");
		On(adminBtn, ui, "ShowAdminMenu", true);
		On(adminBtn, settings, "SetActive", false);
		Button adminClose = Btn("AdminCloseButton", admin.transform, admin, "SetActive", false);
		On(adminClose, ui, "ShowAdminMenu", false);
		Transform playerList = Node("PlayerListContainer", admin.transform);

		// Chat.
		GameObject chatPanel = Build.Node("ChatPanel", c);
		Transform chp = chatPanel.transform;
		Btn("ChatCloseButton", chp, ui, "ShowChat");
		// Chat lines go under ChatContent inside the ScrollRect, which ChatView gets as chatPanel
		// and scrollRect.
		ScrollRect scroll = Build.Node("ChatScroll", chp, typeof(ScrollRect)).GetComponent<ScrollRect>();
		Transform chatContent = Node("ChatContent", scroll.transform);
		InputField input = Build.Node("ChatInput", chp, typeof(InputField)).GetComponent<InputField>();
		// SendChatMesssage receives the chat input field itself.
		Btn("SendButton", chp, chat, "SendChatMesssage", input);

		// Death dialog: free, rewarded and paid resurrection.
		GameObject death = Build.Node("DeathPanel", c);
		Transform dp = death.transform;
		Text deathHeader = Txt("DeathHeader", dp);
		Text[] dl = new Text[3], di = new Text[3], db = new Text[3];
		string[] resurrect = { "FreeResurrectButton", "AdResurrectButton", "PaidResurrectButton" };
		for (int i = 0; i < 3; i++)
		{
			dl[i] = Txt("DeathLabel" + (i + 1), dp);
			di[i] = Txt("DeathInfo" + (i + 1), dp);
			// Resurrection gets 0 from the free button, 1 from the ad one and 2 from the paid one;
			// each button holds its text.
			db[i] = Txt("DeathButtonText" + (i + 1), Btn(resurrect[i], dp, stats, "Resurrection", i).transform);
		}

		// Hidden only after their children exist; the tooltip's item buttons and craft panel start
		// hidden too, and the action, build, cook and catch controls were hidden earlier.
		foreach (GameObject p in new[] { invPanel, equipPanel, craftPanel, tip, itemButtons.gameObject, tcp.gameObject, reward, settings, admin, chatPanel, death })
			p.SetActive(false);

		// The prefabs the scripts instantiate.
		GameObject item = Build.Node("Item", null, typeof(Item), typeof(CanvasGroup));
		Image icon = Img("Icon", item.transform), wear = Img("Wear", item.transform);
		Text count = Txt("Count", item.transform);
		wear.gameObject.SetActive(false);
		count.gameObject.SetActive(false);
		Set(item.GetComponent<Item>(), "icon", icon, "count", count, "deterioration", wear);
		GameObject craftItem = Build.Node("CraftItem", null);
		// Each craft entry's Icon carries an Image and an EventTrigger, and its Lock starts
		// hidden.
		Build.Node("Icon", craftItem.transform, typeof(Image), typeof(EventTrigger));
		Txt("Name", craftItem.transform);
		GameObject lockGo = Node("Lock", craftItem.transform).gameObject;
		Txt("LockText", lockGo.transform);
		lockGo.SetActive(false);
		GameObject chatLine = Build.Node("ChatLine", null, typeof(Text));
		GameObject row = Build.Node("PlayerListItem", null);
		Img("Background", row.transform);
		Txt("Name", row.transform);
		foreach (string n in new[] { "BuildRight", "DestroyRight", "Remove" })
			Build.Node(n, row.transform, typeof(Image), typeof(EventTrigger));

		// itemsObject is a new list of the catalog's items, so Inventory's list is separate while
		// holding the same ItemPreview objects; slots follows the numbering above and slotsParent
		// is the canvas.
		Set(inv, "tooltip", canvas.GetComponent<Tooltip>(), "crafting", crafting, "abserb", abserb, "playerUI", ui, "building", building,
			"playerStats", stats, "playerController", player.GetComponent<PlayerController>(), "characterClothes", player.GetComponent<CharacterClothes>(),
			"tools", player.GetComponent<Tools>(), "defenceText", defence, "thirstRegenerationText", thirstReg, "hungryRegenerationText", hungryReg,
			"healthRegenerationText", healthReg, "dropPoint", dropPoint, "canvas", canvas.GetComponent<Canvas>(), "sleepCamera", sleepCam,
			"playerCamera", cam, "itemPrefab", item, "slotsParent", canvas, "sleepEffect", sleepEffect, "hammerBtn", hammer,
			"putCookBtn", cook, "defaultBtn", action, "buildBtn", buildBtn, "experienceLevel", exp, "currentLevel", level,
			"defaultBg", bgDefault, "greenBg", bgGreen, "redBg", bgRed, "autoSaveTimer", 60f, "itemsObject", new List<ItemPreview>(Catalog.Items),
			"slots", slots);
		foreach (string n in icons)
			Build.Set(inv, n, Build.Sprite(n));
		// Crafting also gets the tooltip, the inventory, the CraftItem prefab and the four
		// item-class containers built above.
		Set(crafting, "appIDAndroid", "android-app", "rewardedIdAndroid", "android-rewarded", "appIDIos", "ios-app", "rewardedIdIos", "ios-rewarded",
			"tooltip", canvas.GetComponent<Tooltip>(), "inventory", inv, "craftPrefab", craftItem, "componentContainer", compBox,
			"toolsContainer", toolsBox, "buildContainer", buildBox, "equipmentContainer", equipBox, "closeButton", close);
		// The need texts were made in the order Leaves, Ropes, Scrap, Wood, Logs, Skins, matching
		// the six text fields here.
		Set(canvas.GetComponent<Tooltip>(), "inventory", inv, "tooltipPanel", tip, "nameText", tipName, "descriptionText", tipDesc,
			"iconImage", tipIcon, "itemButtons", itemButtons.gameObject, "craftPanel", tcp.gameObject, "levelText", lvl, "leavesText", need[0],
			"ropesText", need[1], "scrapText", need[2], "woodText", need[3], "logsText", need[4], "skinsText", need[5],
			"craftButton", craftBtn.gameObject, "rewardButton", rewardCraft.gameObject, "paidButton", paidCraft.gameObject, "craftingText", craftingText);
		Set(chat, "maxMessages", 50, "msgCountText", msgCount, "chatPanel", chatContent.gameObject, "textObject", chatLine, "scrollRect", scroll);
		Set(canvas.GetComponent<MessageArray>(), "messageText", message, "showTime", 3f);
		// PlayerStats gets the four level images and the player's own AudioSource for coughing.
		Set(stats, "inventory", inv, "sleepLevel", sleep, "thirstLevel", thirst, "hungryLevel", hunger, "healthLevel", health,
			"coughAudio", player.GetComponent<AudioSource>(), "coughClip", new AudioClip { name = "Cough" }, "blood", blood);
		// rewardTexts follow the rewards order Leaves, Scrap, Wood, Log, Rope, Seed into the
		// matching fields, and hidedUi holds the button and using panels.
		Set(ui, "characterProperties", PlayerPrefab.Properties, "adminPanelBtn", adminBtn.gameObject, "playerListItemPrefab", row,
			"playerListContainer", playerList, "hidedUi", new[] { buttons.gameObject, using_.gameObject }, "blurEffect", blur, "inventory", inv,
			"inventoryShowAnimation", invPanel.GetComponent<Animator>(), "craftingAnimator", craftPanel.GetComponent<Animator>(),
			"inventoryPanel", invPanel, "craftingPanel", craftPanel, "rewardPanel", reward, "settingPanel", settings, "usingPanel", using_.gameObject,
			"equipmentPanel", equipPanel, "equipmentCamera", equipCam, "chatPanel", chatPanel, "deathPanel", death, "buttonPanel", buttons.gameObject,
			"componentsText", compText, "toolsText", toolsText, "buildsText", buildsText, "equipText", equipText, "leavesText", rewardTexts[0],
			"scrapText", rewardTexts[1], "woodText", rewardTexts[2], "logText", rewardTexts[3], "ropeText", rewardTexts[4], "seedText", rewardTexts[5],
			"deathHeaderText", deathHeader, "deathLabelText1", dl[0], "deathLabelText2", dl[1], "deathLabelText3", dl[2], "deathInfoText1", di[0],
			"deathInfoText2", di[1], "deathInfoText3", di[2], "deathBtnText1", db[0], "deathBtnText2", db[1], "deathBtnText3", db[2],
			"bannedMsgText", banned, "buyResourcesText", buyText);
		return canvas;
	}

	static Transform Node(string name, Transform parent)
	{
		return Build.Node(name, parent).transform;
	}

	static Image Img(string name, Transform parent)
	{
		return Build.Node(name, parent, typeof(Image)).GetComponent<Image>();
	}

	static Slot Slot(string name, Transform parent, SlotType type)
	{
		// The slot node gets its Slot component with its type field set, None for quick bar and
		// bag slots.
		return Set(Build.Node(name, parent, typeof(Slot)).GetComponent<Slot>(), "type", type);
	}
}
