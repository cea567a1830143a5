/*
 * Keeps a bag of ten ordered item slots, plus separate cook, smith, merchant and XmasItems slots,
 * and reward items gathered in the current scene, reached through a static Instance that Awake
 * sets. SetUp and RollItemSet pick starter templates, and ResetItemsToStarter clones them into the
 * bag. SendItemToBag, SetItemInIndex and RemoveItem edit slots and raise OnBagItemsChange. Every
 * item instance is created under ItemHolder, and ClearItems destroys all of its children before it
 * resets the slots. GenerateSaveData writes this state as JSON, and SlotLoad rebuilds it by
 * looking up each saved ID and reapplying the saved attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class BagData : MonoBehaviour, ItemOwner, IWickedSaveable
{
    public int SelectedShopkeeper { get; set; }
    /// <summary>
    /// CookItem, SmithItemEntry, SmithItemExit and MerchantItem hold instances outside the bag
    /// slots; they are saved and loaded with the bag, but ClearItems resets only MerchantItem,
    /// MerchantRevealed and SmithProgress.
    /// </summary>
    public ItemData CookItem { get; set; }
    public ItemData SmithItemEntry { get; set; }
    public ItemData SmithItemExit { get; set; }
    public int SmithProgress { get; set; }
    public ItemData MerchantItem { get; set; }
    public bool MerchantRevealed { get; set; }
    
    /// <summary>
    /// Parent transform for every item instance this class creates; ClearItems destroys all of its
    /// children.
    /// </summary>
    public Transform ItemHolder;
    /// <summary>
    /// Raised after slot changes; SendItemToBag raises it once through SetItemInIndex and once more
    /// itself.
    /// </summary>
    public Action OnBagItemsChange;

    /// <summary>
    /// Filled by GainReward and emptied on every active scene change through ChangedActiveScene.
    /// </summary>
    public List<ItemData> RewardItems = new List<ItemData>();
    public List<ItemData> XmasItems { get; set; } = new List<ItemData>();

    [SerializeField] private bool debug;
    [SerializeField] private ItemData debugGiveItem;
    /// <summary>
    /// Position matters: null marks an empty slot, and indexes from FindEmptySlotInBag,
    /// SetItemInIndex and GetItemInIndex refer to these places; ClearItems makes it ten nulls,
    /// while SlotLoad takes its length from the saved array.
    /// </summary>
    private List<ItemData> BagItems = new List<ItemData>();
    /// <summary>
    /// Templates from the last RollItemSet, kept so ResetItemsToStarter can clone them again any
    /// number of times.
    /// </summary>
    private List<ItemData> starterItems = new List<ItemData>();
    /// <summary>
    /// Set in Awake; if several BagData objects awake, the last one wins.
    /// </summary>
    public static BagData Instance;
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        SceneManager.activeSceneChanged += ChangedActiveScene;
    }

    /// <summary>
    /// Returns a shallow copy, so callers can change the list without touching the slots, though
    /// the items themselves are shared.
    /// </summary>
    public List<ItemData> GetBagItems()
    {
        return new List<ItemData>(BagItems);
    }
    /// <summary>
    /// Rolls starters in duel mode, or when startBoost is true and the first zone is beaten;
    /// otherwise the bag stays empty after ClearItems.
    /// </summary>
    public void SetUp(bool startBoost = true)
    {
        ClearItems();
        if (DuelProgressManager.IsGameModeDuel || (startBoost && ZonesManager.Instance.ZonesData[0].Status == ZoneStates.Beaten))
        {
            RollItemSet();
        }
    }

    public void RollItemSet()
    {
        // The third entry is a cake only during the birthday event outside duel mode, and null
        // otherwise.
        starterItems = new List<ItemData> { ItemManager.Instance.GetRandomOfTierUsingFavorites("epic"), ItemManager.Instance.GetRandomOfTierUsingFavorites("rare"), EventSetter.Instance.Event == EventOptions.BirthDay && !DuelProgressManager.IsGameModeDuel ? ItemManager.Instance.GetRandomCake() : null };
        ResetItemsToStarter();
    }

    public void ResetItemsToStarter()
    {
        ClearItems();
        // In the "Tutorial" game mode the bag stays empty even when starters exist.
        if (WickedSaveManager.CurrentGameMode == "Tutorial") return;
        for (int i = 0; i < starterItems.Count; i++)
        {
            if (starterItems[i] == null) continue;
            ItemData item = Instantiate(starterItems[i], ItemHolder);
            BagItems[i] = item;
        }
        OnBagItemsChange?.Invoke();
    }

    private void ClearItems()
    {
        MerchantRevealed = false;
        MerchantItem = null;
        SmithProgress = 0;
        foreach (Transform child in ItemHolder)
        {
            Destroy(child.gameObject);
        }
        BagItems = new List<ItemData> { null, null, null, null, null, null, null,  null, null, null};
        OnBagItemsChange?.Invoke();
    }

    /// <summary>
    /// Returns the first null slot or -1; for example [A, null, B, …] gives 1.
    /// </summary>
    public int FindEmptySlotInBag()
    {
        int index = 0;
        foreach (var item in BagItems)
        {
            if (item == null)
            {
                return index;
            }

            index++;
        }

        return -1;
    }

    /// <summary>
    /// Returns false when the bag is full; the item is not placed and the caller keeps it.
    /// </summary>
    public bool SendItemToBag(ItemData _item)
    {
        int index = FindEmptySlotInBag();

        if (index != -1)
        {
            SetItemInIndex(_item, index);
        }
        
        // The shop bag view is refreshed whether or not the item fit.
        var shopBag = ShopBag.Instance;
        if (shopBag != null)
        {
            shopBag.Refresh();
        }    

        OnBagItemsChange?.Invoke();

        return index != -1;
    }

    public bool IsBagFull() => FindEmptySlotInBag() == -1;

    /// <summary>
    /// Nulls are skipped and the most costly items go first, so when space runs short the cheaper
    /// ones are turned into gold; with one free slot and costs 5 and 3, the 5 goes into the bag and
    /// the 3 is sold for its sell value.
    /// </summary>
    public void SendItemsToBag(List<ItemData> items)
    {
        foreach (var item in items.Where(x => x != null).OrderByDescending(x => x.Cost))
        {
            if (!SendItemToBag(item))
            {
                ShopData.Instance.ChangeGold(item.GetSellValue(), false);
            }
        }
    }

    /// <summary>
    /// Clears only the first slot holding this exact item, and does not destroy it; the change
    /// event fires even when the item is not found.
    /// </summary>
    public void RemoveItem(ItemData item)
    {
        int index = BagItems.FindIndex(x=>x==item);
        if(index!=-1)
            BagItems[index] = null;
        
        OnBagItemsChange?.Invoke();
    }

    /// <summary>
    /// No bounds check: an index outside 0 to Count-1 throws ArgumentOutOfRangeException. The item
    /// is not moved under ItemHolder.
    /// </summary>
    public void SetItemInIndex(ItemData _itemData, int _index)
    {
        BagItems[_index] = _itemData;
        OnBagItemsChange?.Invoke();
    }

    public void GainReward(ItemData itemData)
    {
        RewardItems.Add(itemData);
    }

    private void ChangedActiveScene(Scene a, Scene b)
    {
        RewardItems.Clear();
    }
    public ItemData GetItemInIndex(int _index)
    {
        return BagItems[_index];
    }
    
    /// <summary>
    /// Returns the first basic item below max level in slot order, or null.
    /// </summary>
    public ItemData HasUpgradableItem()
    {
        foreach (ItemData item in BagItems)
        {
            if (item != null && item.IsBasic && !item.IsMaxLevel())
            {
                return item;
            }
        }
        
        return null;
    }
    
    private void GiveDebugItem()
    {
        if (!debugGiveItem)
        {
            print("Debug Item not set");
            return;
        }

        // Clones the duel-safe reference of the template under ItemHolder before sending it to the
        // bag.
        ItemData item = Instantiate(debugGiveItem.GetDuelSafeRef(), ItemHolder);
        SendItemToBag(item);
        var shopBag = ShopBag.Instance;
        if (shopBag!=null)
        {
            shopBag.Refresh();
        }
    }

    public string GetKey() => "BagData";
    /// <summary>
    /// Only run-scoped data is saved; both global and local non-run calls return null.
    /// </summary>
    public JObject GetSavableDataGlobal()
    {
        return null;
    }

    public JObject GetSavableDataGlobalRun()
    {
        return GenerateSaveData();
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }
    public JObject GetSavableDataLocalRun()
    {
        return GenerateSaveData();
    }

    /// <summary>
    /// Both run-scoped save calls build their object here, so they store the same shape.
    /// </summary>
    private JObject GenerateSaveData()
    {
        var savableData = new JObject();

        JArray itemsList = new JArray();
        // Empty slots are written as JSON null so that SlotLoad puts items back at the same
        // indexes.
        foreach (var item in BagItems)
        {
            if (item == null)
            {
                itemsList.Add(null);
                continue;
            }
            SaveItemData dataItem = new SaveItemData()
            {
                ID = item.ID
            };
            if (item.TryGetComponent(out AttributeController att))
            {
                dataItem.Attributes = att.GetSavableData();
            }
            itemsList.Add(JToken.FromObject(dataItem));
        }
        savableData.Add("BagItems", itemsList);

        JArray xmasItemsList = new JArray();
        foreach (var item in XmasItems)
        {
            if (item == null)
            {
                xmasItemsList.Add(null);
                continue;
            }
            SaveItemData dataItem = new SaveItemData()
            {
                ID = item.ID
            };
            if (item.TryGetComponent(out AttributeController att))
            {
                dataItem.Attributes = att.GetSavableData();
            }
            xmasItemsList.Add(JToken.FromObject(dataItem));
        }

        // Pads to at least three entries, so one saved Xmas item gives [item, null, null]; longer
        // lists are not cut.
        while (xmasItemsList.Count < 3)
        {
            xmasItemsList.Add(null);
        }
        
        savableData.Add("XmasItems", xmasItemsList);
        savableData.Add("xmasPermanence", XmasPermanence.ActualPoints);
        savableData.Add("xmasPermanenceHasSlept", XmasPermanence.HasSlept);
        
        // An absent item is written as an empty object; SlotLoad skips any object without an "ID".
        JObject cookItemObj = new JObject();
        if (CookItem)
        {
            cookItemObj.Add("ID", CookItem.ID);
            if (CookItem.TryGetComponent(out AttributeController att))
            {
                cookItemObj.Add("Attributes", JToken.FromObject(att.GetSavableData()));
            }
        }
        savableData.Add("CookItem", cookItemObj);

        cookItemObj = new JObject();
        if (SmithItemEntry)
        {
            cookItemObj.Add("ID", SmithItemEntry.ID);
            if (SmithItemEntry.TryGetComponent(out AttributeController att))
            {
                cookItemObj.Add("Attributes", JToken.FromObject(att.GetSavableData()));
            }
        }
        savableData.Add("SmithItemEntry", cookItemObj);

        cookItemObj = new JObject();
        if (SmithItemExit)
        {
            cookItemObj.Add("ID", SmithItemExit.ID);
            if (SmithItemExit.TryGetComponent(out AttributeController att))
            {
                cookItemObj.Add("Attributes", JToken.FromObject(att.GetSavableData()));
            }
        }
        savableData.Add("SmithItemExit", cookItemObj);
        savableData.Add("SmithProgress", SmithProgress);

        cookItemObj = new JObject();
        if (MerchantItem)
        {
            cookItemObj.Add("ID", MerchantItem.ID);
            if (MerchantItem.TryGetComponent(out AttributeController att))
            {
                cookItemObj.Add("Attributes", JToken.FromObject(att.GetSavableData()));
            }
        }
        savableData.Add("MerchantItem", cookItemObj);
        savableData.Add("MerchantRevealed", MerchantRevealed);
        savableData.Add("SelectedShopkeeper", SelectedShopkeeper);
        return savableData;
    }

    public void LegacyLoad()
    {
    }
    public void FirstLoad()
    {
        SlotLoad();
    }

    /// <summary>
    /// Resets every field to its default first, so keys missing from the save leave defaults rather
    /// than earlier values.
    /// </summary>
    public void SlotLoad()
    {
        // Clears the bag and destroys the existing item instances under ItemHolder before new ones
        // are created there.
        ClearItems();
        var saveData = WickedSaveManager.GetGameModeData(GetKey());

        XmasItems = new List<ItemData> { null, null, null };
        SelectedShopkeeper = 0;  
        CookItem = null;
        SmithItemEntry = null;
        SmithItemExit = null;
        SmithProgress = 0;
        MerchantItem = null;
        MerchantRevealed = false;
        BagItems = new List<ItemData> { null, null, null, null, null, null, null,  null, null, null};

        if (saveData.TryGetValue("SelectedShopkeeper", value: out var target))
        {
            SelectedShopkeeper = (int)target;
        }

        if (saveData.TryGetValue("CookItem", value: out target))
        {
            JObject itemSavable = (JObject)target;
            // An empty object from GenerateSaveData has no "ID", so it leaves CookItem null.
            if (itemSavable.Type!= JTokenType.Null && itemSavable["ID"] != null)
            {
                string ID = (string)itemSavable["ID"];
                ItemData cookRef = ItemManager.Instance.GetItemByID(ID);
                // An ID that ItemManager no longer knows is dropped silently.
                if (cookRef != null)
                {
                    var newCookItem = Instantiate(cookRef, ItemHolder);
                    if (newCookItem.TryGetComponent(out AttributeController attributesFront))
                    {
                        attributesFront.LoadSavableData(itemSavable["Attributes"].ToObject<List<AttKeyValue>>());
                    }
                    CookItem = newCookItem;
                }
            }
        }
        if (saveData.TryGetValue("SmithItemEntry", value: out target))
        {
            JObject itemSavable = (JObject)target;
            if (itemSavable.Type!= JTokenType.Null && itemSavable["ID"] != null)
            {
                string ID = (string)itemSavable["ID"];
                ItemData targetRef = ItemManager.Instance.GetItemByID(ID);
                if (targetRef != null)
                {
                    var newItem = Instantiate(targetRef, ItemHolder);
                    if (newItem.TryGetComponent(out AttributeController attributesFront))
                    {
                        attributesFront.LoadSavableData(itemSavable["Attributes"].ToObject<List<AttKeyValue>>());
                    }
                    SmithItemEntry = newItem;
                }
            }
        }
        if (saveData.TryGetValue("SmithItemExit", value: out target))
        {
            JObject itemSavable = (JObject)target;
            if (itemSavable.Type!= JTokenType.Null && itemSavable["ID"] != null)
            {
                string ID = (string)itemSavable["ID"];
                ItemData targetRef = ItemManager.Instance.GetItemByID(ID);
                if (targetRef != null)
                {
                    var newItem = Instantiate(targetRef, ItemHolder);
                    if (newItem.TryGetComponent(out AttributeController attributesFront))
                    {
                        attributesFront.LoadSavableData(itemSavable["Attributes"].ToObject<List<AttKeyValue>>());
                    }
                    SmithItemExit = newItem;
                }
            }
        }
        if (saveData.TryGetValue("SmithProgress", value: out target))
        {
            SmithProgress = (int)target;
        }
        if (saveData.TryGetValue("MerchantItem", value: out target))
        {
            JObject itemSavable = (JObject)target;
            if (itemSavable.Type!= JTokenType.Null && itemSavable["ID"] != null)
            {
                string ID = (string)itemSavable["ID"];
                ItemData targetRef = ItemManager.Instance.GetItemByID(ID);
                if (targetRef != null)
                {
                    var newItem = Instantiate(targetRef, ItemHolder);
                    if (newItem.TryGetComponent(out AttributeController attributesFront))
                    {
                        attributesFront.LoadSavableData(itemSavable["Attributes"].ToObject<List<AttKeyValue>>());
                    }
                    MerchantItem = newItem;
                }
            }
        }
        if (saveData.TryGetValue("MerchantRevealed", value: out target))
        {
            MerchantRevealed = (bool)target;
        }
        // Unknown IDs and nulls keep their index as null entries, and padding brings the list to
        // at least three.
        if (saveData.TryGetValue("XmasItems", value: out target))
        {
            XmasItems.Clear();
            foreach (var potion in (JArray)target)
            {
                if (potion.Type == JTokenType.Null)
                {
                    XmasItems.Add(null);
                    continue;
                }

                string ID = (string)potion["ID"];
                ItemData potionRef = ItemManager.Instance.GetItemByID(ID);
                if (potionRef == null)
                {
                    XmasItems.Add(null);
                    continue;
                }

                var newPotion = Instantiate(potionRef, ItemHolder);
                if (newPotion.TryGetComponent(out AttributeController attributes))
                {
                    attributes.LoadSavableData(potion["Attributes"].ToObject<List<AttKeyValue>>());
                }
                XmasItems.Add(newPotion);
            }

            while (XmasItems.Count < 3)
            {
                XmasItems.Add(null);
            }
        }

        if (saveData.TryGetValue("xmasPermanence", value: out target))
        {
            XmasPermanence.ActualPoints = (int)target;
        }

        if (saveData.TryGetValue("xmasPermanenceHasSlept", value: out target))
        {
            XmasPermanence.HasSlept = (bool)target;
        }

        // Without saved bag items the bag stays at ten empty slots and the IsFromShop pass is
        // skipped.
        if (!saveData.TryGetValue("BagItems", value: out target))
            return;
        
        // The loaded bag has as many slots as the saved array, with nulls wherever the entry was
        // null or its ID was unknown.
        BagItems.Clear();
        foreach (var item in (JArray)target)
        {
            if (item.Type == JTokenType.Null)
            {
                BagItems.Add(null);
                continue;
            }
            string ID = (string)item["ID"];
            ItemData itemRef = ItemManager.Instance.GetItemByID(ID);
            if (itemRef == null)
            {
                BagItems.Add(null);
                continue;
            }
            var newItem = Instantiate(itemRef, ItemHolder);
            if (newItem.TryGetComponent(out AttributeController attributes))
            {
                attributes.LoadSavableData(item["Attributes"].ToObject<List<AttKeyValue>>());
            }
            BagItems.Add(newItem);
        }

        foreach (var item in BagItems.Where(item => item != null))
        {
            item.IsFromShop = true; // This must be done last item by item so the attribute is set.
        }
    }

}
