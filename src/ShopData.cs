/*
 * Persistent singleton for the shop side of a run: gold, reroll cost and counters, the lock flag,
 * locked heroes and items, and per-synergy token counts. Gold, lock and token changes are
 * announced through the On...Change actions. Run saves go through GenerateSaveData under the key
 * from GetKey, and SlotLoad rebuilds state by first resetting with SetUp and a hard ClearData,
 * then overwriting only the keys present, instantiating locked heroes and items as children of
 * this object so a later hard ClearData destroys them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Synergies;
using Random = UnityEngine.Random;

public class ShopData : MonoBehaviour, IWickedSaveable
{
    public int Gold = 3;
    public List<HeroDataRework> LockedHeroes = new();
    public List<ItemData> LockedItems = new();
    public bool CanRefreshShop = true;

    public bool Locked;

    /// <summary>
    /// One entry per synergy once added through AddTokens, which merges quantities.
    /// </summary>
    private List<(SynergyData synergy, int qty)> tokens = new();

    public Action OnTokensChange;

    private string shopSceneNameDuel = "Duel Shop";

    public Action<int> OnGoldChange;
    public Action<bool> OnLockChange;

    public bool ShopSave;

    public int RerollCost;
    public int RerollGoldSpent;
    public int RerollTimes;

    [SerializeField] private AudioClip[] buy;
    [SerializeField] private AudioClip buyBig;

    public static ShopData Instance;

    private void Awake()
    {
        // A second copy destroys itself, so the first instance survives scene loads and stays the
        // one Instance.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    #region Tokens

    public List<(SynergyData tierGO, int count)> GetTokens()
    {
        // Returns a copy, so callers can read or change it without touching the stored counts.
        return new List<(SynergyData synergy, int qty)>(tokens);
    }

    private void PrintTokens()
    {
        GetTokens().ForEach((pair) => print(string.Format("{0}: {1}", pair.tierGO, pair.count)));
    }

    public void AddTokens((SynergyData synergy, int qty) tokenToAdd)
    {
        // encapsulate single token into list
        var aux = new List<(SynergyData synergy, int qty)>();
        aux.Add(tokenToAdd);

        AddTokens(aux);
    }

    public void AddTokens(List<(SynergyData synergy, int qty)> tokensToAdd)
    {
        foreach (var token in tokensToAdd)
        {
            var tokenData = token.synergy;
            var tokenQty = token.qty;

            // tem q achar se contém a sinergia naquela lista
            int index = tokens.FindIndex(x => x.synergy == tokenData);

            if (index == -1)
            {
                tokens.Add((tokenData, tokenQty));
                continue;
            }

            // Tuples are values, so the merged count is written back as a new entry: (A,2) plus
            // (A,3) becomes (A,5).
            var actualTokenQty = tokens[index].qty;
            tokens[index] = (tokenData, actualTokenQty + tokenQty);
        }

        // Fires once per call, after all tokens are merged.
        OnTokensChange?.Invoke();
    }

    /// <summary>
    /// Returns how many were actually removed: with 5 held, removing 2 leaves 3 and returns 2,
    /// while removing 5 or 7 drops the entry and returns 5; an absent synergy returns 0 without
    /// firing the event.
    /// </summary>
    public int RemoveTokens((SynergyData synergy, int qty) tokensToRemove)
    {
        var (tokenData, tokenQty) = tokensToRemove;
        var index = tokens.FindIndex(pair => pair.synergy == tokenData);

        if (index == -1)
        {
            return 0;
        }

        var actualTokenQty = tokens[index].qty;

        if (actualTokenQty > tokensToRemove.qty)
        {
            // se tem token pra tirar e ainda sobra algo na qty, substitui o item em si
            tokens[index] = (tokenData, actualTokenQty - tokensToRemove.qty);
            OnTokensChange?.Invoke();
            return tokensToRemove.qty;
        }

        // se n ta removendo o par da lista
        tokens.RemoveAt(index);

        OnTokensChange?.Invoke();
        return actualTokenQty;
    }

    #endregion

    public void SetUp()
    {
        // Duel mode takes its starting gold from GoldPerCombatLayer; other modes start at 3.
        Gold = DuelProgressManager.IsGameModeDuel ? GoldPerCombatLayer.Instance.GetDuelGold(1) : 3;
        RerollCost = 1;
        RerollGoldSpent = 0;
        RerollTimes = 0;
        LockedHeroes.Clear();
        LockedItems.Clear();
        tokens.Clear();
    }

    public void ChangeGold(int value, bool playSound = false)
    {
        // Spends or gains above 3 use the big clip, smaller ones a random clip from buy.
        if (playSound) AudioMenuOpener.PlayDirect(Mathf.Abs(value) > 3 ? buyBig : buy.Random());
        // In creative mode gold stays unchanged, yet the clamp and the change event still run.
        if (!IsCreativeModeAux.IsCreativeMode)
        {
            Gold += value;
        }

        // Não deixa ganhar menos que 0 gold
        if (Gold < 0)
        {
            // With 2 gold, ChangeGold(-5) ends at 0.
            Gold = 0;
        }

        OnGoldChange?.Invoke(Gold);
    }

    public void PayReroll()
    {
        // The current cost is charged before the increase, so rolls cost 1, 2, 3 and so on;
        // RerollGoldSpent counts the full cost even when gold was clamped or left unchanged.
        ChangeGold(-RerollCost);
        RerollGoldSpent += RerollCost;
        RerollTimes++;

        // Outside duel mode the RollAlwaysCosts1 modifier keeps the cost where it is.
        if (!DuelProgressManager.IsGameModeDuel && DifficultyManager.GetModifierStatus(DifficultyModifierOptions.RollAlwaysCosts1))
        {
            return;
        }

        RerollCost++;
    }

    public void SetLocked(bool value)
    {
        Locked = value;
        OnLockChange?.Invoke(value);
    }

    public void ClearData(bool hard = true)
    {
        LockedItems.Clear();
        LockedHeroes.Clear();

        // Soft clears only forget the lists; hard clears also destroy every child object, which
        // includes the instances created by SlotLoad.
        if (!hard)
        {
            return;
        }

        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    public string GetKey()
    {
        return "ShopData";
    }

    /// <summary>
    /// Only the run-scoped save calls produce data, and both return the same content.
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

    private JObject GenerateSaveData()
    {
        var heroArray = new JArray();

        // Null entries are skipped; each hero must carry an AttributeController, while items save
        // attributes only when they have one.
        foreach (var heroData in LockedHeroes)
        {
            if (heroData == null)
            {
                continue;
            }

            var save = new SaveHeroData
            {
                ID = heroData.ID,
                Level = heroData.Level,
                LoopLevel = heroData.LoopLevel,
                Tokens = heroData.Tokens
            };
            var attComponent = heroData.GetComponent<AttributeController>();
            save.Attributes = attComponent.GetSavableData();

            heroArray.Add(JToken.FromObject(save));
        }

        var itemArray = new JArray();

        foreach (var item in LockedItems)
        {
            if (item == null)
            {
                continue;
            }

            var save = new SaveItemData()
            {
                ID = item.ID
            };

            if (item.TryGetComponent(out AttributeController attributeController))
            {
                save.Attributes = attributeController.GetSavableData();
            }

            itemArray.Add(JToken.FromObject(save));
        }

        // Não tem necessidade de novos saves
        // usar a mesma save estrutura que o party data

        var tokenArray = new JArray();

        // Tokens are saved by synergy Name and found again by that name on load.
        foreach (var (synergy, qty) in tokens)
        {
            var aux = new SaveTokenData
            {
                SynergyName = synergy.Name,
                Quantity = qty
            };

            tokenArray.Add(JToken.FromObject(aux));
        }

        // ShopSave is written true when the active scene is a shop scene, its base name is the
        // duel shop scene, or the flag was already set.
        var scene = SceneManager.GetActiveScene();

        var data = new JObject
        {
            { "Locked", Locked },
            { "Gold", Gold },
            { "RerollCost", RerollCost },
            { "RerollGoldSpent", RerollGoldSpent },
            { "RerollTimes", RerollTimes },
            { "LockedHeroes", heroArray },
            { "LockedItems", itemArray },
            { "Tokens", tokenArray },
            { "ShopSave", ClassicTooltips.IsShopScene(scene.name) || ClassicTooltips.BaseScene(scene.name) == shopSceneNameDuel || ShopSave }
        };

        return data;
    }

    public void LegacyLoad() { }

    public void FirstLoad()
    {
        SlotLoad();
    }

    public void SlotLoad()
    {
        var data = WickedSaveManager.GetGameModeData(GetKey());

        // Reset before reading, so keys absent from the save keep SetUp's defaults and no earlier
        // locked objects remain.
        SetUp();
        ClearData();

        if (data.TryGetValue("Locked", out var LockedValue))
        {
            Locked = (bool)LockedValue;
        }

        if (data.TryGetValue("ShopSave", out var shopSave))
        {
            ShopSave = (bool)shopSave;
        }

        if (data.TryGetValue("Gold", out var gold))
        {
            Gold = (int)gold;
        }

        if (data.TryGetValue("RerollCost", out var rerollCost))
        {
            RerollCost = (int)rerollCost;
        }

        if (data.TryGetValue("RerollGoldSpent", out var rerollGoldSpent))
        {
            RerollGoldSpent = (int)rerollGoldSpent;
        }

        if (data.TryGetValue("RerollTimes", out var rerollTimes))
        {
            RerollTimes = (int)rerollTimes;
        }

        if (data.TryGetValue("LockedHeroes", out var hero))
        {
            foreach (var item in ((JArray)hero))
            {
                if (item != null)
                {
                    var saveData = item.ToObject<SaveHeroData>();
                    // Heroes whose ID is no longer known are skipped.
                    if (HeroDataManager.Instance.GetHeroByID(saveData.ID) == null)
                    {
                        continue;
                    }

                    var hd = Instantiate(HeroDataManager.Instance.GetHeroByID(saveData.ID), transform);
                    hd.SetLevelLoad(saveData);
                    hd.GetComponent<TooltipAttributeOperator>().DontLoadArmor = true;
                    var attComponent = hd.GetComponent<AttributeController>();
                    attComponent.LoadSavableData(saveData.Attributes);
                    attComponent.SetLevel(saveData.Level - 1);
                    hd.ClearItems();
                    LockedHeroes.Add(hd);
                }
            }
        }

        if (data.TryGetValue("LockedItems", out var item1))
        {
            foreach (var item in ((JArray)item1))
            {
                // Items with an unknown ID are skipped; attributes load only when the instance has
                // an AttributeController.
                var itemData = ItemManager.Instance.GetItemByID((string)item["ID"]);

                if (itemData)
                {
                    var generatedItem = Instantiate(itemData, transform);
                    if (generatedItem.TryGetComponent(out AttributeController attributeController))
                    {
                        attributeController.LoadSavableData(item["Attributes"].ToObject<List<AttKeyValue>>());
                    }

                    LockedItems.Add(generatedItem);
                }
            }
        }

        if (data.TryGetValue("Tokens", out var item2))
        {
            foreach (var item in ((JArray)item2))
            {
                var synergyData = SynergyManager.Instance.GetSynergyByName((string)item["SynergyName"]);
                if (synergyData == null)
                {
                    continue;
                }

                // Loaded tokens are appended directly, without merging or firing OnTokensChange.
                tokens.Add((synergyData, (int)item["Quantity"]));
            }
        }
    }
}
