/*
 * Keeps the player's inventory as UI Item objects placed under Slot objects, mirrored index by
 * index in data.db_items. FirebaseManager loads that data in Start and saves it on a timer, on
 * pause, on quit and on destroy, together with stats, level, experience, sleep state and position.
 * Items enter through LoadItem, AddItem and TakeItem and leave through RemoveItem, which is
 * subscribed to each Item's OnDestroyEvent; the Item's click, select, tooltip, drag and update
 * events also route back here. Slot drops and Equip move items between general and typed equipment
 * slots, and SetStats adds or removes an item's bonuses to the clamped defence and regeneration
 * totals. Select and ActivateButton turn the chosen item or world object into one shared action
 * button whose click listener is rebuilt each time to start or collect a workstation, use a tool,
 * eat, sleep or shoot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity drives this component through Start, Update, OnValidate, OnDestroy, OnApplicationPause and
/// OnApplicationQuit. The serialized references below are used without null checks, apart from
/// canvas in BeginDrag and slotsParent in OnValidate, so each must be assigned in the inspector
/// before play.
/// </summary>
public class Inventory : MonoBehaviour
{    
    [SerializeField]
    private Tooltip tooltip;
    [SerializeField]
    private Crafting crafting;
    /// <summary>
    /// Spawns the world object for a dropped item in both DropItem overloads.
    /// </summary>
    [SerializeField]
    private Abserb abserb;
    [SerializeField]
    private PlayerUI playerUI;
    [SerializeField]
    private Building building;
    [SerializeField]
    private PlayerStats playerStats;
    [SerializeField]
    private PlayerController playerController;
    /// <summary>
    /// Told by SetStats to show or hide an item on the character whenever it is equipped or
    /// unequipped.
    /// </summary>
    [SerializeField]
    private CharacterClothes characterClothes;
    /// <summary>
    /// Receives the damage values passed by the spear, axe and gun buttons in ActivateButton.
    /// </summary>
    [SerializeField]
    private Tools tools;

    /// <summary>
    /// The four Text fields below are rewritten by the DefenceValue and regeneration property
    /// setters each time those values change.
    /// </summary>
    [Header("Stats Panel Setup:")]
    [SerializeField]
    private Text defenceText;
    [SerializeField]
    private Text thirstRegenerationText;
    [SerializeField]
    private Text hungryRegenerationText;
    [SerializeField]
    private Text healthRegenerationText;

    /// <summary>
    /// World position at which both DropItem overloads ask abserb to spawn the dropped item.
    /// </summary>
    [Header("Drop/Take Items:")]
    [SerializeField]
    private Transform dropPoint;

    /// <summary>
    /// Root canvas that BeginDrag re-parents a dragged item to. EndDrag treats an item still
    /// parented to it as dropped outside any slot.
    /// </summary>
    [SerializeField]
    private Canvas canvas;
    /// <summary>
    /// Enabled for the length of the Sleep coroutine and disabled when it ends.
    /// </summary>
    [SerializeField]
    private GameObject sleepCamera;
    /// <summary>
    /// Origin and forward direction of the 30-unit rays cast by the Bob and Rog buttons.
    /// </summary>
    [SerializeField]
    private Camera playerCamera;
    /// <summary>
    /// Layers those rays can hit; the hit collider must also carry the Water tag for either action
    /// to take effect.
    /// </summary>
    [SerializeField]
    private LayerMask hitMask;
    /// <summary>
    /// Instantiated once per new stack by LoadItem and AddItem, which both read its Item component,
    /// so the prefab must carry one.
    /// </summary>
    [SerializeField]
    private GameObject itemPrefab;

    /// <summary>
    /// slotsParent is read only by OnValidate, which fills an empty slots list from the Slot
    /// components beneath it.
    /// </summary>
    [Header("Slots Setup:")]

    [SerializeField]
    private GameObject slotsParent;

    /// <summary>
    /// sleepEffect is switched on and off by Sleep, together with sleepCamera.
    /// </summary>
    [Header("UI Setup:")]
    [SerializeField]
    private GameObject sleepEffect;

    /// <summary>
    /// Shown by the Build case of ActivateButton; Select sets the hammer sprite on buildBtn
    /// according to the player level.
    /// </summary>
    [SerializeField]
    private Transform hammerBtn;
    /// <summary>
    /// Its first four children are buttons that load fish, meat, potato or shark meat into an idle
    /// Cooking object as cook types 1 to 4.
    /// </summary>
    [SerializeField]
    private Transform putCookBtn;
    /// <summary>
    /// Shared action button: most ActivateButton cases replace its sprite and click listener. Start
    /// also takes its HookHandler component, which only the Hook cases enable.
    /// </summary>
    [SerializeField]
    private Button defaultBtn;
    [SerializeField]
    private Button buildBtn;

    /// <summary>
    /// Filled to exp / 100 by the Exp setter, for example 0.4 at 40 experience.
    /// </summary>
    [SerializeField]
    private Image experienceLevel;
    [SerializeField]
    private Text currentLevel;

    /// <summary>
    /// The sprites below are put on defaultBtn, or on buildBtn for the hammers, by Select and
    /// ActivateButton to show the current action.
    /// </summary>
    [Header("Icons Buttons:")]

    [SerializeField]
    private Sprite eating_sprite;
    [SerializeField]
    private Sprite hammock_sprite;

    [SerializeField]
    private Sprite sawEnable;
    [SerializeField]
    private Sprite sawDisable;

    [SerializeField]
    private Sprite seedSprite;
    [SerializeField]
    private Sprite flourSprite;
    [SerializeField]
    private Sprite breadSprite;
    [SerializeField]
    private Sprite potatoSprite;

    [SerializeField]
    private Sprite filterEnable;
    [SerializeField]
    private Sprite filterDisable;
    [SerializeField]
    private Sprite waterEnable;

    [SerializeField]
    private Sprite fishSprite;

    [SerializeField]
    private Sprite cookingFish;
    [SerializeField]
    private Sprite cookingShark;
    [SerializeField]
    private Sprite cookingMeat;
    [SerializeField]
    private Sprite cookingPotato;

    [SerializeField]
    private Sprite crowbar;

    [SerializeField]
    private Sprite axe1;
    [SerializeField]
    private Sprite axe2;
    [SerializeField]
    private Sprite axe3;

    [SerializeField]
    private Sprite torch1;
    [SerializeField]
    private Sprite torch2;
    [SerializeField]
    private Sprite torch3;

    [SerializeField]
    private Sprite hammer1;
    [SerializeField]
    private Sprite hammer2;
    [SerializeField]
    private Sprite hammer3;

    [SerializeField]
    private Sprite hook1;
    [SerializeField]
    private Sprite hook2;
    [SerializeField]
    private Sprite hook3;
    [SerializeField]
    private Sprite hook4;
    [SerializeField]
    private Sprite hook5;
    [SerializeField]
    private Sprite hook6;

    [SerializeField]
    private Sprite spear1;
    [SerializeField]
    private Sprite spear2;
    [SerializeField]
    private Sprite spear3;
    [SerializeField]
    private Sprite spear4;

    [SerializeField]
    private Sprite fireGun;

    [SerializeField]
    private Sprite fishingRog;

    [SerializeField]
    private Sprite chestOpen;
    [SerializeField]
    private Sprite chestClose;

    /// <summary>
    /// Backgrounds of the action button; SwitchBackgroundBtn keeps at most one of the three active.
    /// </summary>
    [SerializeField]
    private GameObject defaultBg;
    [SerializeField]
    private GameObject greenBg;
    [SerializeField]
    private GameObject redBg;

    /// <summary>
    /// Seconds between automatic saves, limited to 60 to 600 in the inspector. Update saves five
    /// seconds before the value is reached.
    /// </summary>
    [Header("Item Setup")]
    [SerializeField]
    [Range(60, 600)]
    private float autoSaveTimer = 60f;

    /// <summary>
    /// Item templates. OnValidate sets each template's itemId to its index, and saved item_id
    /// values index this list, so its order must stay fixed once saves exist.
    /// </summary>
    [SerializeField]
    private List<ItemPreview> itemsObject = new List<ItemPreview>();

    /// <summary>
    /// Returns the list itself, not a copy, so any change a caller makes affects the templates used
    /// here.
    /// </summary>
    public List<ItemPreview> GetListObjects { get { return itemsObject; } }

    /// <summary>
    /// Inventory and equipment slots. A slot's index in this list is what ItemSlot and the saved
    /// slot_id store, and EndDrag treats indexes below 5 differently from the rest.
    /// </summary>
    [SerializeField]
    private List<Slot> slots = new List<Slot>();

    /// <summary>
    /// Live Item components. items[i] and data.db_items[i] describe the same stack, and each Item's
    /// ItemDB holds that shared index; LoadItem, AddItem and RemoveItem keep the two lists aligned.
    /// </summary>
    private List<Item> items = new List<Item>();

    /// <summary>
    /// Parent slot of the item being dragged, set in BeginDrag and cleared in EndDrag; Drop sends a
    /// swapped-out item there.
    /// </summary>
    private Transform originalSlot;
    
    /// <summary>
    /// Non-null only between BeginDrag and EndDrag; Drop ignores slot drops while it is null.
    /// </summary>
    private Item draggedItem;
    
    /// <summary>
    /// Saved state, loaded in Start and written back by SaveInventory. Its db_items list is edited
    /// in place as items are added, changed and removed.
    /// </summary>
    private InventoryData data;

    /// <summary>
    /// Key under which FirebaseManager loads and saves this player's data.
    /// </summary>
    private string userId;

    /// <summary>
    /// Seconds since the last automatic save, advanced in Update.
    /// </summary>
    private float autosave;

    /// <summary>
    /// Item last passed to ShowTooltip; Use and the parameterless DropItem act on it.
    /// </summary>
    private Item tooltipItem;

    /// <summary>
    /// True while Sleep runs. It is saved, so a player who was saved while asleep starts sleeping
    /// again in Start.
    /// </summary>
    private bool imSleep = false;

    private float _defenceValue;
    /// <summary>
    /// Total equipment defence, clamped to 0–100. The setter refreshes defenceText with the
    /// localized label and one decimal, so a sum of 120 is stored and shown as 100.0%.
    /// </summary>
    public float DefenceValue
    {
        get { return _defenceValue; }
        set
        {
            _defenceValue = Mathf.Clamp(value, 0f, 100f);
            defenceText.text = Localization.GetText("DEFENCE") + "" + _defenceValue.ToString("f1") + "%";
        }
    }
    private float _thirstRegenerationValue;
    /// <summary>
    /// Thirst, hunger and health regeneration follow the same pattern but clamp to 0–90. SetStats
    /// is the only code in this class that changes them.
    /// </summary>
    public float ThirstRegenerationValue
    {
        get { return _thirstRegenerationValue; }
        set
        {
            _thirstRegenerationValue = Mathf.Clamp(value, 0f, 90f);
            thirstRegenerationText.text = Localization.GetText("THIRST") + "" + _thirstRegenerationValue.ToString("f1") + "%";
        }
    }
    private float _hungryRegenerationValue;
    public float HungryRegenerationValue
    {
        get { return _hungryRegenerationValue; }
        set
        {
            _hungryRegenerationValue = Mathf.Clamp(value, 0f, 90f);
            hungryRegenerationText.text = Localization.GetText("HUNGRY") + "" + _hungryRegenerationValue.ToString("f1") + "%";
        }
    }
    private float _healthRegenerationValue;
    public float HealthRegenerationValue
    {
        get { return _healthRegenerationValue; }
        set
        {
            _healthRegenerationValue = Mathf.Clamp(value, 0f, 90f);
            healthRegenerationText.text = Localization.GetText("REGENERATION") + "" + _healthRegenerationValue.ToString("f1") + "%";
        }
    }

    private int level = 1;
    /// <summary>
    /// Setting the level also calls crafting.UpdateInfo, including the one-step increase made by
    /// the Exp setter.
    /// </summary>
    public int Level
    {
        get { return level; }
        set { level = value; crafting.UpdateInfo(); }
    }

    private float exp = 0;
    /// <summary>
    /// Experience toward the next level, kept below 100. A value of 100 or more resets it to 0 and
    /// raises Level by one, and any excess is not carried over: 90 plus 25 gives the next level
    /// with 0 experience, not 15. The level label and the bar are redrawn on every set.
    /// </summary>
    public float Exp
    {
        get { return exp; }
        set
        {
            if (value / 100 >= 1f)
            {
                exp = 0f;
                Level++;
            }
            else exp = value;
            // Uses level after any increase, so reaching level 4 shows "4 lvl".
            currentLevel.text = level + " lvl";
            experienceLevel.fillAmount = exp / 100;
        }
    }

    #region Items Section

    /// <summary>
    /// Each resource property below looks items up by exact name. The getter returns the count of
    /// the first match, or 0 when there is none. The setter writes the value to every match and
    /// does nothing when there is none, so callers check the getter before subtracting.
    /// </summary>
    public int Leaves
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Leaves"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Leaves"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Woods
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Wood"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Wood"))
                    items[i].ItemCount = value;
            }
        }
    }

    /// <summary>
    /// Also sets the count of every Scrap item. The first time a set leaves a Scrap count at 1000
    /// or more, the value is reported to FirebaseManager.CheckList and playerUI.CheckList is
    /// called.
    /// </summary>
    public int Scraps
    {
        get {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Scrap"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Scrap"))
                {
                    items[i].ItemCount = value;
                    // isChecked is not saved, so this fires at most once per component lifetime
                    // and can fire again after a reload.
                    if (items[i].ItemCount >= 1000 && !isChecked)
                    {
                        FirebaseManager.instance.CheckList(value);
                        playerUI.CheckList();
                        isChecked = true;
                    }
                }
            }
        }
    }

    public int Logs
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Log"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Log"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Ropes
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Rope"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Rope"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Skins
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Skin"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Skin"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Seeds
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Seed"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Seed"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Potatos
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Potato"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Potato"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Flour
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Flour"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Flour"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Bob
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Bob"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Bob"))
                    items[i].ItemCount = value;
            }
        }
    }
    
    public int BobSea
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("BobSea"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("BobSea"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Fish
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Fish"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Fish"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int Meat
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Meat"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Meat"))
                    items[i].ItemCount = value;
            }
        }
    }

    public int SharkMeat
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("SharkMeat"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("SharkMeat"))
                    items[i].ItemCount = value;
            }
        }
    }
    
    public int Bullets
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Bullets"))
                    return items[i].ItemCount;
            }
            return 0;
        }
        set
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemName.Equals("Bullets"))
                    items[i].ItemCount = value;
            }
        }
    }


    #endregion

    #region Builtin Methods

    /// <summary>
    /// Taken from defaultBtn in Start. ActivateButton disables it on every call, and only the Hook
    /// cases enable it.
    /// </summary>
    private HookHandler hookHandler;

    /// <summary>
    /// Loads the saved inventory, or builds a new one when the user has no save. It then resumes
    /// sleep if needed and subscribes to slot events.
    /// </summary>
    void Start()
    {
        // Read first because LoadItem uses it to choose icons and to pick the character type of
        // unisex items.
        characterTypeId = PhotonManager.instance.HeroSkin;
        hookHandler = defaultBtn.GetComponent<HookHandler>();
        userId = FirebaseManager.instance.AuthId;
        // Only a user with nothing saved gets the catch block's fresh inventory. Any other failure
        // while loading or applying the saved data is not caught, so the saved data is kept.
        try
        {
            data = FirebaseManager.instance.LoadInventory(userId);
            playerStats.Sleep = data.sleep;
            playerStats.Thirst = data.thirst;
            playerStats.Hungry = data.hungry;
            playerStats.Health = data.health;
            // The first start on a device without the HP key sets health to 1 once and stores the
            // key, which overrides the loaded health.
            if (!PlayerPrefs.HasKey("HP")) { playerStats.Health = 1f; PlayerPrefs.SetInt("HP", 1); }
            imSleep = data.sleeping;
            // Level is set before Exp, so a saved experience of 100 or more raises the loaded
            // level by one.
            Level = data.level;
            Exp = data.experience;
            // A position below -5 is treated as having fallen out of the world: y becomes 0.5, and
            // with the 0.3 added below the player is placed at y 0.8.
            if (data.positionY < -5)
                data.positionY = 0.5f;
            playerController.ResetPosition(new Vector3(data.positionX, data.positionY+0.3f,data.positionZ));
            // Items are rebuilt in saved order, so items[i] lines up with db_items[i].
            if (data.db_items.Count > 0)
            {
                for (int i = 0; i < data.db_items.Count; i++)
                    LoadItem(i);
            }
        }
        catch (KeyNotFoundException)
        {
            // Fallback for a new user: empty data, one starting item taken from
            // template index 82, level 1, and a random spawn near the origin.
            data = new InventoryData();
            // Index 82 needs at least 83 templates in itemsObject; with fewer the indexer throws.
            AddItem(itemsObject[82],0f);
            Level = 1;
            Respawn();
        }

        // Resumes a sleep that was saved in progress, with the same duration formula as the
        // Hammock button.
        if (imSleep)
            StartCoroutine(Sleep(20 - playerStats.Sleep * 10));

        // Slot drop and hide-tooltip events are wired after loading, on both the saved path and
        // the new-user path.
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].OnDropEvent += Drop;
            slots[i].OnHideTooltipEvent += HideTooltip;
        }
    }

    /// <summary>
    /// Editor callback. Fills slots from slotsParent only when the list is empty, in
    /// GetComponentsInChildren order, so reordering the slot hierarchy and refilling changes which
    /// slot each saved slot_id refers to.
    /// </summary>
    private void OnValidate()
    {
        if (slotsParent != null && slots.Count == 0)
        {
            Slot[] finded = slotsParent.GetComponentsInChildren<Slot>();
            for (int i = 0; i < finded.Length; i++)
                slots.Add(finded[i]);
            
        }

        // Keeps every template's itemId equal to its list index, which LoadItem relies on when it
        // uses the saved item_id as an index.
        if (itemsObject.Count > 0)
        {
            for (int i = 0; i < itemsObject.Count; i++)
                itemsObject[i].itemId = i;            
        }
    }

    /// <summary>
    /// Places the player at a random point with x and z each between -1.5 and 1.5, at height 0.5.
    /// </summary>
    public void Respawn()
    {
        playerController.ResetPosition(new Vector3(Random.Range(-1.5f,1.5f), 0.5f, Random.Range(-1.5f, 1.5f)));
    }

    /// <summary>
    /// Counts frame time toward the next automatic save.
    /// </summary>
    void Update()
    {
        if (autosave < autoSaveTimer)
        {
            autosave += Time.deltaTime;
            // Saves five seconds early and restarts the counter from 0, so with the default 60 a
            // save runs roughly every 55 seconds of play.
            if (autosave >= autoSaveTimer - 5)
            {
                autosave = 0f;
                SaveInventory();
                Debug.Log("Auto-save!");
            }
        }
    }

    #endregion

    #region Inventory Methods

    /// <summary>
    /// Rebuilds the stack at listIndex of data.db_items. It creates an Item under the saved slot,
    /// copies the template fields for the saved item_id, restores the count or the wear, and
    /// subscribes the handlers.
    /// </summary>
    void LoadItem(int listIndex)
    {
        // id indexes itemsObject, so it must be below the template count.
        int id = data.db_items[listIndex].item_id;
        // slot_id must be a valid index into slots. A saved slot that no longer exists throws, and
        // Start stops there with the saved data kept.
        Slot slot = slots[data.db_items[listIndex].slot_id];
        GameObject itemObject = Instantiate(itemPrefab);
        itemObject.transform.SetParent(slot.gameObject.transform);
        itemObject.transform.localPosition = Vector3.zero;
        itemObject.transform.localScale = Vector3.one;

        Item item = itemObject.GetComponent<Item>();
        item.ItemID = id;
        // ItemDB equals the list index, which is the link UpdateData and RemoveItem use.
        item.ItemDB = listIndex;
        item.ItemSlot = data.db_items[listIndex].slot_id;
        item.ItemName = itemsObject[id].itemName;
        // Character type 0 uses the template's woman icon when the template asks for one.
        if (characterTypeId == 0 && itemsObject[id].needWomanTexture) item.ItemIcon = itemsObject[id].itemIconWoman;
        else item.ItemIcon = itemsObject[id].itemIcon;
        item.ItemDescription = itemsObject[id].itemDescription;
        item.IsUseable = itemsObject[id].isUseable;
        item.IsFood = itemsObject[id].isFood;
        item.IsBuildiable = itemsObject[id].isBuildiable;
        item.IsDeterioration = itemsObject[id].isDeterioration;

        // Deteriorating items are single pieces of gear: they keep their saved wear, carry all
        // four bonuses and always count 1.
        if (itemsObject[id].isDeterioration)
        {
            item.ItemDeterioration = data.db_items[listIndex].item_deterioration;
            item.ItemRegenerationBonus = itemsObject[id].regenerationBonus;
            item.ItemEquipmentType = itemsObject[id].itemType;
            item.ItemDefenceBonus = itemsObject[id].defenceBonus;
            item.ItemThirstBonus = itemsObject[id].thirstBonus;
            item.ItemHungryBonus = itemsObject[id].hungryBonus;

            // A unisex template takes the player's type: characterTypeId 1 gives Man and any other
            // value gives Woman.
            if (itemsObject[id].characterType == CharacterType.Unisex)
            {
                if (characterTypeId == 1)
                    item.CharType = CharacterType.Man;
                else item.CharType = CharacterType.Woman;
            }
            else item.CharType = itemsObject[id].characterType;

            // Gear loaded into a typed slot was equipped when saved, so SetStats applies its
            // bonuses and clothing again.
            if (slot.slotType != SlotType.None)
                SetStats(item, true);
            item.ItemCount = 1;
        }
        else
        {
            // Other items are stacks. Only food carries thirst and hunger bonuses, which EatFood
            // uses.
            if (itemsObject[id].isFood)
            {
                item.ItemThirstBonus = itemsObject[id].thirstBonus;
                item.ItemHungryBonus = itemsObject[id].hungryBonus;
            }
            item.ItemCount = data.db_items[listIndex].item_count;
        }

        // Every handler added here is removed again in RemoveItem.
        item.OnClickEvent += Equip;
        item.OnSelectEvent += Select;
        item.OnShowTooltipEvent += ShowTooltip;
        item.OnDragEvent += Drag;
        item.OnEndDragEvent += EndDrag;
        item.OnBeginDragEvent += BeginDrag;
        item.OnUpdateEvent += UpdateData;
        item.OnDestroyEvent += RemoveItem;
        items.Add(item);
    }

    /// <summary>
    /// Adds one template as an item. deterior is the starting wear of gear, where 0 means full wear
    /// at 100.
    /// </summary>
    public void AddItem(ItemPreview item, float deterior)
    {
        // A stackable item that already has a saved entry with a count above 0 is merged. The
        // first live non-deteriorating item with that id gains exactly one, whatever the
        // template's itemCount, and no slot is used.
        if (!item.isDeterioration)
        {
            for (int i = 0; i < data.db_items.Count; i++)
            {
                if (data.db_items[i].item_id == item.itemId && data.db_items[i].item_count > 0)
                {
                    for (int a = 0; a < items.Count; a++)
                    {
                        if (items[a].ItemID == item.itemId && !items[a].IsDeterioration)
                        {
                            items[a].ItemCount++;
                            return;
                        }
                    }
                }
            }
        }
        // Otherwise the item goes into the first slot that has no child, equipment slots included.
        // When every slot is occupied nothing is created and nothing is recorded.
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].transform.childCount == 0)
            {
                GameObject itemObject = Instantiate(itemPrefab);
                itemObject.transform.SetParent(slots[i].gameObject.transform);
                itemObject.transform.localPosition = Vector3.zero;
                itemObject.transform.localScale = Vector3.one;

                Item _item = itemObject.GetComponent<Item>();
                _item.ItemID = item.itemId;
                // This is items.Count before the Add below, so ItemDB matches the index the new
                // entry takes at the end of db_items.
                _item.ItemDB = items.Count;
                _item.ItemSlot = i;
                _item.ItemName = item.itemName;
                if (characterTypeId == 0 && item.needWomanTexture) _item.ItemIcon = item.itemIconWoman;
                else _item.ItemIcon = item.itemIcon;
                _item.ItemDescription = item.itemDescription;
                _item.IsUseable = item.isUseable;
                _item.IsFood = item.isFood;
                _item.IsBuildiable = item.isBuildiable;
                _item.IsDeterioration = item.isDeterioration;

                if (item.isDeterioration)
                {
                    // For example, AddItem(template, 0f) gives 100 wear and AddItem(template,
                    // 37.5f) keeps 37.5.
                    if (deterior == 0) _item.ItemDeterioration = 100f;
                    else _item.ItemDeterioration = deterior;
                    _item.ItemEquipmentType = item.itemType;
                    

                    if (item.characterType == CharacterType.Unisex)
                    {
                        if (characterTypeId == 1)
                            _item.CharType = CharacterType.Man;
                        else _item.CharType = CharacterType.Woman;
                    }
                    else _item.CharType = item.characterType;

                    _item.ItemRegenerationBonus = item.regenerationBonus;
                    _item.ItemDefenceBonus = item.defenceBonus;
                    _item.ItemThirstBonus = item.thirstBonus;
                    _item.ItemHungryBonus = item.hungryBonus;
                    _item.ItemCount = 1;
                }
                else
                {
                    if (item.isFood)
                    {
                        _item.ItemThirstBonus = item.thirstBonus;
                        _item.ItemHungryBonus = item.hungryBonus;
                    }
                    // A stack starts with the template's itemCount; TakeItem changes that field
                    // around this call to choose a different size.
                    _item.ItemCount = item.itemCount;
                }

                _item.OnClickEvent += Equip;
                _item.OnSelectEvent += Select;
                _item.OnShowTooltipEvent += ShowTooltip;
                _item.OnDragEvent += Drag;
                _item.OnEndDragEvent += EndDrag;
                _item.OnBeginDragEvent += BeginDrag;
                _item.OnUpdateEvent += UpdateData;
                _item.OnDestroyEvent += RemoveItem;
                
                items.Add(_item);

                // Appended last, in step with items.Add above, which keeps the two lists aligned.
                data.db_items.Add(new ItemData() { slot_id = _item.ItemSlot, item_id = _item.ItemID, item_count = _item.ItemCount, item_deterioration = _item.ItemDeterioration });
                break;
            }
        }
    }

    /// <summary>
    /// Scales every stackable count by mult and leaves gear alone. Mathf.RoundToInt rounds halves
    /// to the even number, so 7 × 0.5 gives 4 and 5 × 0.5 gives 2.
    /// </summary>
    public void ResurrectionItemsUpdate(float mult)
    {
        if(items.Count > 0)
        {
            // Walks from the end, so earlier indexes stay valid if changing a count removes an
            // item during the loop.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (!items[i].IsDeterioration)
                    items[i].ItemCount = Mathf.RoundToInt(items[i].ItemCount * mult);
            }
        }
    }

    /// <summary>
    /// OnDestroyEvent handler. Removes the stack from both lists at the same index, detaches the
    /// handlers, renumbers ItemDB of the later items and destroys the object. The item must be in
    /// items, because an index of -1 makes RemoveAt throw.
    /// </summary>
    void RemoveItem(Item item)
    {
        int i = items.IndexOf(item);
        data.db_items.RemoveAt(i);
        items[i].OnClickEvent -= Equip;
        items[i].OnSelectEvent -= Select;
        items[i].OnShowTooltipEvent -= ShowTooltip;
        items[i].OnDragEvent -= Drag;
        items[i].OnEndDragEvent -= EndDrag;
        items[i].OnBeginDragEvent -= BeginDrag;
        items[i].OnUpdateEvent -= UpdateData;
        items[i].OnDestroyEvent -= RemoveItem;
        items.Remove(items[i]);
        // For example, removing index 2 of 5 shifts the old items 3 and 4 down, and they get
        // ItemDB 2 and 3.
        for (; i < items.Count; i++) items[i].ItemDB = i;
        Destroy(item.gameObject);
    }

    /// <summary>
    /// Gives _count of the named item. An existing item with that name of any kind gets _count
    /// added. Otherwise the template's itemCount is set to _count while AddItem creates the stack
    /// with that size, then put back. An unknown name does nothing.
    /// </summary>
    public void TakeItem(string _tag, int _count)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].ItemName == _tag)
            {
                items[i].ItemCount += _count;
                return;
            }
        }
        for (int i = 0; i < itemsObject.Count; i++)
        {
            if (itemsObject[i].itemName == _tag)
            {
                int templateCount = itemsObject[i].itemCount;
                itemsObject[i].itemCount = _count;
                AddItem(itemsObject[i],0f);
                itemsObject[i].itemCount = templateCount;
                return;
            }
        }
    }
    
    /// <summary>
    /// Adds _count to the first stackable item with that name. With none, the template is added
    /// through AddItem with the given wear; on that path the stack size is the template's itemCount
    /// and _count is not used.
    /// </summary>
    public void TakeItem(string _tag, int _count, float deterior)
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Gear items are skipped here, so a piece of gear is never merged and always gets its
            // own slot.
            if (items[i].ItemName == _tag && !items[i].IsDeterioration)
            {
                items[i].ItemCount += _count;
                return;
            }
        }
        for (int i = 0; i < itemsObject.Count; i++)
        {
            if (itemsObject[i].itemName == _tag)
            {
                AddItem(itemsObject[i], deterior);
                return;
            }
        }
    }

    /// <summary>
    /// Drops one of the tooltip item. It hides the action button and clears the tool, spawns the
    /// item at dropPoint with its wear, and then either lowers a stack by one or handles gear
    /// through its slot.
    /// </summary>
    public void DropItem()
    {
        // A count of 0 drops nothing.
        if (tooltipItem.ItemCount > 0)
        {
            ActivateButton(tooltipItem.ItemName, null, false, null);
            abserb.SpawnItem(tooltipItem.ItemName, dropPoint.position, tooltipItem.ItemDeterioration);
            // Stacks lose one directly. Gear is unequipped first when equipped, then the first
            // item whose ItemSlot matches loses one.
            if (!tooltipItem.IsDeterioration)
                tooltipItem.ItemCount--;
            else
            {         
                playerController.ChangeTool(tooltipItem.ItemName, false);
                if (tooltipItem.IsEquiped)
                    SetStats(tooltipItem, false);
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].ItemSlot == tooltipItem.ItemSlot)
                    {
                        items[i].ItemCount--;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drop path used by EndDrag for the dragged item. It performs the same spawn and count steps
    /// as the tooltip overload on the given item; SetStats is not called here.
    /// </summary>
    public void DropItem(Item item)
    {
        if (item.ItemCount > 0)
        {
            ActivateButton(item.ItemName, null, false, null);
            abserb.SpawnItem(item.ItemName, dropPoint.position, item.ItemDeterioration);
            if (!item.IsDeterioration)
                item.ItemCount--;
            else
            {
                playerController.ChangeTool(item.ItemName, false);
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].ItemSlot == item.ItemSlot)
                    {
                        items[i].ItemCount--;
                        break;
                    }
                }
            }
        }
    }

    #endregion

    #region Drag_n_Drop Methods

    /// <summary>
    /// Lifts the item out of its slot onto the canvas so it draws above the other UI while it
    /// follows the pointer.
    /// </summary>
    void BeginDrag(Item item)
    {
        if (canvas != null)
        {
            originalSlot = item.transform.parent;
            item.transform.SetParent(canvas.transform, true);
            item.transform.SetAsLastSibling();
            // Raycasts pass through the dragged item, so the slot under the pointer receives the
            // drop instead of the item.
            item.GetComponent<CanvasGroup>().blocksRaycasts = false;
            draggedItem = item;
        }
    }

    /// <summary>
    /// Finishes a drag. If no slot took the item, it is still under the canvas: items from slot 5
    /// or higher go back to their slot, while items from slots 0–4 are dropped into the world one
    /// at a time.
    /// </summary>
    void EndDrag(Item item)
    {
        if(canvas.transform == item.transform.parent)
        {
            if (item.ItemSlot >= 5)
                item.transform.SetParent(originalSlot);
            else
            {
                // A stack larger than one returns to its slot before losing one. A single item
                // stays under the canvas while DropItem lowers its count to 0.
                if (item.ItemCount > 1)
                    item.transform.SetParent(originalSlot);
                DropItem(item);
            }
        }
        // Runs on every path: it recentres the item in whatever parent it has, restores raycasts
        // and clears the drag state that Drop reads.
        item.transform.localPosition = Vector3.zero;
        item.GetComponent<CanvasGroup>().blocksRaycasts = true;
        originalSlot = null;
        draggedItem = null;
    }

    /// <summary>
    /// Moves the item to the world-space position passed by the Item's drag event.
    /// </summary>
    void Drag(Item item,Vector3 movePosition)
    {
        item.transform.position = movePosition;
    }

    /// <summary>
    /// Slot drop handler. It decides from the dragged item's equipment type and the slot's type
    /// whether to move, swap or refuse, keeps equipment bonuses in step, and records the new slot
    /// index.
    /// </summary>
    void Drop(Slot slot)
    {
        if (draggedItem != null)
        {        
            // Matching types: a general item on a general slot, or gear on an equipment slot of
            // its own type.
            if (draggedItem.ItemEquipmentType == slot.slotType)
            {
                // An occupied general slot swaps: the occupant moves to the slot the dragged item
                // left and takes its ItemSlot. Stats are untouched.
                if (slot.transform.childCount != 0 && draggedItem.ItemEquipmentType == SlotType.None)
                {
                    Transform _tr = slot.transform.GetChild(0);
                    _tr.SetParent(originalSlot);
                    _tr.localPosition = Vector3.zero;
                    _tr.GetComponent<Item>().ItemSlot = draggedItem.ItemSlot;
                }
                else if (slot.transform.childCount != 0)
                {
                    // Gear dropped on an occupied slot of its own type also swaps. When the target
                    // slot is typed, the occupant's bonuses are removed and the dragged item's
                    // bonuses are added.
                    Item _item = slot.transform.GetChild(0).GetComponent<Item>();
                    _item.transform.SetParent(originalSlot);
                    _item.transform.localPosition = Vector3.zero;
                    _item.ItemSlot = draggedItem.ItemSlot;
                    if (slot.slotType != SlotType.None)
                    {
                        SetStats(_item, false);
                        SetStats(draggedItem, true);
                    }
                }
                else if (slot.slotType != SlotType.None && slot.transform != originalSlot)
                    SetStats(draggedItem, true);
                
                // Before this point, an empty typed slot other than the starting one adds the
                // dragged item's bonuses; dropping back on the same slot adds nothing.
                draggedItem.transform.SetParent(slot.transform);
            }
            
            else if (draggedItem.ItemEquipmentType != SlotType.None && slot.slotType == SlotType.None)
            {
                // Gear dropped on a general slot. lastType is the type of the slot it came from,
                // which is None when the gear was already in the bag.
                SlotType lastType = originalSlot.GetComponent<Slot>().slotType;

                if (slot.transform.childCount != 0)
                {
                    Item _item = slot.transform.GetChild(0).GetComponent<Item>();
                    // An equipped piece is swapped only with a piece of its own type, because the
                    // other item would land in the equipment slot.
                    if (lastType != SlotType.None && _item.ItemEquipmentType != lastType)
                        return;

                    _item.transform.SetParent(originalSlot);
                    _item.transform.localPosition = Vector3.zero;
                    _item.ItemSlot = draggedItem.ItemSlot;
                    // Leaving an equipment slot in a swap unequips the dragged gear and equips the
                    // same-type occupant, which has just moved into that slot.
                    if (lastType != SlotType.None)
                    {
                        SetStats(draggedItem, false);
                        SetStats(_item, true);
                    }
                }
                else if (lastType != SlotType.None)
                    SetStats(draggedItem, false);

                // Before this point, gear moved from its equipment slot to an empty general slot
                // loses its bonuses.
                draggedItem.transform.SetParent(slot.transform);                
            }

            // A drop on an equipment slot of another type is refused: the item goes back to its
            // slot and ItemSlot is left unchanged.
            if (draggedItem.ItemEquipmentType != slot.slotType && slot.slotType != SlotType.None)
            {
                draggedItem.transform.SetParent(originalSlot);
                return;
            }

            // Records the index of the target slot, which UpdateData copies to slot_id. A slot
            // missing from slots gives -1.
            draggedItem.ItemSlot = slots.IndexOf(slot);
        }
    }

    #endregion

    #region Tooltip

    /// <summary>
    /// Remembers the item so the tooltip's Use and drop actions know what to act on.
    /// </summary>
    void ShowTooltip(Item item)
    {
        tooltip.ShowTooltip(item);
        tooltipItem = item;
    }

    /// <summary>
    /// Slot handler; the slot argument is not used.
    /// </summary>
    public void HideTooltip(Slot item)
    {
        tooltip.HideTooltip();
    }

    #endregion

    #region Equip

    /// <summary>
    /// Tooltip action: general items go to Select and gear goes to Equip.
    /// </summary>
    public void Use()
    {
        if (tooltipItem.ItemEquipmentType == SlotType.None)
            Select(tooltipItem);
        else Equip(tooltipItem);
    }

    /// <summary>
    /// Puts equipment into the slot of its type. Another item already in that slot is moved to the
    /// item's old parent and its bonuses are removed.
    /// </summary>
    void Equip(Item item)
    {
        // Only gear can be equipped; an item of type None is left where it is.
        if (item.ItemEquipmentType != SlotType.None)
        {
            for (int i = 0; i < slots.Count; i++)
            {            
                if (slots[i].slotType == item.ItemEquipmentType)
                {
                    // Skipped when the item already sits in this slot, so re-equipping removes
                    // nothing.
                    if (slots[i].transform.childCount != 0 && item.ItemSlot != i)
                    {
                        Item _item = slots[i].transform.GetChild(0).GetComponent<Item>();
                        _item.ItemSlot = item.ItemSlot;
                        _item.transform.SetParent(item.transform.parent);
                        _item.transform.localPosition = Vector3.zero;
                        SetStats(_item, false);
                    }

                    // Bonuses are added only on a real move, so equipping an already equipped item
                    // does not count them twice.
                    if (item.ItemSlot != i)
                        SetStats(item, true);

                    item.ItemSlot = i;
                    item.transform.SetParent(slots[i].transform);
                    item.transform.localPosition = Vector3.zero;
                    tooltip.HideTooltip();
                }
            }
        }
    }

    /// <summary>
    /// Adds (sum true) or subtracts the item's four bonuses, marks it equipped or not, and updates
    /// the character's clothes. Each true call needs a later false call for the same item, or the
    /// totals keep its bonuses, within the 0–100 and 0–90 clamps.
    /// </summary>
    void SetStats(Item item, bool sum)
    {
        if (sum)
        {
            DefenceValue += item.ItemDefenceBonus;
            ThirstRegenerationValue += item.ItemThirstBonus;
            HungryRegenerationValue += item.ItemHungryBonus;
            HealthRegenerationValue += item.ItemRegenerationBonus;
        }
        else
        {
            DefenceValue -= item.ItemDefenceBonus;
            ThirstRegenerationValue -= item.ItemThirstBonus;
            HungryRegenerationValue -= item.ItemHungryBonus;
            HealthRegenerationValue -= item.ItemRegenerationBonus;
        }
        item.IsEquiped = sum;
        characterClothes.Setup(item, sum);
    }

    #endregion

    #region UpdateInventory

    /// <summary>
    /// OnUpdateEvent handler that copies an item's slot, count and wear into its saved entry.
    /// </summary>
    void UpdateData(Item item)
    {
        if (item.IsDeterioration)
        {
            for (int i = 0; i < data.db_items.Count; i++)
            {
                // Several pieces of gear can share an id, so the entry is picked by id and ItemDB
                // together.
                if (item.ItemID == data.db_items[i].item_id && item.ItemDB == i)
                {
                    data.db_items[i].slot_id = item.ItemSlot;
                    data.db_items[i].item_count = item.ItemCount;
                    data.db_items[i].item_deterioration = item.ItemDeterioration;
                }
            }
        }
        else
        {
            for (int i = 0; i < data.db_items.Count; i++)
            {
                // Stacks are matched by id alone: every entry with this item_id receives this
                // item's values.
                if (item.ItemID == data.db_items[i].item_id)
                {
                    data.db_items[i].slot_id = item.ItemSlot;
                    data.db_items[i].item_count = item.ItemCount;
                    data.db_items[i].item_deterioration = item.ItemDeterioration;
                }
            }
        }
    }

    /// <summary>
    /// Copies player stats, the sleep flag, level, experience and position into data, then hands it
    /// to FirebaseManager together with the item entries already kept current.
    /// </summary>
    void SaveInventory()
    {
        data.thirst = playerStats.Thirst;
        data.hungry = playerStats.Hungry;
        data.health = playerStats.Health;
        data.sleep = playerStats.Sleep;
        data.sleeping = imSleep;
        data.level = level;
        data.experience = exp;
        data.positionX = playerController.transform.position.x;
        data.positionY = playerController.transform.position.y;
        data.positionZ = playerController.transform.position.z;
        FirebaseManager.instance.SaveInventory(userId, data);
    }

    /// <summary>
    /// Saves, then reads the stored data back into data.
    /// </summary>
    void OnDestroy()
    {
        SaveInventory();
        data = FirebaseManager.instance.LoadInventory(userId);
    }

    /// <summary>
    /// Saves when the application is paused, not when it resumes.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause) SaveInventory();
    }

    void OnApplicationQuit()
    {
       SaveInventory();
    }

    #endregion

    #region TransferData

    /// <summary>
    /// Returns the count of the first item with exactly this name, or 0 if there is none.
    /// </summary>
    public int GetItemCount(string name)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].ItemName.Equals(name))
                return items[i].ItemCount;
        }
        return 0;
    }

    /// <summary>
    /// Adds val to the count of every item with this name, so a negative val subtracts. With no
    /// match nothing happens and no item is created.
    /// </summary>
    public void SetItemCount(string name, int val)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].ItemName.Equals(name))
                items[i].ItemCount += val;
        }
    }

    #endregion

    /// <summary>
    /// Player character type from PhotonManager.HeroSkin, set in Start: 0 selects woman icons, and
    /// 1 makes unisex gear Man.
    /// </summary>
    int characterTypeId;

    /// <summary>
    /// Set once the Scrap threshold has been reported; see the Scraps setter.
    /// </summary>
    bool isChecked = false;

    /// <summary>
    /// OnSelectEvent handler, also reached from Use. Buildable items show the hammer, a selection
    /// during building hides it, food shows the eat button, and other usable items open the tool
    /// case of ActivateButton under their own name. An item matching none of these leaves the
    /// action button as it was.
    /// </summary>
    void Select(Item item)
    {
        if (item.IsBuildiable)
        {
            ActivateButton("Build", hammerBtn, true, item);
            // The hammer depends on the level: 1–3 gives Hammer1, 4–9 gives Hammer2 and 10 or more
            // gives Hammer3, so level 7 gives Hammer2.
            if (level <= 3)
            {
                buildBtn.image.sprite = hammer1;
                playerController.ChangeTool("Hammer1", true);
            }
            else if(level > 3 && level < 10)
            {
                buildBtn.image.sprite = hammer2;
                playerController.ChangeTool("Hammer2", true);
            }
            else if(level >= 10)
            {
                buildBtn.image.sprite = hammer3;
                playerController.ChangeTool("Hammer3", true);
            }
            // Called after ActivateButton, which clears building.IsBuilding and IsRemoving on
            // entry.
            building.SelectBuild(item.ItemName);
        }
        else if (building.IsBuilding) ActivateButton("Build", hammerBtn, false, item);
        else if (item.IsUseable) 
        {
            if (item.IsFood)
            {
                // The listener holds this item; each press eats one and hides the button.
                ActivateButton("Food", defaultBtn.transform, true, null);
                defaultBtn.image.sprite = eating_sprite;
                defaultBtn.onClick.RemoveAllListeners();
                defaultBtn.onClick.AddListener(() => {EatFood(item);
                    defaultBtn.gameObject.SetActive(false);
                });
            }
            else ActivateButton(item.ItemName, null, true, item);
        }
    }

    public void HideHammer()
    {
        ActivateButton("Build", hammerBtn, false, null);
    }

    /// <summary>
    /// Eats one: lowers the count, calls AnimatorPlay(3f) and adds the food's thirst and hunger
    /// bonuses to playerStats.
    /// </summary>
    void EatFood(Item item)
    {
        item.ItemCount--;
        // Any name containing Bob, Bob itself included, gives one Bob item back through TakeItem.
        if (item.ItemName.Contains("Bob"))
        {
            TakeItem("Bob", 1);
        }
       
        playerController.AnimatorPlay(3f);
        playerStats.Thirst += item.ItemThirstBonus;
        playerStats.Hungry += item.ItemHungryBonus;
    }

    /// <summary>
    /// Shows one background: 1 default, 2 red, 3 green, and any other id none. ActivateButton uses
    /// 2 when a workstation can be started and 3 when its output can be collected.
    /// </summary>
    private void SwitchBackgroundBtn(int id)
    {
        switch (id)
        {
            case 1:
                defaultBg.SetActive(true);
                redBg.SetActive(false);
                greenBg.SetActive(false);
                break;
            case 2:
                defaultBg.SetActive(false);
                redBg.SetActive(true);
                greenBg.SetActive(false);
                break;
            case 3:
                defaultBg.SetActive(false);
                redBg.SetActive(false);
                greenBg.SetActive(true);
                break;
            default:
                defaultBg.SetActive(false);
                redBg.SetActive(false);
                greenBg.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// The button shown by the last ActivateButton call that showed one; the next call hides it
    /// first.
    /// </summary>
    GameObject previousButton;

    /// <summary>
    /// Resets every tool and building state and hides the previous button. It then picks the button
    /// for nameBtn, sets its sprite and background, rebuilds its click listener around tObject or
    /// item, and shows or hides it by state. A name with no case, or a case whose state check
    /// fails, leaves no button shown.
    /// </summary>
    public void ActivateButton(string nameBtn, Transform tObject, bool state, Item item)
    {
        GameObject objectButton = null;
        SwitchBackgroundBtn(0);
        playerController.DectiveFloat();
        building.IsBuilding = false;
        building.IsRemoving = false;
        // Clearing the tool first means each case starts with no tool in hand; gear cases set
        // their own.
        playerController.ChangeTool(string.Empty, false);
        playerController.AnimatorPlay(0f,false);
        if (hookHandler.enabled) hookHandler.enabled = false;
        // Only one action button is visible at a time.
        if (previousButton != null) previousButton.SetActive(false);
        if (!nameBtn.Contains("Build")) building.IsBuilding = false;
        if (nameBtn != null)
        {
            // Cases that wire a button call RemoveAllListeners first, so a press runs only the
            // newest action. This removes listeners added at runtime only, not ones set in the
            // inspector.
            switch (nameBtn)
            {
                // Torch and WaterWhell objects show their own second child as the button.
                case "Torch":
                    if (tObject != null)
                    {
                        objectButton = tObject.GetChild(1).gameObject;
                    }
                    break;

                case "WaterWhell":
                    if (tObject != null)
                    {
                        objectButton = tObject.GetChild(1).gameObject;
                    }
                    break;

                // Workstation pattern used by Sawmill, Mill, Stove, PotatoTree and Filter. Idle
                // with no progress shows a start button that spends one input; working with
                // progress 1 or more shows a collect button. A station that is working with
                // progress below 1 shows nothing.
                case "Sawmill":
                    if (tObject != null)
                    {
                        Sawmill sm = tObject.GetComponent<Sawmill>();
                        if (!sm.ImWorking && sm.WorkProgress == 0)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = sawEnable;
                            SwitchBackgroundBtn(2);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                // One log starts the saw; with no log the press does nothing and
                                // the button stays open.
                                if (Logs > 0)
                                {
                                    sm.SwitchState(true);
                                    Logs-=1;
                                    defaultBtn.gameObject.SetActive(false);
                                }
                            });
                        }
                        else if (sm.ImWorking && sm.WorkProgress >= 1)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = sawDisable;
                            SwitchBackgroundBtn(3);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                sm.SwitchState(false);
                                // Collecting gives 4 wood.
                                TakeItem("Wood", 4);
                                defaultBtn.gameObject.SetActive(false);
                            });
                        }
                    }
                    break;

                case "Mill":
                    if (tObject != null)
                    {
                        Mill ml = tObject.GetComponent<Mill>();
                        if (!ml.ImWorking && ml.WorkProgress == 0)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = seedSprite;
                            SwitchBackgroundBtn(2);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                // One seed goes in, and collecting gives one flour.
                                if (Seeds > 0)
                                {
                                    ml.SwitchState(true);
                                    Seeds -= 1;
                                    defaultBtn.gameObject.SetActive(false);
                                }
                            });
                        }
                        else if (ml.ImWorking && ml.WorkProgress >= 1)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = flourSprite;
                            SwitchBackgroundBtn(3);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                ml.SwitchState(false);
                                TakeItem("Flour", 1);
                                defaultBtn.gameObject.SetActive(false);
                            });
                        }
                    }
                    break;

                case "Stove":
                    if (tObject != null)
                    {
                        Stove _stove = tObject.GetComponent<Stove>();
                        if (!_stove.ImWorking && _stove.WorkProgress == 0)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = flourSprite;
                            SwitchBackgroundBtn(2);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                // One flour goes in, and collecting gives one bread.
                                if (Flour > 0)
                                {
                                    _stove.SwitchState(true);
                                    Flour -= 1;
                                    defaultBtn.gameObject.SetActive(false);
                                }
                            });
                        }
                        else if (_stove.ImWorking && _stove.WorkProgress >= 1)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = breadSprite;
                            SwitchBackgroundBtn(3);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                _stove.SwitchState(false);
                                TakeItem("Bread", 1);
                                defaultBtn.gameObject.SetActive(false);
                            });
                        }
                    }
                    break;
                case "PotatoTree":
                    if (tObject != null)
                    {
                        GrowPotato potato = tObject.GetComponent<GrowPotato>();
                        if (!potato.ImWorking && potato.WorkProgress == 0)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = potatoSprite;
                            SwitchBackgroundBtn(2);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                if (Potatos > 0)
                                {
                                    potato.SwitchState(true);
                                    Potatos -= 1;
                                    defaultBtn.gameObject.SetActive(false);
                                }
                            });
                        }
                        else if (potato.ImWorking && potato.WorkProgress >= 1)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = potatoSprite;
                            SwitchBackgroundBtn(3);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                potato.SwitchState(false);
                                // Random.Range with ints excludes the upper bound, so the harvest
                                // is 1 to 4 potatoes.
                                TakeItem("Potato", Random.Range(1,5));
                                defaultBtn.gameObject.SetActive(false);
                            });
                        }
                    }
                    break;
                case "Filter":
                    if (tObject != null)
                    {
                        Filtr _filtr = tObject.GetComponent<Filtr>();
                        if (!_filtr.ImWorking && _filtr.WorkProgress == 0)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = filterEnable;
                            SwitchBackgroundBtn(2);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                // One BobSea goes in, and collecting gives one BobNormal.
                                if (BobSea > 0)
                                {
                                    _filtr.SwitchState(true);
                                    BobSea -= 1;
                                    defaultBtn.gameObject.SetActive(false);
                                }
                            });
                        }
                        else if (_filtr.ImWorking && _filtr.WorkProgress >= 1)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = filterDisable;
                            SwitchBackgroundBtn(3);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                _filtr.SwitchState(false);
                                TakeItem("BobNormal", 1);
                                defaultBtn.gameObject.SetActive(false);
                            });
                        }
                    }
                    break;
                case "Cooking":
                    if (tObject != null)
                    {
                        Cooking _cooking = tObject.GetComponent<Cooking>();
                        if (!_cooking.ImWorking && _cooking.WorkProgress == 0)
                        {
                            // An idle cooker shows putCookBtn. Each of its four child buttons
                            // spends one input and passes its cook type: 1 fish, 2 meat, 3 potato,
                            // 4 shark meat.
                            objectButton = putCookBtn.gameObject;

                            putCookBtn.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                            putCookBtn.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                            {
                                if (Fish > 0)
                                {
                                    _cooking.SwitchState(true, 1);
                                    Fish -= 1;
                                    putCookBtn.gameObject.SetActive(false);
                                }
                            });

                            putCookBtn.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                            putCookBtn.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                            {
                                if (Meat > 0)
                                {
                                    _cooking.SwitchState(true, 2);
                                    Meat -= 1;
                                    putCookBtn.gameObject.SetActive(false);
                                }
                            });

                            putCookBtn.GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                            putCookBtn.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                            {
                                if (Potatos > 0)
                                {
                                    _cooking.SwitchState(true, 3);
                                    Potatos -= 1;
                                    putCookBtn.gameObject.SetActive(false);
                                }
                            });

                            putCookBtn.GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
                            putCookBtn.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                            {
                                if (SharkMeat > 0)
                                {
                                    _cooking.SwitchState(true, 4);
                                    SharkMeat -= 1;
                                    putCookBtn.gameObject.SetActive(false);
                                }
                            });
                        }
                        else if (_cooking.ImWorking && _cooking.WorkProgress >= 1)
                        {
                            objectButton = defaultBtn.gameObject;
                            // The collect sprite follows CookType; a value outside 1–4 leaves the
                            // previous sprite in place.
                            switch (_cooking.CookType)
                            {
                                case 1:
                                    defaultBtn.image.sprite = cookingFish;
                                    break;
                                case 2:
                                    defaultBtn.image.sprite = cookingMeat;
                                    break;
                                case 3:
                                    defaultBtn.image.sprite = cookingPotato;
                                    break;
                                case 4:
                                    defaultBtn.image.sprite = cookingShark;
                                    break;
                            }

                            SwitchBackgroundBtn(3);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                // The cooked item matches CookType read at click time. For other
                                // values nothing is given, but the cooker is still reset with
                                // SwitchState(false, 0).
                                switch (_cooking.CookType)
                                {
                                    case 1:
                                        TakeItem("FishCooked", 1);
                                        break;
                                    case 2:
                                        TakeItem("MeatCooked", 1);
                                        break;
                                    case 3:
                                        TakeItem("PotatoCooked", 1);
                                        break;
                                    case 4:
                                        TakeItem("SharkCooked", 1);
                                        break;
                                }                                
                                _cooking.SwitchState(false, 0);
                                defaultBtn.gameObject.SetActive(false);
                            });
                        }
                    }
                    break;
                case "PalmTree":
                    if (tObject != null)
                    {
                        Growing growing = tObject.GetComponent<Growing>();
                        // A palm tree only offers planting, one seed when it is not growing and
                        // has no progress; this case has no collect state.
                        if (!growing.IsGrowing && growing.WorkProgress == 0)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = seedSprite;
                            SwitchBackgroundBtn(2);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                if (Seeds > 0)
                                {
                                    growing.SwitchState(true);
                                    Seeds -= 1;
                                    defaultBtn.gameObject.SetActive(false);
                                }
                            });
                        }
                    }
                    break;
                case "Chest":
                    if (tObject != null)
                    {
                        Chest chest = tObject.GetComponent<Chest>();
                        objectButton = defaultBtn.gameObject;
                        defaultBtn.image.sprite = chestOpen;
                        defaultBtn.onClick.RemoveAllListeners();
                        defaultBtn.onClick.AddListener(() =>
                        {
                            // The sprite follows the value ChestSwitch returns: true shows the
                            // close sprite and false the open one.
                            if (chest.ChestSwitch())
                            {
                                defaultBtn.image.sprite = chestClose;
                            }
                            else
                            {
                                defaultBtn.image.sprite = chestOpen;
                            }
                        });
                    }
                    break;
                case "Build":
                    // Only the hammer button is shown; Select sets its sprite and tool.
                    objectButton = hammerBtn.gameObject;
                    break;
                case "Bob":
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = waterEnable;
                    SwitchBackgroundBtn(2);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() =>
                    {
                        RaycastHit hit;
                        Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);

                        // Fills one Bob with sea water. The 30-unit ray from the camera must hit a
                        // collider tagged Water within hitMask, and a Bob must be in stock.
                        if (Physics.Raycast(ray, out hit, 30f, hitMask))
                        {
                            if (Bob > 0 && hit.collider.tag == "Water")
                            {
                                Bob -= 1;
                                TakeItem("BobSea",1);
                                defaultBtn.gameObject.SetActive(false);
                            }
                        }
                    });
                    break;
                case "FishTrap":
                    if (tObject != null)
                    {
                        FishTrap _fishTrap = tObject.GetComponent<FishTrap>();
                        if (_fishTrap.ImWorking && _fishTrap.WorkProgress >= 1)
                        {
                            objectButton = defaultBtn.gameObject;
                            defaultBtn.image.sprite = fishSprite;
                            SwitchBackgroundBtn(3);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() =>
                            {
                                _fishTrap.SwitchState(false);
                                // Only a finished trap shows a button. Collecting gives 1 or 2
                                // fish, since the int upper bound is excluded.
                                TakeItem("Fish", Random.Range(1, 3));
                                defaultBtn.gameObject.SetActive(false);
                            });
                        }
                    }
                    break;
                case "Food":
                    if(tObject != null)
                    {
                        // tObject is the eat button passed by Select, which set its listener.
                        objectButton = tObject.gameObject;
                    }
                    SwitchBackgroundBtn(1);
                    break;
                case "Hammock":
                    // No button is shown when sleep is above 0.9 or the player is already in bed.
                    if (playerStats.Sleep > 0.9f)
                        objectButton = null;
                    else if (!playerController.InBed)
                    {
                        objectButton = defaultBtn.gameObject;
                        defaultBtn.image.sprite = hammock_sprite;
                        SwitchBackgroundBtn(1);
                        defaultBtn.onClick.RemoveAllListeners();
                        defaultBtn.onClick.AddListener(() => {
                            // Sleep length grows as sleep gets lower: at Sleep 0.3 this is 17,
                            // which Sleep turns into 1.7-second steps.
                            float sleepTime = 20 - playerStats.Sleep * 10;
                            defaultBtn.gameObject.SetActive(false);
                            StartCoroutine(Sleep(sleepTime));
                        });
                    }
                    break;
                // The tool cases share a pattern. The listener captures item, works only while
                // ItemDeterioration is above 0 and lowers it by a fixed step per press. Wear is
                // checked before the step, so the press that takes it to 0 or below also puts the
                // tool away and hides the button.
                case "Crowbar":
                    playerController.ChangeTool(nameBtn,true);
                    // Removal mode is on while the crowbar is out. Each press calls
                    // building.RemoveClick and costs 2 wear, so 100 wear gives 50 removals.
                    building.IsRemoving = true;
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = crowbar;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            building.RemoveClick();
                            if (item.ItemDeterioration <= 2f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            playerController.AnimatorPlay(1f);
                            item.ItemDeterioration -= 2f;
                        }
                    });
                    break;
                // Spears pass a damage value to tools.UseSpear: Spear1 costs 0.2 wear for 10,
                // Spear2 0.1 for 15, Spear3 0.05 for 20 and Spear4 0.02 for 25. At 100 wear Spear1
                // gives 500 strikes.
                case "Spear1":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = spear1;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {                           
                            if (item.ItemDeterioration <= 0.2f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            playerController.AnimatorPlay(4f);
                            item.ItemDeterioration -= 0.2f;
                            tools.UseSpear(10);
                        }
                    });
                    break;
                case "Spear2":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = spear2;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.1f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            playerController.AnimatorPlay(4f);
                            item.ItemDeterioration -= 0.1f;
                            tools.UseSpear(15);
                        }
                    });
                    break;
                case "Spear3":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = spear3;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.05f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            playerController.AnimatorPlay(4f);
                            item.ItemDeterioration -= 0.05f;
                            tools.UseSpear(20);
                        }
                    });
                    break;
                case "Spear4":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = spear4;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.02f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            playerController.AnimatorPlay(4f);
                            item.ItemDeterioration -= 0.02f;
                            tools.UseSpear(25);
                        }
                    });
                    break;
                // The rod needs a Water hit, like the Bob case. Each cast costs 0.02 wear and
                // hides the button.
                case "Rog":
                    playerController.AnimatorPlay(6f, false);
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = fishingRog;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        RaycastHit hit;
                        Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
                        
                        if (Physics.Raycast(ray, out hit, 30f, hitMask))
                        {
                            if (item.ItemDeterioration > 0f && hit.collider.tag == "Water")
                            {
                                item.ItemDeterioration -= 0.02f;
                                playerController.AnimatorPlay(6f,true);
                                defaultBtn.gameObject.SetActive(false);
                            }
                        }
                    });
                    break;
                // Axes call tools.UseAxe: Axe1 costs 0.2 wear for 10, Axe2 0.1 for 15 and Axe3
                // 0.05 for 25.
                case "Axe1":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = axe1;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.2f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            playerController.AnimatorPlay(1f);
                            item.ItemDeterioration -= 0.2f;
                            tools.UseAxe(10);
                        }
                    });
                    break;
                case "Axe2":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = axe2;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.1f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            playerController.AnimatorPlay(1f);
                            item.ItemDeterioration -= 0.1f;
                            tools.UseAxe(15);
                        }
                    });
                    break;
                case "Axe3":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = axe3;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.05f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            playerController.AnimatorPlay(1f);
                            item.ItemDeterioration -= 0.05f;
                            tools.UseAxe(25);
                        }
                    });
                    break;
                // Torches take two presses. The first, if wear is left, takes the torch out, costs
                // 20 wear and swaps the listener for one that puts the torch away and hides the
                // button. Torch2 costs 10 and Torch3 5, so 100 wear lights Torch1 five times.
                case "Torch1":
                    playerController.ChangeTool(string.Empty, false);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = torch1;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            playerController.ChangeTool(nameBtn,true);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() => {
                                defaultBtn.gameObject.SetActive(false);
                                playerController.ChangeTool(string.Empty, false);
                                playerController.AnimatorPlay(2f, false);
                            });
                            playerController.AnimatorPlay(2f,true);
                            item.ItemDeterioration -= 20;
                        } 
                    });
                    break;
                case "Torch2":
                    playerController.ChangeTool(string.Empty, false);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = torch2;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            playerController.ChangeTool(nameBtn, true);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() => {
                                defaultBtn.gameObject.SetActive(false);
                                playerController.ChangeTool(string.Empty, false);
                                playerController.AnimatorPlay(2f, false);
                            });
                            playerController.AnimatorPlay(2f, true);
                            item.ItemDeterioration -= 10;
                        }
                    });
                    break;
                case "Torch3":
                    playerController.ChangeTool(string.Empty, false);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = torch3;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            playerController.ChangeTool(nameBtn, true);
                            defaultBtn.onClick.RemoveAllListeners();
                            defaultBtn.onClick.AddListener(() => {
                                defaultBtn.gameObject.SetActive(false);
                                playerController.ChangeTool(string.Empty, false);
                                playerController.AnimatorPlay(2f, false);
                            });
                            playerController.AnimatorPlay(2f, true);
                            item.ItemDeterioration -= 5f;
                        }
                    });
                    break;
                case "Hook1":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = hook1;
                    SwitchBackgroundBtn(1);
                    // Hooks enable hookHandler, which ActivateButton disables again on its next
                    // call. Per-press wear is 0.2, 0.15, 0.1, 0.05, 0.02 and 0.01 for Hook1 to
                    // Hook6.
                    hookHandler.enabled = true;
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.2f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            item.ItemDeterioration -= 0.2f;
                        }
                    });
                    break;
                case "Hook2":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = hook2;
                    SwitchBackgroundBtn(1);
                    hookHandler.enabled = true;
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.15f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }                            
                            item.ItemDeterioration -= 0.15f;
                        }
                    });
                    break;
                case "Hook3":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = hook3;
                    SwitchBackgroundBtn(1);
                    hookHandler.enabled = true;
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.1f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }                           
                            item.ItemDeterioration -= 0.1f;
                        }
                    });
                    break;
                case "Hook4":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = hook4;
                    SwitchBackgroundBtn(1);
                    hookHandler.enabled = true;
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.05f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }                          
                            item.ItemDeterioration -= 0.05f;
                        }
                    });
                    break;
                case "Hook5":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = hook5;
                    SwitchBackgroundBtn(1);
                    hookHandler.enabled = true;
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.02f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }                            
                            item.ItemDeterioration -= 0.02f;
                        }
                    });
                    break;
                case "Hook6":
                    playerController.ChangeTool(nameBtn, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = hook6;
                    SwitchBackgroundBtn(1);
                    hookHandler.enabled = true;
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        if (item.ItemDeterioration > 0f)
                        {
                            if (item.ItemDeterioration <= 0.01f)
                            {
                                playerController.ChangeTool(string.Empty, false);
                                defaultBtn.gameObject.SetActive(false);
                            }
                            item.ItemDeterioration -= 0.01f;
                        }
                    });
                    break;
                case "Gun":
                    playerController.ChangeTool(nameBtn, true);
                    playerController.AnimatorPlay(8f, true);
                    objectButton = defaultBtn.gameObject;
                    defaultBtn.image.sprite = fireGun;
                    SwitchBackgroundBtn(1);
                    defaultBtn.onClick.RemoveAllListeners();
                    defaultBtn.onClick.AddListener(() => {
                        // Each shot needs wear above 0 and at least one bullet. It costs 0.01 wear
                        // and one bullet, passes 35 to tools.UseSpear and starts the Fire
                        // sequence.
                        if (item.ItemDeterioration > 0f && Bullets > 0)
                        {
                            playerController.AnimatorPlay(10f, true);
                            StartCoroutine(Fire(1f));
                            tools.UseSpear(35);
                            item.ItemDeterioration -= 0.01f;
                            Bullets -= 1;
                        }
                    });
                    break;
            }
        }
        else objectButton = null;

        // A null objectButton shows nothing and leaves previousButton pointing at the button
        // hidden above.
        if (objectButton != null)
        {
            // While building is active, a hide request leaves the button visible and does not
            // replace previousButton.
            if (!state && building.IsBuilding) { }
            else
            {
                objectButton.SetActive(state);
                previousButton = objectButton;
            }
        }
    }

    /// <summary>
    /// Switches the animator to 9 after half of _time and back to 8 after a further full _time;
    /// with 1 second that happens at 0.5 s and at 1.5 s.
    /// </summary>
    IEnumerator Fire(float _time)
    {
        yield return new WaitForSeconds(_time/2);
        playerController.AnimatorPlay(9f, true);
        yield return new WaitForSeconds(_time);
        playerController.AnimatorPlay(8f, true);
    }

    /// <summary>
    /// Sleeps until playerStats.Sleep reaches 1, adding 0.2 per step while the UI is hidden and the
    /// sleep camera is on, then restores everything.
    /// </summary>
    IEnumerator Sleep(float _time)
    {
        // _time arrives as 20 - Sleep × 10 and becomes seconds per step. From Sleep 0.3 it is 1.7
        // s, and 0.3 → 0.5 → 0.7 → 0.9 → 1.1 takes four steps, about 6.8 s.
        _time /= 10;
        sleepEffect.SetActive(true);
        // Set so that a save made during sleep resumes it at the next Start.
        imSleep = true;
        playerUI.HideUI(true);
 
        playerController.InBed = true;
        sleepCamera.SetActive(true);
        while (playerStats.Sleep <1f)
        {
            yield return new WaitForSeconds(_time);
            playerStats.Sleep += 0.2f;
        }
        sleepCamera.SetActive(false);
        playerController.InBed = false;
        playerUI.HideUI(false);
        imSleep = false;
        sleepEffect.SetActive(false);
    }
}
