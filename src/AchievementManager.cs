/*
 * Holds the achievement catalogue as a dictionary keyed by zero-based index, together with a
 * static per-index flag recording whether the one-time XP for an achievement has been paid.
 * FirstLoad is the main entry point: it restores those flags from global save data, wires each
 * achievement's triggers, loads slot progress, converts any legacy save read by LegacyLoad, and
 * pushes local state out through ConnectionManager.AchievementConnection. SetComplete fans a
 * completion out to notifications, rewards, the connection and XP. Unlock popups are queued in a
 * static list and drained one at a time by a coroutine, with each popup removing itself when
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using BRAVETOR.Utilities;
using UnityEngine.Events;
using Game;
using Newtonsoft.Json.Linq;
using Lean.Localization;
using JetBrains.Annotations;
  
/// <summary>
/// Saving and loading go through the IWickedSaveable members GetKey and the GetSavableData methods,
/// which the save manager calls under the key "AchievementManager".
/// </summary>
public class AchievementManager : SerializedMonoBehaviour, IWickedSaveable
{
    /// <summary>
    /// Several loops read entries with Achievements[i] or GetAchievement(i) for i from 0 to Count -
    /// 1, so the keys are expected to be exactly 0..Count-1.
    /// </summary>
    [SerializeField] public Dictionary<int, AchievementData> Achievements = new Dictionary<int, AchievementData>
    {
    };
          
    /// <summary>
    /// Index to "first-unlock XP already granted". This is static and global rather than per slot,
    /// so it survives slot switches and changes of Instance.
    /// </summary>
    private static Dictionary<int, bool> GlobalAchievementFirst = new();
    /// <summary>
    /// FIFO queue of popups waiting to be shown. Element 0 is the one on screen, and it is removed
    /// by AchievementNotification.OnDestroy.
    /// </summary>
    private static List<AchievementData> NotificationList = new ();

    public static int AchievemntCount => Instance.Achievements.Count;
    [SerializeField] private AchievementNotification prefabNotification;
    [SerializeField] private Transform achievementSpawn;
    [SerializeField] private GameObject achievementList;
    [SerializeField] private bool hasUnviewedAchievement = false;

    public static AchievementManager Instance;
    /// <summary>
    /// The single popup currently alive. Unity's overloaded bool check turns false once it is
    /// destroyed, which lets the coroutine spawn the next one.
    /// </summary>
    private static AchievementNotification NotificationObject;
    /// <summary>
    /// Raw legacy save read by LegacyLoad, kept until LegacyLoadConversion has applied it.
    /// </summary>
    private JObject LegacyData;
    
    /// <summary>
    /// Keeps one persistent instance: any later copy destroys itself before it can replace
    /// Instance. The survivor resets all achievement progress before any load runs.
    /// </summary>
    public void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        ClearAll();
    }
    
    /// <summary>
    /// Builds one "key,localized title" line per achievement and prints it as a single log message.
    /// </summary>
    public void PrintAchievs()
    {
        var res = "";
        foreach (var (key, achievementData) in Achievements)
        {
            res += string.Join(",",new List<string>
            {
                key.ToString(), 
                LeanLocalization.GetTranslationText("achTitle_"+achievementData.Name)
            }) + '\n';
        }
        print(res);
    }
    
    /// <summary>
    /// Throws KeyNotFoundException for an index FirstLoad has not filled.
    /// </summary>
    public bool GetGlobalAchievementState(int _ind)
    {
        return GlobalAchievementFirst[_ind];
    }
    
    /// <summary>
    /// For each listed language, prints rows of English title, localized title, quoted localized
    /// description and locale code. English titles are collected first so every row can pair with
    /// them. The current language is reset to "EN" after each language.
    /// </summary>
    public void PrintLanguagesAchievs()
    {
        LeanLocalization.SetCurrentLanguageAll("EN");
        var languageLess = new List<string>();
        for (int i = 0; i < Achievements.Count; i++)
        {
            var achievementData = Achievements[i];
            languageLess.Add(LeanLocalization.GetTranslationText("achTitle_"+achievementData.Name));
        }
        
        var languages = new List<(string local, string json)>();
        languages.Add(("CN","zh-CN"));
        languages.Add(("TCN","zh-TW"));
        languages.Add(("JP","ja-JP"));
        languages.Add(("KR","ko-KR"));
        languages.Add(("DE","de-DE"));
        languages.Add(("ES","es-ES"));
        languages.Add(("PT","pt-BR"));
        languages.Add(("PL","pl-PL"));
        foreach (var (language, jsonLanguage) in languages)
        {
            var languageString = "";
            LeanLocalization.SetCurrentLanguageAll(language);
            for (int i = 0; i < Achievements.Count; i++)
            {
                var achievementData = Achievements[i];
                languageString += string.Join(",",new List<string>
                {
                    languageLess[i], 
                    LeanLocalization.GetTranslationText("achTitle_"+achievementData.Name),
                    '"'+LeanLocalization.GetTranslationText("achDesc_"+achievementData.Name)+'"',
                    jsonLanguage,
                    
                }) + '\n';
            }
            LeanLocalization.SetCurrentLanguageAll("EN");
            print(languageString);
        }
    }

    /// <summary>
    /// Pauses the game while the list is open. Hide undoes both the pause and the visibility.
    /// </summary>
    public void Show()
    {
        HelperExtras.Pause();
        achievementList.SetActive(true);
    }
    
    public void Hide()
    {
        HelperExtras.Unpause();
        achievementList.SetActive(false);
    }

    /// <summary>
    /// The side effects run on every call, even for repeat unlocks. XP is awarded only the first
    /// time an index flips its global flag. This relies on FirstLoad having filled
    /// GlobalAchievementFirst for that index.
    /// </summary>
    public static void SetComplete(AchievementData achievementData)
    {
        CreateNotification(achievementData);
        RewardManager.Instance.AddRewardAchievement(achievementData);
        ConnectionManager.AchievementConnection.SetComplete(achievementData);
        Game.Notifications.NotificationAlertManager.instance.RaiseAchievUnlocked();
        
        
        //already unlockedOnce
        if(GlobalAchievementFirst[achievementData.Index]) return;
            
        //Give xp
        GlobalAchievementFirst[achievementData.Index] = true;
        AccountManager.AddXP(achievementData.XP);
    }

    public void UnlockAll()
    {
        foreach(var (key, value) in Achievements)
        {
            value.ForceComplete();
        }
    }
    
    public void ClearAll()
    {
        foreach(var (key, value) in Achievements)
        {
            value.Clear();
        }
    }

    public static AchievementData GetAchievement(AchievementCodes code)
    { 
        return GetAchievement((int) code);
    }
    
    /// <summary>
    /// Unlike the dictionary indexer, this reports the missing key in the exception message.
    /// </summary>
    public static AchievementData GetAchievement(int key)
    {
        if (!Instance.Achievements.TryGetValue(key, out var achievementData))
        {
            throw new KeyNotFoundException($"Achievement not found: {key}");
        }
        
        return achievementData;
    }

    public static List<AchievementData> GetAllAchievements()
    {
        return Instance.Achievements.Select(x=>x.Value).ToList();
    }
    
    
    /// <summary>
    /// Counts completed achievements by summing 1 for each Completed entry.
    /// </summary>
    public static int GetCompleteCount()
    {
        return Instance.Achievements.Values.Sum(x => x.Completed ? 1 : 0);

    }    
    public static int GetAchievementCount()
    {
        return Instance.Achievements.Count;
    }

    /// <summary>
    /// Achievements are off in "Duel" mode and with the creative modifier. They are also off once
    /// MapGlobalInfo.currentLoop is above 0, unless the caller passes ignoreEndlessRestriction.
    /// </summary>
    public static bool IsAchievementsEnabled(bool ignoreEndlessRestriction = false)
    {

        return WickedSaveManager.CurrentGameMode != "Duel"
            && !DifficultyManager.GetModifierStatus(DifficultyModifierOptions.CreativeMode)
            && (ignoreEndlessRestriction || MapGlobalInfo.currentLoop <= 0);
            
    }

    /// <summary>
    /// Concatenates the ItemUnlock lists of completed achievements. Items shared by several
    /// achievements appear once per achievement.
    /// </summary>
    public static List<ItemData> GetUnlockedItems()
    {
        List<ItemData> itemList = new List<ItemData>();
        foreach (var (key, achievementData) in Instance.Achievements)
        {
            if (!achievementData.Completed) continue;
            itemList.AddRange(achievementData.ItemUnlock);
        }
        
        return itemList;
    }    
    
    /// <summary>
    /// Makes the global XP flags match current completion, then writes every save immediately.
    /// </summary>
    private void DebugSyncGlobal()
    {
        foreach (var (key, achievementData) in Achievements)
        {
            GlobalAchievementFirst[key] = achievementData.Completed;
        }
        WickedSaveManager.Instance.SaveAll();
    }

    /// <summary>
    /// mode 0 syncs both ways, 1 only pushes game state outward, and 2 only pulls. For example,
    /// with mode 1 steamAsTrue is false, so a remote completion is never copied in.
    /// </summary>
    public void LoadSteamAchieves(int mode=0)
    {
        bool steamAsTrue = mode is not 1;
        bool gameAsTrue = mode is not 2;
        foreach (var achievementData in Achievements.Values)
        {
            var state = ConnectionManager.AchievementConnection.GetComplete(achievementData.Index);
            if (steamAsTrue && state && !achievementData.Completed) achievementData.SetComplete();
            // Pushing happens only when the connection reports the achievement incomplete.
            // Completion takes priority over partial progress, and zero progress is not sent.
            if (!gameAsTrue || state) continue;
            if (achievementData.Completed)
            {
                ConnectionManager.AchievementConnection.SetComplete(achievementData);
                continue;
            }
            if (achievementData.Progress > 0)
            {
                ConnectionManager.AchievementConnection.SetProgress(achievementData);
            }
        }
    }

    // Notification Section
    
    public static void CreateNotification(AchievementData achievementData)
    {
        // The coroutine is started only when the queue goes from empty to one item. Later items
        // are picked up by the already running loop, so two loops never run at once.
        NotificationList.Add(achievementData);

        if (NotificationList.Count == 1)
        {
            Instance.StartCoroutine(DisplayNotificationOnScreenIfAnyInList());
        }
    }
    
    public static void RemoveNotification(AchievementData achievementData)
    {
        NotificationList.Remove(achievementData);
    }
    
    /// <summary>
    /// Shows a popup for a random index in 0..Count-1; Random.Range with ints excludes the upper
    /// bound.
    /// </summary>
    public void ForceNotification()
    {
        CreateNotification(GetAchievement(UnityEngine.Random.Range(0, GetAchievementCount())));
    }
    
    /// <summary>
    /// Polls every half second. When no popup is alive it spawns one for the current head of the
    /// queue. It ends once the queue is empty, and the next CreateNotification starts it again.
    /// </summary>
    static IEnumerator DisplayNotificationOnScreenIfAnyInList()
    {
        while (NotificationList.Count > 0)  // do this until there are no more notifications to display
        {
            // if there is no notification currently on the screen
            if (!NotificationObject)
            {
                //spawn it on the Prefab GameObject and get its reference
                NotificationObject = Instantiate(Instance.prefabNotification,Instance.achievementSpawn.position, Quaternion.identity,Instance.achievementSpawn.transform);
                NotificationObject.SetupAchievementNotification(NotificationList[0]);
            }
            yield return new WaitForSeconds(.5f);
        }
    }

    public bool HasNotification()
    {
        return hasUnviewedAchievement;
    }
    
    public void SetNotificationSaveState(bool value)
    {
        hasUnviewedAchievement = value;
    }

    public string GetKey()
    {
        return "AchievementManager";
    }
    
    /// <summary>
    /// Guards against wiring the triggers twice, since both LegacyLoad and FirstLoad call
    /// SetUpTriggers.
    /// </summary>
    private bool triggersInitialized;
    private void SetUpTriggers()
    {
        if (triggersInitialized)
        {
            return;
        }

        for (int i = 0; i < Achievements.Count; i++)
        {
            GetAchievement(i).SetUpTriggers();
        }
        
        triggersInitialized = true;
    }
    
    /// <summary>
    /// Reads legacy progress entries named like "x_3", which become zero-based index 2 via the part
    /// after the first underscore, minus 1. Entries whose progress reaches ProgressTotal are marked
    /// complete on the connection, and every other key is reset there. LegacyData is kept for
    /// LegacyLoadConversion.
    /// </summary>
    public void LegacyLoad()
    { 
        SetUpTriggers();
        LegacyData = WickedSaveManager.GetGlobalData("achievements");

        //incase needed, but not saved
        if (!LegacyData.TryGetValue("AchievementProgress", out var achievementProgressObject))
        {
            return;
        }

        List<int> toSet = new List<int>();
        var achievementComplete = (JObject)achievementProgressObject;
        foreach (var (id, progressObject) in achievementComplete)
        {

            // int.Parse throws if the part after the underscore is not a number.
            var achievement = int.Parse(id.Split("_")[1])-1;

            var progress = (int)progressObject;
            if (GetAchievement(achievement).ProgressTotal <= progress)
            {
                toSet.Add(achievement);
            }
        }

        // Except yields each key not in toSet, so incomplete and absent achievements alike are
        // reset remotely.
        foreach (var s in Achievements.Select(x => x.Key).Except(toSet))
        {
            ConnectionManager.AchievementConnection.Reset(s);
        }
        foreach (var achievement in toSet)
        {
            ConnectionManager.AchievementConnection.SetComplete(GetAchievement(achievement));
        }
    }
    
    /// <summary>
    /// use if LegacyLoad has been loaded
    /// </summary>
    private void LegacyLoadConversion()
    {
        // Returns at once unless LegacyLoad stored data. LegacyData is cleared at the end, so the
        // conversion applies only once.
        if (LegacyData == null) return;
        
        //incase needed, but not saved
        var achievementComplete = new JObject();
        var savedKaijuCombinations = new JArray();
        var savedMythicCombinations = new JArray();
        
        
        if (LegacyData.TryGetValue("AchievementProgress", out var achievementProgressObject))
        {
            achievementComplete = (JObject)achievementProgressObject;
        }
        if (LegacyData.TryGetValue("savedKaijuCombinations", out var savedKaijuCombinationsObject))
        {
            savedKaijuCombinations = (JArray)savedKaijuCombinationsObject;
        }
        if (LegacyData.TryGetValue("savedMythicCombinations", out var savedMythicCombination))
        {
            savedMythicCombinations = (JArray)savedMythicCombination;
        }

        foreach (var (id, progressObject) in achievementComplete)
        {
            // Strips the fixed "achievement_" prefix; for example "achievement_5" gives index 4.
            var achievement = int.Parse(id[("achievement_".Length)..])-1;
            Achievements[achievement].Progress = (int)progressObject;
            Achievements[achievement].Completed = Achievements[achievement].Progress >= Achievements[achievement].ProgressTotal;
        }

        {
            var fatherOfKaiju = GetAchievement(AchievementCodes.FatherOfKaiju);
            // These two achievements keep their combination lists in Extras. The trigger's Load is
            // called after the list is placed there.
            fatherOfKaiju.Extras["kaijuList"] = savedKaijuCombinations;
            fatherOfKaiju.AchievementTrigger.Load();
        }
        {
            var forgottenPrayers = GetAchievement(AchievementCodes.ForgottenPrayers);
            forgottenPrayers.Extras["currentDeities"] = savedMythicCombinations;
            forgottenPrayers.AchievementTrigger.Load();
        }

        // For these three codes, any recorded progress is enough to force completion.
        foreach (var achievementCodes in new []{AchievementCodes.Hammer,AchievementCodes.Necronomicrown,AchievementCodes.RetromationItem})
        {
            var achievementHammer = GetAchievement(achievementCodes);
            if (achievementHammer.Progress > 0)
            {
                achievementHammer.ForceComplete();
            }
        }
        

        // Sets the XP flags from converted completion, so already completed legacy achievements do
        // not grant XP again.
        foreach (var (key, achievementData) in Achievements)
        {
            GlobalAchievementFirst[key] = achievementData.Completed;
        }
        
        LegacyData = null;
    }
    
    /// <summary>
    /// The order matters. Flags must exist before anything can complete, triggers must be wired
    /// before slot data loads, and the legacy conversion overwrites slot progress. The final push
    /// uses mode 1, which only sends local state outward.
    /// </summary>
    public void FirstLoad()
    {
        if (WickedSaveManager.GetGlobalData(GetKey()).TryGetValue("GlobalAchievementFirst",out var achievementCompleteFirst))
        {
            // The saved flags are a positional list, so entry i restores index i.
            var array = achievementCompleteFirst.ToObject<List<bool>>();
            
            for (int i = 0; i < array.Count; i++)
            {
                GlobalAchievementFirst[i] = array[i];
            }     
        }

        // Pads with false for achievements added after the save was written. For example, 40 saved
        // flags and 45 achievements fill indices 40 to 44.
        for (int i = GlobalAchievementFirst.Count; i < Achievements.Count; i++)
        {
            GlobalAchievementFirst[i] = false;
        }
        
        SetUpTriggers();
        SlotLoad();
        LegacyLoadConversion();
        LoadSteamAchieves(1);
    }

    /// <summary>
    /// Progress is cleared first, so a slot without "AchievementData" leaves every achievement
    /// empty rather than keeping the previous slot's state. Array element i loads into achievement
    /// i.
    /// </summary>
    public void SlotLoad()
    {
        ClearAll();
        if (!WickedSaveManager.GetSlotData(GetKey()).TryGetValue("AchievementData", out JToken achievementProgress)) return;

        var achievementArray = (JArray)achievementProgress;

        for (int i = 0; i < achievementArray.Count; i++)
        {
            GetAchievement(i).LoadData((JObject)achievementArray[i]);
        }

        if (WickedSaveManager.GetSlotData(GetKey()).TryGetValue("HasAchievNotific", out var hasUnviewed))
        {
            hasUnviewedAchievement = hasUnviewed.Value<bool>();
        }
        else
        {
            hasUnviewedAchievement = false;
        }

    }

    /// <summary>
    /// Writes the flags in dictionary enumeration order, which FirstLoad reads back positionally as
    /// indices 0, 1 and so on.
    /// </summary>
    public JObject GetSavableDataGlobal()
    {
        var completeArray = new List<bool>();

        foreach (var value in GlobalAchievementFirst.Select(val=>val.Value))
        {
            completeArray.Add(value);
        }

        var achievementSave = new JObject();
        achievementSave.Add("GlobalAchievementFirst", new JArray(completeArray));

        return achievementSave;
    }
    
    public JObject GetSavableDataGlobalRun()
    {
        return null; 
    }

    /// <summary>
    /// Recomputes the unviewed flag while saving: it is true when any achievement still wants to
    /// show its notification. The completed count is stored alongside the per-achievement data.
    /// </summary>
    public JObject GetSavableDataLocal()
    {
        var completeArray = new JArray();
        hasUnviewedAchievement = false;

        foreach (var (key, achievementData) in this.Achievements)
        {
            completeArray.Add(achievementData.GetSaveData());
            if (achievementData.ShouldShowNotification())
            {
                hasUnviewedAchievement = true;
            }
        }
        
        var achievementSave = new JObject();
        achievementSave.Add("AchievementData", completeArray);
        achievementSave.Add("AchievementCompleted", GetCompleteCount());
        achievementSave.Add("HasAchievNotific", hasUnviewedAchievement);

        return achievementSave;
    }
    
    public JObject GetSavableDataLocalRun()
    {
        return null;     
    }
    

    /// <summary>
    /// Static callbacks shared across the game. They belong to the type rather than an instance and
    /// stay null until something subscribes.
    /// </summary>
    public static System.Action<int, EntityController> OnUnitElimination;
    public static System.Action<bool> OnLevelComplete;
    public static System.Action<float> OnDamageDealt;
    public static System.Action OnBossDefeated;
    public static System.Action<HeroDataRework> OnHeroPurchase;
    public static System.Action OnRunReset;
    public static System.Action<HeroDataRework> OnHeroUpdate; 
    public static System.Action<HeroDataRework> OnSellHero;
    public static System.Action OnPet;
    public static System.Action<HeroDataRework> OnHeroMVP;
    public static System.Action<ItemData> OnInteractionItem;
    public static System.Action<string> OnBiomancerVariant;
    public static System.Action<int> OnMythicVariant;
}
