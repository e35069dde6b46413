/*
 * Defines serializable records for a member's saved state (level, needs, position and an inventory
 * list) and the Item UI component. Item holds an item's stats. Its ItemSlot, ItemCount and
 * ItemDeterioration setters raise OnUpdateEvent, and when the count or deterioration drops to zero
 * or below they raise OnDestroyEvent, while also refreshing the count text, deterioration bar and
 * icon. Unity pointer and drag callbacks are forwarded as events carrying the Item, so a
 * subscriber handles selection, use, tooltips and dragging. SecureInt keeps the count shifted by a
 * random offset.
 */
using Firebase.Auth;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Firebase.Database;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Object for storing member data.
/// </summary>
[System.Serializable]
public class InventoryData
{
    public int level = 1;
    public float experience;

    /// <summary>
    /// A new record starts with all four needs at 1.
    /// </summary>
    public float thirst = 1;
    public float hungry = 1;
    public float health = 1;
    public float sleep = 1;
    public bool sleeping;

	public float positionX = 0f;
	public float positionY = 0f;
    public float positionZ = 0f;

    /// <summary>
    /// Starts as an empty list, so a freshly built record has no stacks but is not null.
    /// </summary>
    public System.Collections.Generic.List<ItemData> db_items = new System.Collections.Generic.List<ItemData>();
}

[System.Serializable]
public class ItemData {
    public int slot_id;
    public int item_id;
    public int item_count;
    public float item_deterioration;
}

