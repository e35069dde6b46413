using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One panel for an inventory item (with the item buttons) or for a craft (with its level, the
/// resources it needs against those held, and the craft buttons).
/// </summary>
public class Tooltip : MonoBehaviour
{
	[SerializeField] private Inventory inventory;
	[SerializeField] private GameObject tooltipPanel;
	[SerializeField] private Text nameText;
	[SerializeField] private Text descriptionText;
	[SerializeField] private Image iconImage;

	[Header("Item")]
	[SerializeField] private GameObject itemButtons;

	[Header("Craft")]
	[SerializeField] private GameObject craftPanel;
	[SerializeField] private Text levelText;
	[SerializeField] private Text leavesText;
	[SerializeField] private Text ropesText;
	[SerializeField] private Text scrapText;
	[SerializeField] private Text woodText;
	[SerializeField] private Text logsText;
	[SerializeField] private Text skinsText;
	[SerializeField] private GameObject craftButton;
	[SerializeField] private GameObject rewardButton;
	[SerializeField] private GameObject paidButton;
	[SerializeField] private Text craftingText;

	public void ShowTooltip(Item item)
	{
		Show(item.ItemName, item.ItemDescription, item.ItemIcon);
		itemButtons.SetActive(true);
		craftPanel.SetActive(false);
	}

	public void HideTooltip()
	{
		tooltipPanel.SetActive(false);
	}

	/// <summary>
	/// While crafting is true the craft is being made: the buttons hide and craftingText shows.
	/// </summary>
	public void ShowCraft(ItemPreview craft, bool crafting)
	{
		bool woman = PhotonManager.instance.HeroSkin == 0 && craft.needWomanTexture;
		Show(craft.itemName, craft.itemDescription, woman ? craft.itemIconWoman : craft.itemIcon);
		itemButtons.SetActive(false);
		craftPanel.SetActive(true);
		levelText.text = craft.itemLevel + " lvl";
		Need(leavesText, inventory.Leaves, craft.leavesCount);
		Need(ropesText, inventory.Ropes, craft.ropesCount);
		Need(scrapText, inventory.Scraps, craft.scrapCount);
		Need(woodText, inventory.Woods, craft.woodCount);
		Need(logsText, inventory.Logs, craft.logCount);
		Need(skinsText, inventory.Skins, craft.skinCount);
		craftButton.SetActive(!crafting && craft.isCraft);
		rewardButton.SetActive(!crafting && craft.isCraft);
		paidButton.SetActive(!crafting && craft.isPaid);
		craftingText.text = Localization.GetText("CRAFTING");
		craftingText.gameObject.SetActive(crafting);
	}

	private void Show(string itemName, string description, Sprite icon)
	{
		nameText.text = Localization.GetText(itemName);
		descriptionText.text = description;
		iconImage.sprite = icon;
		tooltipPanel.SetActive(true);
	}

	/// <summary>
	/// Shows "held/needed" for a resource the craft needs and hides the line otherwise.
	/// </summary>
	private void Need(Text text, int have, int need)
	{
		text.text = have + "/" + need;
		text.gameObject.SetActive(need > 0);
	}
}
