/*
 * Keeps the player's cosmetic state in one persistent instance: per-hero skin lists, profile icons
 * and borders, which of them are owned and equipped, and a static skin currency. The static
 * helpers all go through Instance, so Awake must have run before any of them is called. FirstLoad
 * rebuilds indices with SetUpSkins, overlays the saved JSON, and then schedules level-gated icon
 * and border unlocks. LevelUpReward runs on AccountManager's level-up event; it grants one
 * currency and releases each pending unlock whose level has been reached. GetSavableDataGlobal
 * writes the same keys that FirstLoad reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

public class SkinManager : SerializedMonoBehaviour, IWickedSaveable
{
    /// <summary>
    /// Keyed by hero ID. A skin's position in its list is its index; index 0 is the default skin,
    /// which IsSkinUnlocked treats as always owned and UnequipSkin falls back to.
    /// </summary>
    public Dictionary<string, List<SkinData>> HeroSkins = new();
    public List<IconData> Icons = new();
    public List<IconData> Borders = new();

    public SkinData BardSkin;

    //Data
    [SerializeField] private HeroDataManager heroDataManager;
    /// <summary>
    /// Maps a hero ID to the skin indices it owns. A hero gets an entry only on its first
    /// UnlockSkin, and default index 0 is never stored here.
    /// </summary>
    [SerializeField] private Dictionary<string, List<int>> purchasedSkins = new();
    /// <summary>
    /// Maps a hero ID to its equipped skin index. SetUpSkins seeds each hero in HeroSkins with 0,
    /// and lookups use the indexer, so any hero ID queried must be a key here.
    /// </summary>
    [SerializeField] private Dictionary<string, int> equippedSkins = new();
    /// <summary>
    /// Icon 0 and border 0 start unlocked; FirstLoad resets both sets to {0} before it reads any
    /// save.
    /// </summary>
    [SerializeField] private HashSet<int> unlockedIcons = new() { 0 };
    [SerializeField] private HashSet<int> unlockedBorders = new() { 0 };
    [SerializeField] private int equippedIcon;
    [SerializeField] private int equippedBorder;
    /// <summary>
    /// Pending level-gated unlocks: keys of the form "icon_N" or "border_N" map to the account
    /// level that releases them. An entry is removed once its item unlocks. Unity does not
    /// serialize this field, but the save JObject carries it.
    /// </summary>
    private Dictionary<string, int> levelUnlockIcon = new();

    public static int SkinCurrency;

    public static int CurrentCurrency => SkinCurrency;
    public static string CurrentCurrencyIcon => "<sprite=24>";

    /// <summary>
    /// The count followed by the TextMeshPro sprite tag, e.g. 5 becomes "5&lt;sprite=24&gt;".
    /// </summary>
    public static string CurrentCurrencyText => $"{CurrentCurrency}{CurrentCurrencyIcon}";

    /// <summary>
    /// Filled only by LegacyLoad, from the two older currency keys.
    /// </summary>
    public static int LegacyCurrency;

    /// <summary>
    /// Prefixes for levelUnlockIcon keys. LevelUpReward splits keys on '_' and treats any key whose
    /// prefix is not iconString as a border.
    /// </summary>
    private string iconString = "icon";
    private string borderString = "border";

    public static event Action OnCurrencyChange;

    public static event Action<string> OnHeroEquipSkin;



    private void ResetCosts()
    {
        foreach (var (heroID, listSkinData) in HeroSkins)
        {
            listSkinData.ForEach(x => x.Cost = 1);
        }
    }

    public static SkinManager Instance;

    /// <summary>
    /// A second copy destroys its own GameObject, which leaves the first instance in place; the
    /// surviving instance is kept across scene loads.
    /// </summary>
    public void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Subscribes only while enabled, so a disabled manager gives no level-up rewards.
    /// </summary>
    private void OnEnable()
    {
        AccountManager.OnLevelUp += LevelUpReward;
    }

    private void OnDisable()
    {
        AccountManager.OnLevelUp -= LevelUpReward;
    }

    private void LevelUpReward(int level)
    {
        print($"Level Up: {level}");
        AwardCurrency(1);

        // ToList takes a snapshot, because the loop removes entries from levelUnlockIcon and a
        // dictionary can't be changed while it is being enumerated. Example: with {"icon_3":5,
        // "border_1":7} at level 6, only icon_3 is released; it parses to type "icon" and index 3.
        var levelUnLocks = levelUnlockIcon.Where(x => x.Value <= level).ToList();
        foreach (var vkp in levelUnLocks)
        {
            print($"Unlocked: {vkp.Key}");
            var splitName = vkp.Key.Split('_');
            var type = splitName[0];
            // int.Parse throws if the part after '_' is not a number. Keys come from
            // SetUpUnlockLevels or from the save.
            var index = int.Parse(splitName[1]);
            if (type == iconString)
            {
                unlockedIcons.Add(index);
                RewardManager.Instance.AddRewardIcon(index);
            }
            else
            {
                unlockedBorders.Add(index);
                RewardManager.Instance.AddRewardBorder(index);
            }

            // Removing the entry keeps later level-ups from granting the same item again.
            levelUnlockIcon.Remove(vkp.Key);
        }
    }

    public static SkinData GetHeroSkin(SkinController skinController)
    {
        return GetHeroSkin(skinController.HeroSkinID, skinController.SkinIndexOverride);
    }

    /// <summary>
    /// An empty heroID returns null silently; an unknown one logs an error and returns null. A
    /// skinIndex of -1 means the currently equipped index. Example: ("abc", -1) with skin 2
    /// equipped returns skinList.SafeIndex(2).
    /// </summary>
    public static SkinData GetHeroSkin(string heroID, int skinIndex)
    {
        if (heroID == "") return null;
        if (!Instance.HeroSkins.TryGetValue(heroID, out var skinList))
        {
            Debug.LogError($"Specific Skin not found! ID: {heroID} - index: {skinIndex}");
            return null;
        }

        //If override is enabled, use that
        var selectedSkin = skinIndex == -1 ? GetHeroEquippedSkinIndex(heroID) : skinIndex;
        return skinList.SafeIndex(selectedSkin);
    }

    /// <summary>
    /// An empty extraID gives the hero's base sprite; any other value asks the skin for that extra
    /// variant. The controller decides the shadow flag.
    /// </summary>
    public static void ApplySkin(SpriteRenderer spriteRenderer, SkinController skinController, string extraID = "")
    {
        var skinData = skinController.GetSkinData();

        //Use specialized
        spriteRenderer.sprite = extraID != "" ? skinData.GetExtraSkin(extraID, skinController.IsShadow) : skinData.GetHeroSkin(skinController.IsShadow);
    }

    /// <summary>
    /// heroID must be a key of HeroSkins, because GetHeroSkin returns null otherwise and the skin
    /// is dereferenced straight away.
    /// </summary>
    public static void ApplySkin(SpriteRenderer spriteRenderer, string heroID, int skinIndex, string extraID = "", bool isShadow = false)
    {
        var skinData = GetHeroSkin(heroID, skinIndex);

        //Use specialized
        spriteRenderer.sprite = extraID != "" ? skinData.GetExtraSkin(extraID, isShadow) : skinData.GetHeroSkin(isShadow);
    }

    /// <summary>
    /// Clears every equipped choice back to 0. It must therefore run before saved equips are
    /// overlaid, as FirstLoad does. It also stamps HeroID and Index onto each SkinData so that
    /// later calls can work from the object alone.
    /// </summary>
    public void SetUpSkins()
    {
        equippedSkins.Clear();
        foreach (var (heroID, listSkinData) in HeroSkins)
        {
            equippedSkins.Add(heroID, 0);
            for (var index = 0; index < listSkinData.Count; index++)
            {
                var skinData = listSkinData[index];
                skinData.HeroID = heroID;
                skinData.Index = index;
            }
        }

        for (var index = 0; index < Icons.Count; index++)
        {
            var iconData = Icons[index];
            iconData.IsBorder = false;
            iconData.Index = index;
        }
        for (var index = 0; index < Borders.Count; index++)
        {
            var iconData = Borders[index];
            iconData.IsBorder = true;
            iconData.Index = index;
        }
    }

    /// <summary>
    /// Takes the index out of the hero's owned list without saving; it does nothing if the hero or
    /// the index is absent.
    /// </summary>
    public void DebugLockSkin(SkinData skinData)
    {
        if (!Instance.purchasedSkins.TryGetValue(skinData.HeroID, out var listIntOwnedIndex)) return;
        if (!listIntOwnedIndex.Contains(skinData.Index)) return;
        listIntOwnedIndex.Remove(skinData.Index);
    }

    /// <summary>
    /// Resolves the skin through GetHeroSkin, so an index of -1 unlocks the skin that is currently
    /// equipped.
    /// </summary>
    public static bool UnlockSkin(string heroID, int index)
    {
        return UnlockSkin(GetHeroSkin(heroID, index));
    }

    /// <summary>
    /// Returns false, and changes nothing, if the skin is already owned. Otherwise it records the
    /// skin, creating the hero's list on first unlock, and passes the skin to RewardManager. It
    /// does not save.
    /// </summary>
    public static bool UnlockSkin(SkinData skinData)
    {
        if (Instance.purchasedSkins.TryGetValue(skinData.HeroID, out var list))
        {
            if (list.Contains(skinData.Index)) return false;
            list.Add(skinData.Index);
        }
        else  
        {
            Instance.purchasedSkins.Add(skinData.HeroID, new List<int> { skinData.Index });
        }
        RewardManager.Instance.AddRewardSkin(skinData);

        return true;
    }

    /// <summary>
    /// The order matters: currency is checked first, then UnlockSkin, and only then is the cost
    /// deducted, so an already-owned skin returns false and costs nothing. Example: currency 3 and
    /// Cost 2 unlock the skin and leave 1, then the event fires and everything is saved.
    /// </summary>
    public static bool PurchaseSkin(SkinData skinData)
    {
        if (SkinCurrency < skinData.Cost) return false;
        if (!UnlockSkin(skinData)) return false;
        SkinCurrency -= skinData.Cost;
        OnCurrencyChange?.Invoke();
        WickedSaveManager.Instance.SaveAll();

        return true;
    }

    /// <summary>
    /// Index 0 counts as owned without any entry in purchasedSkins.
    /// </summary>
    public static bool IsSkinUnlocked(SkinData skinData)
    {
        if (skinData.Index == 0) return true;
        return Instance.purchasedSkins.TryGetValue(skinData.HeroID, out var list) && list.Contains(skinData.Index);
    }

    public static bool IsIconUnlocked(IconData iconData)
    {
        return iconData.IsBorder ? Instance.unlockedBorders.Contains(iconData.Index) : Instance.unlockedIcons.Contains(iconData.Index);
    }

    /// <summary>
    /// Returns the manager's own dictionary, so changes made through it affect the manager.
    /// </summary>
    public static Dictionary<string, List<SkinData>> GetAllSkins()
    {
        return Instance.HeroSkins;
    }

    /// <summary>
    /// Does not check ownership and does not save. It notifies listeners with the hero ID.
    /// </summary>
    public static void EquipSkin(SkinData skinData)
    {
        Instance.equippedSkins[skinData.HeroID] = skinData.Index;
        OnHeroEquipSkin?.Invoke(skinData.HeroID);
    }

    /// <summary>
    /// Resets the hero to index 0 whichever of its skins is passed in.
    /// </summary>
    public static void UnequipSkin(SkinData skinData)
    {
        Instance.equippedSkins[skinData.HeroID] = 0;
        OnHeroEquipSkin?.Invoke(skinData.HeroID);
    }

    public static bool IsSkinEquipped(SkinData skinData)
    {
        return Instance.equippedSkins[skinData.HeroID] == skinData.Index;
    }

    public static int GetHeroEquippedSkinIndex(string heroID)
    {
        return Instance.equippedSkins[heroID];
    }

    /// <summary>
    /// Does not check unlock state. Unlike EquipSkin, it saves immediately and raises no event.
    /// </summary>
    public static void EquipIconBorder(IconData iconData)
    {
        if(iconData.IsBorder)
        {
            Instance.equippedBorder = iconData.Index;
        }
        else
        {
            Instance.equippedIcon = iconData.Index;
        }
        
        WickedSaveManager.Instance.SaveAll();
    }

    public static IconData GetEquippedIcon()
    {
        return Instance.Icons.SafeIndex(Instance.equippedIcon);
    }

    public static int GetEquippedIconIndex()
    {
        return Instance.equippedIcon;
    }

    public static IconData GetEquippedBorder()
    {
        return Instance.Borders.SafeIndex(Instance.equippedBorder);
    }

    public static int GetEquippedBorderIndex()
    {
        return Instance.equippedBorder;
    }

    public static List<IconData> GetAllIcons()
    {
        return Instance.Icons;
    }

    public static List<IconData> GetAllBorders()
    {
        return Instance.Borders;
    }

    public static IconData GetIcon(int index)
    {
        return Instance.Icons.SafeIndex(index);
    }

    public static IconData GetBorder(int index)
    {
        return Instance.Borders.SafeIndex(index);
    }

    /// <summary>
    /// Raises the change event but does not save; PurchaseSkin and other callers save afterwards.
    /// </summary>
    public static void AwardCurrency(int value)
    {
        SkinCurrency += value;
        OnCurrencyChange?.Invoke();
    }

    /// <summary>
    /// Repeats the icon and border stamping done in SetUpSkins without touching equippedSkins.
    /// </summary>
    public void SetIconBorderData()
    {
        for (var index = 0; index < Icons.Count; index++)
        {
            var iconData = Icons[index];
            iconData.IsBorder = false;
            iconData.Index = index;
        }
        for (var index = 0; index < Borders.Count; index++)
        {
            var iconData = Borders[index];
            iconData.IsBorder = true;
            iconData.Index = index;
        }
    }

    /// <summary>
    /// The private helpers ignore items that are already unlocked. They also drop any pending level
    /// entry, so LevelUpReward can't grant the same item again.
    /// </summary>
    public void UnlockIconBorder(int index, bool isBorder)
    {
        if (isBorder)
        {
            UnlockBorder(index);
        }
        else
        {
            UnlockIcon(index);
        }
        
        WickedSaveManager.Instance.SaveAll();
    }

    private void UnlockIcon(int index)
    {
        if (unlockedIcons.Contains(index)) return;
        unlockedIcons.Add(index);
        levelUnlockIcon.Remove($"{iconString}_{index}");
    }

    private void UnlockBorder(int index)
    {
        if (unlockedBorders.Contains(index)) return;
        unlockedBorders.Add(index);
        levelUnlockIcon.Remove($"{borderString}_{index}");
    }

    /// <summary>
    /// Counts only purchasedSkins, so default index-0 skins are not included.
    /// </summary>
    public static int GetTotalUnlockedSkins()
    {
        var total = 0;
        foreach (var (key, list) in Instance.purchasedSkins)
        {
            total += list.Count;
        }

        return total;
    }

    #region Save System 

    public string GetKey()
    {
        return "SkinManager";
    }

    /// <summary>
    /// Holds only account-wide data; the key names must match those read in FirstLoad.
    /// </summary>
    public JObject GetSavableDataGlobal()
    {
        var jObject = new JObject();
        jObject.Add("SkinCurrency", SkinCurrency);

        jObject.Add("purchasedSkins", JToken.FromObject(purchasedSkins));
        jObject.Add("equippedSkins", JToken.FromObject(equippedSkins));
        jObject.Add("unlockedIcons", JToken.FromObject(unlockedIcons));
        jObject.Add("unlockedBorders", JToken.FromObject(unlockedBorders));
        jObject.Add("equippedIcon", equippedIcon);
        jObject.Add("equippedBorder", equippedBorder);
        jObject.Add("levelUnlockIcon", JToken.FromObject(levelUnlockIcon));
        return jObject;
    }

    /// <summary>
    /// Run, local and local-run scopes return null, since all of this manager's data is global.
    /// </summary>
    public JObject GetSavableDataGlobalRun()
    {
        return null;
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        return null;
    }

    /// <summary>
    /// Runs the full FirstLoad, then sums two older currency keys into LegacyCurrency; a missing
    /// key adds nothing. Example: 4 and 6 give 10.
    /// </summary>
    public void LegacyLoad()
    {
        FirstLoad();
        LegacyCurrency = 0;
        var ourSavedData = WickedSaveManager.GetGlobalData(GetKey());
        if (ourSavedData.TryGetValue("HalloweenCurrencyLegacy", out var token))
        {
            LegacyCurrency += (int)token;
        }

        if (ourSavedData.TryGetValue("XmasCurrency", out token))
        {
            LegacyCurrency += (int)token;
        }
    }

    public void FirstLoad()
    {
        // Must come first, because it clears equippedSkins before the saved values are merged in.
        SetUpSkins();
        var ourSavedData = WickedSaveManager.GetGlobalData(GetKey());
        if (ourSavedData.TryGetValue("SkinCurrency", out var token))
        {
            SkinCurrency = (int)token;
        }

        if (ourSavedData.TryGetValue("purchasedSkins", out token))
        {
            purchasedSkins = token.ToObject<Dictionary<string, List<int>>>();
        }

        if (ourSavedData.TryGetValue("equippedSkins", out token))
        {
            // Merged key by key: heroes added since the save keep 0, and saved IDs are written
            // even if they are not in HeroSkins.
            var getDic = token.ToObject<Dictionary<string, int>>();
            if (getDic.Count > 0)
            {
                foreach (var (savedHeroID, savedIndex) in getDic) equippedSkins[savedHeroID] = savedIndex;
            }
        }

        // Reset first so that an absent key leaves only {0}. A saved set replaces this set
        // entirely.
        unlockedIcons = new HashSet<int> { 0 };
        if (ourSavedData.TryGetValue("unlockedIcons", out token))
        {
            unlockedIcons = token.ToObject<HashSet<int>>();
        }

        unlockedBorders = new HashSet<int> { 0 };
        if (ourSavedData.TryGetValue("unlockedBorders", out token))
        {
            unlockedBorders = token.ToObject<HashSet<int>>();
        }

        if (ourSavedData.TryGetValue("equippedIcon", out token))
        {
            equippedIcon = (int)token;
        }

        if (ourSavedData.TryGetValue("equippedBorder", out token))
        {
            equippedBorder = (int)token;
        }

        // Loaded before SetUpUnlockLevels so that existing schedules are kept and not recomputed.
        if (ourSavedData.TryGetValue("levelUnlockIcon", out token))
        {
            levelUnlockIcon = token.ToObject<Dictionary<string, int>>();
        }

        SetUpUnlockLevels();
    }

    /// <summary>
    /// Each locked icon or border without EventUnlock either reuses its saved unlock level or gets
    /// the current level plus LevelsToUnlock. Example: at level 4 with LevelsToUnlock 3, "icon_2"
    /// is scheduled for 7 and stays 7 on later loads. Event items are never scheduled.
    /// </summary>
    private void SetUpUnlockLevels()
    {
        var level = AccountManager.GetLevel();
        for (var index = 0; index < Icons.Count; index++)
        {
            var iconData = Icons[index];
            var keyName = $"{iconString}_{index}";
            if (!unlockedIcons.Contains(index) && !iconData.EventUnlock)
            {
                if (levelUnlockIcon.TryGetValue(keyName, out var savedLevelUnlock))
                {
                    iconData.SavedUnlockLevel = savedLevelUnlock;
                }
                else
                {
                    savedLevelUnlock = level + iconData.LevelsToUnlock;
                    levelUnlockIcon.Add(keyName, savedLevelUnlock);
                    iconData.SavedUnlockLevel = savedLevelUnlock;
                }
            }
        }

        for (var index = 0; index < Borders.Count; index++)
        {
            var iconData = Borders[index];
            var keyName = $"{borderString}_{index}";
            if (!unlockedBorders.Contains(index) && !iconData.EventUnlock)
            {
                if (levelUnlockIcon.TryGetValue(keyName, out var savedLevelUnlock))
                {
                    iconData.SavedUnlockLevel = savedLevelUnlock;
                }
                else
                {
                    savedLevelUnlock = level + iconData.LevelsToUnlock;
                    levelUnlockIcon.Add(keyName, savedLevelUnlock);
                    iconData.SavedUnlockLevel = savedLevelUnlock;
                }
            }
        }
    }

    /// <summary>
    /// No per-slot data is stored, so there is nothing to restore.
    /// </summary>
    public void SlotLoad()
    {
    }

    #endregion
}
