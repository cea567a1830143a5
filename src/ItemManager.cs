/*
 * Builds and serves the game's item pools. The serialized item list is split once into per-rarity
 * reference lists. These are filtered into allowed lists by lock state and the current mode's ban
 * list, then into current lists by the player's removed item IDs. Random draws pick a rarity from
 * a per-tier or per-duel-turn weight table, or from a caller's thresholds, and then pick from the
 * matching list. Player removals and favorites are kept as ID sets that are saved per run, read
 * back in SlotLoad, and every change to them rebuilds the pools through ReloadCurrentItemLists.
 * The same class also totals party-wide attribute values from equipped items and applies them,
 * optionally scaled, to attribute controllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Implements IWickedSaveable so the save system can call FirstLoad, SlotLoad and the
/// GetSavableData methods; GetKey names the save section it reads and writes.
/// </summary>
public class ItemManager : MonoBehaviour, IWickedSaveable
{
    /// <summary>
    /// Master item database; an item's position here becomes its Index and ID in SetIndexes, so the
    /// order must stay stable for saved IDs to keep pointing at the same items.
    /// </summary>
    [SerializeField] public List<ItemData> itemList = new List<ItemData>();
    /// <summary>
    /// Source for GetRandomCake, drawn from directly with no lock, ban or removal filtering.
    /// </summary>
    [SerializeField] private List<ItemData> CakesList = new List<ItemData>();
    /// <summary>
    /// Every merchant item is added to both ban lists in PrepareCoreLists, so it never reaches the
    /// allowed or current pools and is drawn only through GetMerchantItem.
    /// </summary>
    [SerializeField] private List<ItemData> MerchantList = new List<ItemData>();
    /// <summary>
    /// Source for GetRandomEventItem, drawn from without any filtering.
    /// </summary>
    [SerializeField] private List<ItemData> HalloweenList = new List<ItemData>();

    /// <summary>
    /// Indexed by RarityStringToSpriteBorder: slot 0 is the fallback for unknown rarities and slots
    /// 1 to 6 follow common, rare, epic, legendary, unique, consumable, so it needs at least seven
    /// entries.
    /// </summary>
    [SerializeField] public Sprite[] rarityBorders;
    /// <summary>
    /// Same seven-slot layout as rarityBorders, read by RarityStringToColor.
    /// </summary>
    [SerializeField] private Color[] rarityColor;
    /// <summary>
    /// Items kept out of every pool outside Duel mode: all merchant items plus those flagged
    /// DuelOnly.
    /// </summary>
    private static List<ItemData> NormalBannedItems = new List<ItemData>();
    /// <summary>
    /// Items kept out of every pool in Duel mode: all merchant items plus those flagged DuelBanned.
    /// </summary>
    private static List<ItemData> DuelBannedItems = new List<ItemData>();
    /// <summary>
    /// Working set of still-locked items, rebuilt by SlotLoad from LockedItemsReference minus
    /// achievement unlocks and shrunk by UnlockItem; it is emptied in Duel mode.
    /// </summary>
    private static List<ItemData> LockedItems = new List<ItemData>();
    /// <summary>
    /// IDs the player struck from the pools; the Player* methods keep an ID from being both removed
    /// and favorite, and both sets are saved per run.
    /// </summary>
    private static HashSet<string> PlayerRemovedItemIDs = new HashSet<string>();
    /// <summary>
    /// Only rare and epic IDs are added here, and GetRandomOfTierUsingFavorites draws from them.
    /// </summary>
    private static HashSet<string> FavoritedItemIDs = new HashSet<string>();

    /// <summary>
    /// Reference lists are filled by PrepareCoreLists from itemList and are never filtered; the
    /// common through unique lists are sorted by PriorityInCompendium.
    /// </summary>
    private static List<ItemData> ItemListCommonReference = new List<ItemData>();
    private static List<ItemData> ItemListRareReference = new List<ItemData>();
    private static List<ItemData> ItemListEpicReference = new List<ItemData>();
    private static List<ItemData> ItemListLegendaryReference = new List<ItemData>();
    public static List<ItemData> ItemListUniqueReference = new List<ItemData>();
    public static List<ItemData> ItemListConsumableReference = new List<ItemData>();
    /// <summary>
    /// Basic consumables, a subset of the consumable reference list; food draws read it directly,
    /// so locks and bans do not apply.
    /// </summary>
    private static List<ItemData> ItemListFoodReference = new List<ItemData>();
    /// <summary>
    /// Decoration items go only here and are kept out of every rarity, lock and ban list.
    /// </summary>
    private static List<ItemData> ItemListDecorationReference = new List<ItemData>();
    /// <summary>
    /// Every non-removed, non-decoration item flagged Locked; SlotLoad copies it into LockedItems.
    /// </summary>
    private static List<ItemData> LockedItemsReference = new List<ItemData>();

    /// <summary>
    /// Allowed lists are the reference lists minus locked and mode-banned items, replaced on each
    /// ReloadCurrentItemLists.
    /// </summary>
    private static List<ItemData> ItemListCommonAllowed = new List<ItemData>();
    private static List<ItemData> ItemListRareAllowed = new List<ItemData>();
    private static List<ItemData> ItemListEpicAllowed = new List<ItemData>();
    private static List<ItemData> ItemListLegendaryAllowed = new List<ItemData>();
    private static List<ItemData> ItemListUniqueAllowed = new List<ItemData>();
    private static List<ItemData> ItemListConsumableAllowed = new List<ItemData>();

    /// <summary>
    /// Current lists also drop player-removed IDs; only the four base rarities have one, so unique
    /// and consumable draws use the allowed lists and ignore removals.
    /// </summary>
    private static List<ItemData> ItemListCommonCurrent = new List<ItemData>();
    private static List<ItemData> ItemListRareCurrent = new List<ItemData>();
    private static List<ItemData> ItemListEpicCurrent = new List<ItemData>();
    private static List<ItemData> ItemListLegendaryCurrent = new List<ItemData>();
    public static ItemManager Instance;
    /// <summary>
    /// Raised after each party attribute change with the key, the delta applied, and true for a
    /// removal or false for an addition.
    /// </summary>
    public Action<string, AttributeValue, bool> OnPartyAttributeChange;

    /// <summary>
    /// Running party totals per attribute key; an entry is dropped once a removal brings both of
    /// its parts to zero.
    /// </summary>
    private Dictionary<string, AttributeValue> partyAttributeValues = new Dictionary<string, AttributeValue>();

    private void Awake()
    {
        // Keeps one instance across scenes: a later copy destroys its own object and skips
        // indexing, so the original's state stays in place.
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // IDs must be assigned before any lookup by ID can work.
        SetIndexes();
    }

    void SetIndexes()
    {
        // Example: the third entry gets Index 2 and ID "2".
        for (int i = 0; i < itemList.Count; i++)
        {
            var _itemData = itemList[i];
            _itemData.Index = i;
            _itemData.ID = i.ToString();
        }
    }
    
    /// <summary>
    /// Returns the shared list itself, not a copy.
    /// </summary>
    public static List<ItemData> GetLockedItems()
    {
        return LockedItems;
    }

    /// <summary>
    /// Keys here are capitalized, unlike the lowercase rarity strings used elsewhere, and any other
    /// key throws NotImplementedException. ReloadCurrentItemLists replaces these lists instead of
    /// editing them, so a list returned here no longer tracks the pool after a reload.
    /// </summary>
    public static List<ItemData> GetAllowedItems(string listId)
    {
        switch (listId)
        {
            case "Common":
                return ItemListCommonAllowed;
            case "Rare":
                return ItemListRareAllowed;
            case "Epic":
                return ItemListEpicAllowed;
            case "Legendary":
                return ItemListLegendaryAllowed;
            case "Consumable":
                return ItemListConsumableAllowed;
            case "Unique":
                return ItemListUniqueAllowed;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The unlock lasts only until SlotLoad rebuilds LockedItems from the reference list and the
    /// achievement unlocks.
    /// </summary>
    public static void UnlockItem(ItemData itemData)
    {
        if (!itemData) return;

        LockedItems.Remove(itemData);
        ReloadCurrentItemLists();
    }

    public static void PlayerRemoveItem(ItemData itemData)
    {
        // Basic items can never be removed from the pool.
        if (itemData.IsBasic) return;

        // Dropping the favorite first keeps an ID from being both favorite and removed.
        FavoritedItemIDs.Remove(itemData.ID);
        PlayerRemovedItemIDs.Add(itemData.ID);
        ReloadCurrentItemLists();
    }

    public static void PlayerFavoriteItem(ItemData itemData)
    {
        // Only rare and epic items can be favorited; other rarities are ignored with no reload.
        // Favoriting also restores an item that had been removed.
        if (itemData.Rarity is "rare" or "epic")
        {
            PlayerRemovedItemIDs.Remove(itemData.ID);
            FavoritedItemIDs.Add(itemData.ID);
            ReloadCurrentItemLists();
        }
    }

    /// <summary>
    /// Resets an item to neither favorite nor removed; a full reload runs even if the item was in
    /// neither set.
    /// </summary>
    public static void PlayerNeutralItem(ItemData itemData)
    {
        FavoritedItemIDs.Remove(itemData.ID);
        PlayerRemovedItemIDs.Remove(itemData.ID);
        ReloadCurrentItemLists();
    }

    public static bool IsItemFavorite(ItemData itemData)
    {
        return FavoritedItemIDs.Contains(itemData.ID);
    }

    public static bool IsItemPlayerRemoved(ItemData itemData)
    {
        return PlayerRemovedItemIDs.Contains(itemData.ID);
    }

    public Sprite RarityStringToSpriteBorder(string _rarity)
    {
        // The rarity match is case-sensitive, so "Rare" falls through to the slot-0 fallback.
        return _rarity switch
        {
            "common" => rarityBorders[1],
            "rare" => rarityBorders[2],
            "epic" => rarityBorders[3],
            "legendary" => rarityBorders[4],
            "unique" => rarityBorders[5],
            "consumable" => rarityBorders[6],
            _ => rarityBorders[0]
        };
    }

    public Color RarityStringToColor(string _rarity)
    {
        return _rarity switch
        {
            "common" => rarityColor[1],
            "rare" => rarityColor[2],
            "epic" => rarityColor[3],
            "legendary" => rarityColor[4],
            "unique" => rarityColor[5],
            "consumable" => rarityColor[6],
            _ => rarityColor[0]
        };
    }

    /// <summary>
    /// Appends to the shared lists without clearing them and must finish before SlotLoad and
    /// ReloadCurrentItemLists filter them.
    /// </summary>
    private void PrepareCoreLists()
    {
        DuelBannedItems.AddRange(MerchantList);
        NormalBannedItems.AddRange(MerchantList);
        foreach (var itemData in itemList)
        {
            // Removed items are skipped entirely, and decorations are filed separately, bypassing
            // lock, ban and rarity sorting.
            if (itemData.Removed) continue;
            if (itemData.IsDecoration)
            {
                ItemListDecorationReference.Add(itemData);
                continue;
            }

            // Lock and ban flags are recorded apart from rarity, so an item can sit in a rarity
            // list and a ban list at once; the exclusion happens later in ReloadCurrentItemLists.
            if (itemData.Locked) LockedItemsReference.Add(itemData);
            if (itemData.DuelBanned) DuelBannedItems.Add(itemData);
            if (itemData.DuelOnly) NormalBannedItems.Add(itemData);
            // An unrecognized rarity string leaves the item in no rarity list, though its lock and
            // ban flags are still recorded.
            switch (itemData.Rarity)
            {
                case "common":
                    ItemListCommonReference.Add(itemData);
                    break;
                case "rare":
                    ItemListRareReference.Add(itemData);
                    break;
                case "epic":
                    ItemListEpicReference.Add(itemData);
                    break;
                case "legendary":
                    ItemListLegendaryReference.Add(itemData);
                    break;
                case "unique":
                    ItemListUniqueReference.Add(itemData);
                    break;
                case "consumable":
                    ItemListConsumableReference.Add(itemData);
                    // Basic consumables land in both the consumable list and the food list.
                    if (itemData.IsBasicConsumable) ItemListFoodReference.Add(itemData);
                    break;
            }
        }

        // OrderBy is a stable sort, so items with equal PriorityInCompendium keep their itemList
        // order; the consumable and food lists are not sorted.
        ItemListCommonReference =
            ItemListCommonReference.OrderBy(_item => _item.PriorityInCompendium).ToList();
        ItemListRareReference = ItemListRareReference.OrderBy(_item => _item.PriorityInCompendium).ToList();
        ItemListEpicReference = ItemListEpicReference.OrderBy(_item => _item.PriorityInCompendium).ToList();
        ItemListLegendaryReference =
            ItemListLegendaryReference.OrderBy(_item => _item.PriorityInCompendium).ToList();
        ItemListUniqueReference =
            ItemListUniqueReference.OrderBy(_item => _item.PriorityInCompendium).ToList();
    }


    public ItemData GetRandomItem()
    {
        if (itemList.IsEmpty()) print("EMPTY ITEM LIST, ORDER IS DUCKED");
        // Delegates to the progress-weighted draw; the null-conditional passes a null result
        // through.
        return GetRandomItemBasedOnProgress()?.GetDuelSafeRef();
    }

    public static ItemData GetMerchantItem(string rarity)
    {
        // Rarity must match the item's lowercase Rarity string exactly.
        return Instance.MerchantList.Where(x => x.Rarity == rarity).Random().GetDuelSafeRef();
    }

    /// <summary>
    /// Base rarities draw from current lists, which honor player removals; unique and consumable
    /// draw from allowed lists, which do not; any other string draws common.
    /// </summary>
    public ItemData GetRandomOfTier(string rarity)
    {
        return rarity switch
        {
            "common" => ItemListCommonCurrent.Random().GetDuelSafeRef(),
            "rare" => ItemListRareCurrent.Random().GetDuelSafeRef(),
            "epic" => ItemListEpicCurrent.Random().GetDuelSafeRef(),
            "legendary" => ItemListLegendaryCurrent.Random().GetDuelSafeRef(),
            "unique" => ItemListUniqueAllowed.Random().GetDuelSafeRef(),
            "consumable" => ItemListConsumableAllowed.Random().GetDuelSafeRef(),
            _ => ItemListCommonCurrent.Random().GetDuelSafeRef()
        };
    }

    /// <summary>
    /// Same mapping, but the given items are excluded first; Except also yields each remaining item
    /// only once.
    /// </summary>
    public ItemData GetRandomOfTier(string rarity, List<ItemData> removedOptions)
    {
        return rarity switch
        {
            "common" => ItemListCommonCurrent.Except(removedOptions).Random().GetDuelSafeRef(),
            "rare" => ItemListRareCurrent.Except(removedOptions).Random().GetDuelSafeRef(),
            "epic" => ItemListEpicCurrent.Except(removedOptions).Random().GetDuelSafeRef(),
            "legendary" => ItemListLegendaryCurrent.Except(removedOptions).Random().GetDuelSafeRef(),
            "unique" => ItemListUniqueAllowed.Except(removedOptions).Random().GetDuelSafeRef(),
            "consumable" => ItemListConsumableAllowed.Except(removedOptions).Random().GetDuelSafeRef(),
            _ => ItemListCommonCurrent.Except(removedOptions).Random().GetDuelSafeRef()
        };
    }

    private List<ItemData> GetFavoriteItems()
    {
        // Each favorite ID is resolved by GetItemByID's scan of itemList.
        return FavoritedItemIDs.Select(index => GetItemByID(index)).ToList();
    }

    private List<ItemData> GetRemovedItems()
    {
        return PlayerRemovedItemIDs.Select(index => GetItemByID(index)).ToList();
    }

    public ItemData GetRandomOfTierUsingFavorites(string rarity)
    {
        // Favorites are not checked against locks, bans or the current mode. If none match the
        // rarity, the draw falls back to the normal tier pool.
        var favoriteItems = GetFavoriteItems().Where(item => item.Rarity == rarity);
        if (favoriteItems.IsEmpty())
        {
            return GetRandomOfTier(rarity).GetDuelSafeRef();
        }

        return favoriteItems.Random().GetDuelSafeRef();
    }

    public ItemData GetRandomFood()
    {
        return GetRandomFood(new List<ItemData>());
    }

    public ItemData GetRandomFood(List<ItemData> removedOptions)
    {
        // Food comes straight from the reference list, so locks, bans and player removals do not
        // affect it.
        return ItemListFoodReference.Except(removedOptions).Random().GetDuelSafeRef();
    }

    public ItemData GetRandomCake()
    {
        return GetRandomCake(new List<ItemData>());
    }

    public ItemData GetRandomCake(List<ItemData> removedOptions)
    {
        return CakesList.Except(removedOptions).Random().GetDuelSafeRef();
    }

    /// <summary>
    /// rarityRate holds cumulative thresholds out of 100, checked in the order unique, legendary,
    /// epic, rare, common, consumable, and the first value above the roll wins. Example: with {5,
    /// 15, 40, 80, 100} and a roll of 27, the roll passes 5 and 15 and stops at 40, giving index 2,
    /// an epic. If no threshold exceeds the roll, index equals the array length, so a five-entry
    /// array gives consumable.
    /// </summary>
    public ItemData GetRandomCustomChance(int[] rarityRate)
    {
        // The integer overload of Random.Range excludes its upper bound, so the roll is 0 to 99.
        var _rand = Random.Range(0, 100);

        var index = 0;
        for (; index < rarityRate.Length; index++)
        {
            if (_rand < rarityRate[index]) break;
        }

        return index switch
        {
            0 => ItemListUniqueAllowed.Random().GetDuelSafeRef(),
            1 => ItemListLegendaryCurrent.Random().GetDuelSafeRef(),
            2 => ItemListEpicCurrent.Random().GetDuelSafeRef(),
            3 => ItemListRareCurrent.Random().GetDuelSafeRef(),
            4 => ItemListCommonCurrent.Random().GetDuelSafeRef(),
            5 => ItemListConsumableAllowed.Random().GetDuelSafeRef(),
            _ => ItemListCommonCurrent.Random().GetDuelSafeRef()
        };
    }

    //arrays = {legendary, epic, rare, common}
    private static readonly (int,int,int,int)[] RarityRatePerNode =
    {
        (0, 0, 0, 100),
        (0, 0, 40, 60),
        (0, 20, 40, 40),
        (20, 30, 30, 20)
    };

    /// <summary>
    /// One row per duel turn, turn 1 first, in the same legendary, epic, rare, common order as the
    /// per-node table; every row sums to 100.
    /// </summary>
    private static readonly (int,int,int,int)[] RarityRateDuel =
    {
        (0, 0, 0, 100),
        (0, 0, 10, 90),
        (0, 0, 20, 80),
        (0, 10, 30, 60),
        (0, 20, 30, 50),
        (0, 30, 30, 40),
        (10, 30, 30, 30),
        (15, 30, 30, 25),
        (20, 30, 30, 20),
        (25, 30, 30, 15)
    };

    /// <summary>
    /// Unlike GetRandomCustomChance, these weights are per-rarity shares, not cumulative, so each
    /// miss subtracts its weight from the roll. Example with (20, 30, 30, 20) and a roll of 55: the
    /// roll passes 20 leaving 35, passes 30 leaving 5, and stops at the third weight, index 2, a
    /// rare. Every table row sums to 100, so the loop stops by the last weight.
    /// </summary>
    public ItemData GetRandomItemBasedOnProgress()
    {
        var _rand = Random.Range(0, 100);
        var _gamemodeRarityRate = GetGamemodeRarity();
        
        var index = 0;
        foreach (var rate in new List<int> {_gamemodeRarityRate.Item1, _gamemodeRarityRate.Item2, _gamemodeRarityRate.Item3, _gamemodeRarityRate.Item4})
        {
            if (_rand < rate)
                break;
            _rand -= rate;
            index++;
        }
        
        return index switch
        {
            0 => ItemListLegendaryCurrent.Random().GetDuelSafeRef(),
            1 => ItemListEpicCurrent.Random().GetDuelSafeRef(),
            2 => ItemListRareCurrent.Random().GetDuelSafeRef(),
            _ => ItemListCommonCurrent.Random().GetDuelSafeRef()
        };
    }

    public static (int, int, int, int) GetGamemodeRarity()
    {
        // Duel mode picks the table row by the current turn; other modes pick it by map tier.
        return DuelProgressManager.IsGameModeDuel
            ? GetRarityRateDuel(DuelProgressManager.CurrentTurn)
            : GetRarityRatePerNodeUsingTier();
    }

    private static (int, int, int, int) GetRarityRateDuel(int turn)
    {
        // Turn is 1-based and the table has ten rows, so turns 1 to 10 map to indexes 0 to 9.
        return RarityRateDuel[turn-1];
    }

    private static (int, int, int, int) GetRarityRatePerNodeUsingTier()
    {
        // Loop runs use the top tier's rates whatever the current tier, and an unmatched tier
        // falls back to the first row.
        var gameplayTier = MapGlobalInfo.IsLoop() ? MapGlobalInfo.GameplayTier.Tier4 : MapGlobalInfo.GetCurrentTier();

        return gameplayTier switch
        {
            MapGlobalInfo.GameplayTier.Tier1 => RarityRatePerNode[0],
            MapGlobalInfo.GameplayTier.Tier2 => RarityRatePerNode[1],
            MapGlobalInfo.GameplayTier.Tier3 => RarityRatePerNode[2],
            MapGlobalInfo.GameplayTier.Tier4 => RarityRatePerNode[3],
            _ => RarityRatePerNode[0],
        };
    }

    public static ItemData GetRandomEventItem()
    {
        return Instance.HalloweenList.Random().GetDuelSafeRef();
    }

    public ItemData GetItemByIndex(int index)
    {
        // Out-of-range indexes give null instead of throwing.
        if (index >= 0 && index < itemList.Count)
        {
            return itemList[index]?.GetDuelSafeRef();
        }

        return null;
    }

    public ItemData GetItemByID(string id)
    {
        // A linear scan comparing string IDs; an unknown ID gives null.
        return itemList.Where(x => x.ID == id).FirstOrDefault()?.GetDuelSafeRef();
    }


    public void RegisterPartyAttributeItem(string attributeKey, AttributeValue value)
    {
        // A repeated key is merged into its existing total through AttributeValue's + operator.
        if (partyAttributeValues.TryGetValue(attributeKey, out var _att)) partyAttributeValues[attributeKey] += value;
        else partyAttributeValues.Add(attributeKey, value);

        // Listeners get the delta just added, not the new total.
        OnPartyAttributeChange?.Invoke(attributeKey, value, false);
    }

    public void RemovePartyAttributeItem(string attributeKey, AttributeValue value)
    {
        // Removing a key that was never registered starts from a zero value, so the result is the
        // negated delta.
        if (!partyAttributeValues.TryGetValue(attributeKey, out var _att))
        {
            partyAttributeValues[attributeKey] = new AttributeValue();
            _att = new AttributeValue();
        }

        var newValue = _att - value;
        // The key is removed only when both Flat and Mult are exactly zero; any other remainder is
        // stored as the new total.
        if (newValue.Flat is 0f && newValue.Mult is 0f)
        {
            partyAttributeValues.Remove(attributeKey);
        }
        else
        {
            partyAttributeValues[attributeKey] = newValue;
        }

        OnPartyAttributeChange?.Invoke(attributeKey, value, true);
    }

    public Dictionary<string, AttributeValue> GetPartyAttributeValues()
    {
        // Returns the live dictionary, so changes made by the caller alter the party totals.
        return partyAttributeValues;
    }

    public AttributeValue GetPartyAttributeValue(string attKey)
    {
        if (!partyAttributeValues.TryGetValue(attKey, out var _att)) return new AttributeValue();

        return _att;
    }

    public void Clear()
    {
        // Replaces the dictionary instead of clearing it, so a dictionary returned earlier by
        // GetPartyAttributeValues keeps the old totals.
        partyAttributeValues = new Dictionary<string, AttributeValue>();
    }


    public void LoadPartyItems()
    {
        var validEquipped = PartyData.Instance.GetAllEquippedPartyStats();
        foreach (var attKeyValue in validEquipped)
        {
            // Equipped stats are added on top of existing totals rather than replacing them, and
            // no OnPartyAttributeChange event is raised.
            if (!partyAttributeValues.TryAdd(attKeyValue.Key, attKeyValue.Value)) partyAttributeValues[attKeyValue.Key] += attKeyValue.Value;
        }

    }

    public void ReceivePartyItems(EntityController entity, float scale = 1.0f)
    {
        // Looks up the entity's AttributeController and applies the same party totals to it.
        var target = entity.GetComponent<AttributeController>();
        ReceivePartyItems(target, scale);
    }

    public void ReceivePartyItems(AttributeController attributeController, float scale = 1.0f)
    {
        foreach (var value in partyAttributeValues)
        {
            // Scale multiplies each total through AttributeValue's * operator; the stored totals
            // are left unchanged.
            var _scaledValue = value.Value * scale;
            attributeController.AddAttributeValue(value.Key, _scaledValue);
        }
    }

    public string GetKey()
    {
        // SlotLoad also uses this key to fetch the saved run data, so it must match the key the
        // data was written under.
        return "ItemManager";
    }

    public void LegacyLoad()
    {
        // Legacy saves go through the same path as a first load.
        FirstLoad();
    }

    public void FirstLoad()
    {
        // Reference and ban lists must be built before SlotLoad filters them.
        PrepareCoreLists();
        
        SlotLoad();
    }

    public void SlotLoad()
    {
        // Both sets are cleared before reading, so a slot with no saved pools starts with no
        // removals or favorites.
        PlayerRemovedItemIDs.Clear();
        FavoritedItemIDs.Clear();
        var _saveData = WickedSaveManager.GetGameModeData(GetKey());

        if (_saveData.TryGetValue("RunRemovedPool", out var _run))
        {
            // Saved IDs are position strings assigned by SetIndexes, so they resolve to whatever
            // items sit at those positions now.
            _run.ToObject<List<string>>().ForEach(id => { PlayerRemovedItemIDs.Add(id); });
        }
        if (_saveData.TryGetValue("RunFavoritePool", out var _runFav))
        {
            _runFav.ToObject<List<string>>().ForEach(id => { FavoritedItemIDs.Add(id); });
        }

        // Duel mode has no locks, so every item that is not banned is available.
        if (WickedSaveManager.CurrentGameMode == "Duel")
        {
            LockedItems.Clear();
        }
        else
        {
            // Copies the reference list so removals here and in UnlockItem leave
            // LockedItemsReference intact.
            LockedItems = new List<ItemData>(LockedItemsReference);
            //remove unlocks
            foreach (var unlockedItem in AchievementManager.GetUnlockedItems())
            {
                LockedItems.Remove(unlockedItem);
            }
        }

        // Runs last so the pools reflect the loaded sets and locks.
        ReloadCurrentItemLists();
    }

    public static void ReloadCurrentItemLists()
    {
        // The ban list is chosen by mode when the reload runs, so a mode change takes effect only
        // on the next reload; locked and banned items are then subtracted from each reference
        // list.
        var _banList = WickedSaveManager.CurrentGameMode == "Duel" ? DuelBannedItems : NormalBannedItems;
        //get allowed lists based on locked ones
        ItemListCommonAllowed = ItemListCommonReference.Except(LockedItems).Except(_banList).ToList();
        ItemListRareAllowed = ItemListRareReference.Except(LockedItems).Except(_banList).ToList();
        ItemListEpicAllowed = ItemListEpicReference.Except(LockedItems).Except(_banList).ToList();
        ItemListLegendaryAllowed = ItemListLegendaryReference.Except(LockedItems).Except(_banList).ToList();
        ItemListUniqueAllowed = ItemListUniqueReference.Except(LockedItems).Except(_banList).ToList();
        ItemListConsumableAllowed = ItemListConsumableReference.Except(LockedItems).Except(_banList).ToList();

        //get current lists with removed items
        ItemListCommonCurrent = ItemListCommonAllowed.Where(x => !PlayerRemovedItemIDs.Contains(x.ID)).ToList();
        // Removal filtering compares IDs against the allowed lists, so a removed item that is also
        // locked or banned is absent either way.
        ItemListRareCurrent = ItemListRareAllowed.Where(x => !PlayerRemovedItemIDs.Contains(x.ID)).ToList();
        ItemListEpicCurrent = ItemListEpicAllowed.Where(x => !PlayerRemovedItemIDs.Contains(x.ID)).ToList();
        ItemListLegendaryCurrent = ItemListLegendaryAllowed.Where(x => !PlayerRemovedItemIDs.Contains(x.ID)).ToList();
    }

    private void PrintPlayerSelected()
    {
        // Debug dump of the removed and favorite ID sets to the Unity console.
        print($"Removed Count: {PlayerRemovedItemIDs.Count}");
        foreach (var removed in PlayerRemovedItemIDs)
        {
            print($"Removed: {removed}");
        }
        print($"Favorited Count: {FavoritedItemIDs.Count}");
        foreach (var favorite in FavoritedItemIDs)
        {
            print($"Favorited: {favorite}");
        }
    }

    private void PrintBalanceDatabase()
    {
        var _strResult = "";

        // Prints only the allowed base-rarity pools, which already depend on mode and locks, as a
        // JSON-like object keyed by item Index.
        _strResult += PrintBalanceDatabaseAux(ItemListCommonAllowed);
        _strResult += PrintBalanceDatabaseAux(ItemListRareAllowed);
        _strResult += PrintBalanceDatabaseAux(ItemListEpicAllowed);
        _strResult += PrintBalanceDatabaseAux(ItemListLegendaryAllowed);

        print("{\n" + _strResult + "}");
    }

    private string PrintBalanceDatabaseAux(List<ItemData> items)
    {
        var _strResult = "";

        foreach (var item in items)
        {
            // Skips items flagged Removed or DuelBanned.
            if (item.Removed || item.DuelBanned) continue;
            // Each entry ends with a trailing comma, so the output is not strict JSON.
            _strResult += $"\t{item.Index}: " + "{\n";
            _strResult += "\t\t\"name\": \"" + item.Name + "\",\n";
            _strResult += $"\t\t\"cost\": {item.Cost},\n";
            _strResult += "\t\t\"rarity\": \"" + item.Rarity + "\",\n";
            _strResult += "\t\t\"icon\": \"" + item.Sprite.name + "\",\n";
            _strResult += "\t},\n";
        }

        return _strResult;
    }

    public JObject GetSavableDataGlobal()
    {
        return null;
    }

    /// <summary>
    /// Both run-scoped save calls write the same removed and favorite pools, while the global and
    /// local calls return null.
    /// </summary>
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
    private JObject GenerateSaveData()
    {
        var _arr = new JArray();
        // Null IDs are left out so the arrays hold only strings; SlotLoad reads them back under
        // the same two keys.
        foreach (var str in PlayerRemovedItemIDs.Where(x => x != null))
        {
            _arr.Add(str);
        }
        var _arrFav = new JArray();
        foreach (var str in FavoritedItemIDs.Where(x => x != null))
        {
            _arrFav.Add(str);
        }

        return new JObject
        {
            { "RunRemovedPool", _arr }, {"RunFavoritePool", _arrFav},
        };
    }

    [ContextMenu("Print Database Items")]
    void PrintDatabaseItems()
    {
        // Reports only the allowed base-rarity pools for the current mode, not the whole database.
        var ItemLists = new List<List<ItemData>> { ItemListCommonAllowed, ItemListRareAllowed, ItemListEpicAllowed, ItemListLegendaryAllowed };

        var result = new List<string>();
        foreach (var itemList in ItemLists)
        {
            foreach (var item in itemList)
            {
                result.Add($"\t{item.Name} ({item.ID}): {item.Cost},");
            }
        }

        print("const itemValues = {\n" + string.Join("\n", result) + "\n};");
    }

    [ContextMenu("Print Database Items Stats")]
    private void PrintDatabaseItemsStats()
    {
        var ItemLists = new List<List<ItemData>> { ItemListCommonAllowed, ItemListRareAllowed, ItemListEpicAllowed, ItemListLegendaryAllowed };

        var result = new List<string>();
        foreach (var itemList in ItemLists)
        {
            foreach (var item in itemList)
            {
                var _value = "\t" + item.ID + ": {";
                _value += "\n\t\t\"name\": \"" + item.Name + "\",";
                _value += $"\n\t\t\"cost\": {item.Cost},";
                _value += "\n\t\t\"rarity\": \"" + item.Rarity + "\",";
                _value += "\n\t\t\"icon\": \"" + item.Sprite.name + "\",";
                _value += "\n\t},";
                result.Add(_value);
            }
        }

        print("itemData = {\n" + string.Join("\n", result) + "\n};");
    }

    //utils
    private string GetItemNameFromID(int id)
    {
        // Converts the numeric ID to its string form and falls back to a fixed message when no
        // item matches.
        return GetItemByID(id + "")?.Name ?? "Item not found";
    }
}
