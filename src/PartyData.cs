/*
 * Holds the party roster as a list of hero slots, where an empty slot is a null entry and a slot's
 * index is its position. SetUp and SlotLoad both start from four empty slots. SetUp then appends
 * the king outside them, while SlotLoad rebuilds the list from saved run data. Adding and removing
 * heroes keeps hero objects parented under HeroHolder, and each change refreshes synergies and the
 * shop's hero interactables. The same roster, null slots included, is written out for both run
 * save scopes.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Synergies;
using UnityEngine;

public class PartyData : MonoBehaviour, IWickedSaveable
{
    public List<HeroDataRework> HeroesRework = new List<HeroDataRework>();

    [SerializeField]
    private bool debug;

    [SerializeField]
    private HeroDataRework kingPrefab;

    public Transform HeroHolder;
    public Transform ItemHolder;

    public static PartyData Instance;

    private void Awake()
    {
        // A second copy destroys its own object, so the first instance is the one kept; it
        // survives scene loads.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SetUp()
    {
        ClearData();
        // Four empty slots; outside duel mode the king is appended after them at index 4, so he
        // never takes one of the four fillable slots.
        HeroesRework = new List<HeroDataRework> { null, null, null, null };

        if (DuelProgressManager.IsGameModeDuel)
        {
            // do nothing
            return;
        }

        var king = Instantiate(kingPrefab, HeroHolder);
        king.GetComponent<TooltipAttributeOperator>().EnterParty(true);
        HeroesRework.Add(king);
    }

    private void ClearData()
    {
        // Destroy is deferred to the end of the frame, so the old hero objects still exist for the
        // rest of this frame.
        HeroesRework.Clear();
        foreach (Transform child in HeroHolder)
        {
            Destroy(child.gameObject);
        }
    }

    public bool AddHeroToParty(HeroDataRework heroData)
    {
        // Fills the first null slot; with no free slot, index -1 makes the overload return false
        // without touching the list.
        int index = GetEmptyHeroPosition();
        return AddHeroToParty(heroData, index);
    }

    public bool AddHeroToParty(HeroDataRework heroData, int position)
    {
        if (position == -1) return false;

        // Overwrites whatever is in the slot; a hero already there is neither destroyed nor
        // reparented.
        HeroesRework[position] = heroData;

        var tooltopAttributeOp = heroData.GetComponent<TooltipAttributeOperator>();
        // Only a hero coming from outside HeroHolder counts as entering the party; a hero already
        // parented there just changes slot, with no EnterParty call and no synergy refresh.
        if (heroData.transform.parent != HeroHolder)
        {
            heroData.transform.SetParent(HeroHolder);
            tooltopAttributeOp.EnterParty(false);

            // Trigger synergies
            SynergyManager.Instance.RefreshSynergies();
        }

        // update hero interactables
        ShopHero.OnSameEnergyRefres?.Invoke();

        return true; // Successfully added the hero to the party
    }

    public void RemoveHeroFromParty(int index, bool keepItems = false)
    {
        print("RemoveHeroFromParty");
        // With keepItems the hero's items are sent to the bag before the hero is destroyed;
        // otherwise nothing moves them out here.
        if (keepItems)
        {
            HeroesRework[index].SendItemsToBag();
        }
        Destroy(HeroesRework[index].gameObject);
        // The slot is left null rather than removed, so the other heroes keep their indices.
        HeroesRework[index] = null;

        // Trigger synergies
        SynergyManager.Instance.RefreshSynergies();

        // update hero interactables + heronavigation
        ShopHero.OnSameEnergyRefres?.Invoke();
    }

    public HeroDataRework GetHeroInPosition(int _index)
    {
        // Indices past the end return null instead of throwing.
        if (_index >= HeroesRework.Count) return null;
        return HeroesRework[_index];
    }

    public int GetEmptyHeroPosition()
    {
        for (int i = 0; i < HeroesRework.Count; i++)
        {
            // Unity's bool conversion also treats a destroyed hero as an empty slot.
            if (!HeroesRework[i])
            {
                return i;
            }
        }

        return -1;
    }

    public List<HeroDataRework> GetAllHeroes()
    {
        // Shallow copy: callers can change the list without changing the slots, but the heroes are
        // the same objects.
        return new List<HeroDataRework>(HeroesRework);
    }


    public List<AttKeyValue> GetAllEquippedPartyStats()
    {
        var returnList = new List<AttKeyValue>();

        foreach (var hero in HeroesRework)
        {
            if (hero != null)
            {
                foreach (var item in hero.GetItems())
                {
                    // Each item's party stats are computed against the EntityController of the
                    // hero carrying it.
                    if (item != null) returnList.AddRange(item.GetPartyStats(hero.GetComponent<EntityController>()));
                }
            }
        }

        return returnList;
    }

    #region Save

    public string GetKey()
    {
        return "PartyData";
    }

    /// <summary>
    /// Party data lives only in the run scopes; the global and local scopes return null.
    /// </summary>
    public JObject GetSavableDataGlobal()
    {
        return null;
    }

    public JObject GetSavableDataGlobalRun()
    {
        return GetSavableData();
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        return GetSavableData();
    }

    private JObject GetSavableData()
    {
        var returnObj = new JObject();

        var heroesArray = new JArray();

        foreach (var hero in HeroesRework)
        {
            if (!hero)
            {
                // Empty slots are written as JSON null so hero positions survive a save and load.
                heroesArray.Add((JToken)null);
            }
            else
            {
                var heroSaveData = new SaveHeroData();

                heroSaveData.ID = hero.ID;
                heroSaveData.Level = hero.Level;
                heroSaveData.Tokens = hero.Tokens;
                heroSaveData.LoopLevel = hero.LoopLevel;

                // Save Attributes
                var attOp = hero.GetComponent<AttributeController>();
                heroSaveData.Attributes = attOp.GetSavableData();

                // Save Items
                heroSaveData.Items.Clear();
                foreach (var item in hero.GetItems())
                {
                    if (item == null)
                    {
                        // Empty item slots are kept as null too, preserving item positions.
                        heroSaveData.Items.Add(null);
                    }
                    else
                    {
                        var itemSaveData = new SaveItemData();
                        itemSaveData.ID = item.ID;
                        //Save attributes no item
                        if (item.TryGetComponent(out AttributeController itemAttribute))
                        {
                            itemSaveData.Attributes = itemAttribute.GetSavableData();
                        }

                        heroSaveData.Items.Add(itemSaveData);
                    }
                }

                heroesArray.Add(JToken.FromObject(heroSaveData));
            }
        }

        returnObj.Add("heroData", heroesArray);
        return returnObj;
    }

    public void LegacyLoad()
    {
        // Old Loading removed
    }

    public void FirstLoad()
    {
        SlotLoad();
    }

    public void SlotLoad()
    {
        ClearData();
        // If the save has no heroData, these four empty slots stay and no king is added. Otherwise
        // they are discarded and the list is rebuilt with exactly the saved number of entries,
        // nulls in place.
        HeroesRework = new List<HeroDataRework> { null, null, null, null };

        if (!WickedSaveManager.GetGameModeData(GetKey()).TryGetValue("heroData", out var heroesToken))
        {
            // no data for this key
            return;
        }

        HeroesRework.Clear();

        var heroes = heroesToken.ToObject<List<SaveHeroData>>();

        foreach (var savableHero in heroes)
        {
            if (savableHero == null)
            {
                HeroesRework.Add(null);
                continue;
            }

            var hero = Instantiate(
                HeroDataManager.Instance.GetHeroByID(savableHero.ID),
                HeroHolder);
            hero.SetLevelLoad(savableHero);

            var attachOp = hero.GetComponent<TooltipAttributeOperator>();
            // These flags are set before EnterParty so that call already sees the loading state.
            attachOp.DontLoadArmor = true;
            attachOp.IsLoading = true;
            attachOp.EnterParty(true);

            var attOp = hero.GetComponent<AttributeController>();
            attOp.LoadSavableData(savableHero.Attributes);
            // The level passed on is one below the saved value: a saved Level of 3 becomes
            // SetLevel(2).
            attOp.SetLevel(savableHero.Level - 1);

            // Load Items
            foreach (var savableItem in savableHero.Items)
            {
                if (savableItem == null) continue;
                var itemPrefab = ItemManager.Instance.GetItemByID(savableItem.ID);
                // An item whose saved ID has no prefab is skipped, so the hero loads with fewer
                // items instead of failing.
                if (itemPrefab == null) continue;

                var item = Instantiate(
                        itemPrefab,
                        ItemHolder);
                //Load attributes no item
                if (item.TryGetComponent(out AttributeController itemAttributes))
                {
                    itemAttributes.LoadSavableData(savableItem.Attributes);
                }
                hero.AddItem(item);
            }

            HeroesRework.Add(hero);
        }

        // update hero interactables
        ShopHero.OnSameEnergyRefres?.Invoke();
    }
    #endregion
}