public class Item : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [SerializeField] private Image icon;
    [SerializeField] private Text count;
    [SerializeField] private Image deterioration;
    private int _itemId;
    private int _itemDB;
    private string _itemName;
    private int _slotId;
    private string _itemDescription;
    /// <summary>
    /// Read only through GetValue. Before the first assignment the default struct has offset 0 and
    /// value 0, so ItemCount reads 0.
    /// </summary>
    private SecureInt _itemCount;
    private bool _isUseable;
    private bool _isEquiped;
    private bool _isFood;
    private bool _isBuildiable;
    private bool _isDeterioration;
    private float _itemDeterioration;
    private SlotType _type;
    private CharacterType _characterType;
    private float _itemRegeneration;
    private float _itemThirst;
    private float _itemHungry;
    private float _itemDefence;

    #region Properties
    public int ItemID
    {
        get { return _itemId; }
        set { _itemId = value; }
    }
    public int ItemDB
    {
        get { return _itemDB; }
        set { _itemDB = value; }
    }
    public string ItemName
    {
        get { return _itemName; }
        set { _itemName = value; }
    }
    public int ItemSlot
    {
        get { return _slotId; }
        set
        {
            // Listeners are notified on every assignment, even when the slot id does not change.
            _slotId = value;
            if (OnUpdateEvent != null) {
                OnUpdateEvent(this);
            }
        }
    }
    public string ItemDescription
    {
        get { return _itemDescription; }
        set { _itemDescription = value; }
    }
    public int ItemCount
    {
        get { return _itemCount.GetValue(); }
        set
        {
            // Each assignment creates a new SecureInt, so the stored number changes even for the
            // same count.
            _itemCount = new SecureInt(value);
            if (OnUpdateEvent != null) {
                OnUpdateEvent(this);
            }
            // Runs after OnUpdateEvent, so listeners see the update before the destroy. The count
            // text below is still written afterwards.
            if (_itemCount.GetValue() <= 0 && OnDestroyEvent != null) {
                OnDestroyEvent(this);
            }
            // The label is only switched on here, never off, and only for items that do not track
            // deterioration.
            if (_itemCount.GetValue() > 0 && count.gameObject.activeSelf == false && IsDeterioration == false) {
                count.gameObject.SetActive(true);
            }
            count.text = _itemCount.ToString();
        }
    }
    public Sprite ItemIcon
    {
        get { return icon.sprite; }
        set { icon.sprite = value; }
    }
    public bool IsUseable
    {
        get { return _isUseable; }
        set { _isUseable = value; }
    }
    public bool IsEquiped
    {
        get { return _isEquiped; }
        set
        {
            _isEquiped = value;
            if (_isEquiped) {
                // An equipped item hides its icon and bar in this cell.
                deterioration.enabled = false;
                icon.enabled = false;
            }
            else {
                // Unequipping re-enables both only if the icon had been hidden.
                if (icon.enabled == false) {
                    deterioration.enabled = true;
                    icon.enabled = true;
                }
            }
        }
    }
    public bool IsFood
    {
        get { return _isFood; }
        set { _isFood = value; }
    }
    public bool IsBuildiable
    {
        get { return _isBuildiable; }
        set { _isBuildiable = value; }
    }
    public bool IsDeterioration
    {
        get { return _isDeterioration; }
        set { _isDeterioration = value; }
    }
    public float ItemDeterioration
    {
        get { return _itemDeterioration; }
        set
        {
            _itemDeterioration = value;
            if (OnUpdateEvent != null) {
                OnUpdateEvent(this);
            }
            // Deterioration is on a 0 to 100 scale and fillAmount on 0 to 1. For example, 75 gives
            // 0.75.
            deterioration.fillAmount = ((_itemDeterioration) / 100);
            if (_itemDeterioration > 0 && deterioration.gameObject.activeSelf == false) {
                deterioration.gameObject.SetActive(true);
            }
            // The colour bands at 0.2 alpha are: 50 and above green, 20 up to below 50 orange,
            // below 20 red. For example, 20 is orange and 19.9 is red.
            if (_itemDeterioration < 50 && _itemDeterioration >= 20) {
                deterioration.color = new Color(1f, 0.63f, 0f, 0.2f);
            }
            else if(_itemDeterioration < 20) {
                deterioration.color = new Color(1f, 0f, 0f, 0.2f);
            }
            else {
                deterioration.color = new Color(0, 1, 0f, 0.2f);
            }
            // At zero or below the bar is set to red first and then OnDestroyEvent fires.
            if (_itemDeterioration <= 0 && OnDestroyEvent != null) {
                OnDestroyEvent(this);
            }
        }
    }
    public SlotType ItemEquipmentType
    {
        get { return _type; }
        set { _type = value; }
    }
    public CharacterType CharType
    {
        get { return _characterType; }
        set { _characterType = value; }
    }
    public float ItemRegenerationBonus
    {
        get { return _itemRegeneration; }
        set { _itemRegeneration = value; }
    }
    public float ItemThirstBonus
    {
        get { return _itemThirst; }
        set { _itemThirst = value; }
    }
    public float ItemHungryBonus
    {
        get { return _itemHungry; }
        set { _itemHungry = value; }
    }
    public float ItemDefenceBonus
    {
        get { return _itemDefence; }
        set { _itemDefence = value; }
    } 
    #endregion

    public event Action<Item> OnClickEvent;
    public event Action<Item> OnSelectEvent;
    public event Action<Item> OnShowTooltipEvent;
    public event Action<Item, Vector3> OnDragEvent;
    public event Action<Item> OnEndDragEvent;
    public event Action<Item> OnBeginDragEvent;
    public event Action<Item> OnUpdateEvent;
    public event Action<Item> OnDestroyEvent;

    public void OnPointerClick(PointerEventData eventData)
    {
        // For slot ids below 5, a Cell type raises OnSelectEvent and any other type raises
        // OnClickEvent on any click. For other ids, an unequipped item shows its tooltip on a
        // single click and raises OnClickEvent on a double click; equipped items ignore clicks.
        if (_slotId < 5) {
            if (this._type == SlotType.Cell) {
                if (OnSelectEvent != null)
                    OnSelectEvent(this);
            }
            else {
                if (OnClickEvent != null)
                    OnClickEvent(this);
            }
        }
        else {
            if (!IsEquiped) {
                if (eventData != null && eventData.clickCount == 1) {
                    if (OnShowTooltipEvent != null)
                        OnShowTooltipEvent(this);
                }
                else if (eventData.clickCount >= 2)
                    if (OnClickEvent != null)
                        OnClickEvent(this);
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (OnBeginDragEvent != null)
            OnBeginDragEvent(this);
        // Restores an equipped item's hidden icon and bar so it is visible while being dragged.
        if(icon.enabled == false) {
            deterioration.enabled = true;
            icon.enabled = true;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnEndDragEvent != null)
            OnEndDragEvent(this);
        // Hides them again after the drag if the item is still equipped.
        if (_isEquiped) {
            if (icon.enabled == true) {
                deterioration.enabled = false;
                icon.enabled = false;
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Passes the pointer's screen position so the listener can move the dragged visual.
        if (OnDragEvent != null)
            OnDragEvent(this, eventData.position);
    }
}

/// <summary>
/// Stores the value plus a random offset in the range -9999 to 9998 (the int Random.Range excludes
/// its maximum). For example, value 7 with offset -120 is stored as -113, and GetValue returns 7.
/// In the default unchecked context, wraparound still subtracts back exactly.
/// </summary>
public struct SecureInt
{
    private int offset;

    private int value;

    public SecureInt(int value)
    {
        offset = UnityEngine.Random.Range(-9999, 9999);

        this.value = value + offset;
    }

    public int GetValue()
    {
        return value - offset;
    }

    /// <summary>
    /// Returns the decoded number, so count.text shows the real count.
    /// </summary>
    public override string ToString()
    {
        return GetValue().ToString();
    }
}
