using UnityEngine;

/// <summary>
/// One kind of item: the template in Inventory's catalog and the ItemView of a CraftedItem.
/// </summary>
public class ItemPreview : ScriptableObject
{
	public int itemId;
	public string itemName;
	public Sprite itemIcon;
	public Sprite itemIconWoman;
	public bool needWomanTexture;
	public string itemDescription;
	public int itemCount;
	public ItemClass itemClass;
	public SlotType itemType;
	public CharacterType characterType;
	public bool isUseable;
	public bool isFood;
	public bool isBuildiable;
	public bool isDeterioration;
	public bool isCraft;
	public bool isPaid;
	public int itemLevel;
	public float craftingTime;
	public float defenceBonus;
	public float thirstBonus;
	public float hungryBonus;
	public float regenerationBonus;
	public int leavesCount;
	public int ropesCount;
	public int scrapCount;
	public int woodCount;
	public int logCount;
	public int skinCount;
}
