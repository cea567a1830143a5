/*
 * Keeps the game's persistent state as two JSON trees: a global one and one for the active save
 * slot out of three. Registered IWickedSaveable components fill and read these trees under their
 * own keys. Initialize loads the newer of the local and cloud saves, gives each component its
 * first load, saves once and opens scene 1. Swapping slot or game mode saves under the old one,
 * reloads slot data and calls SlotLoad on each component. Run data lives under the game mode's
 * name, in the global tree for Duel and in the slot tree otherwise, and saves write both trees to
 * local storage and to the cloud.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;


public class WickedSaveManager : MonoBehaviour
{
    [HideInInspector]
    public bool DoneLoading = false;

    /// <summary>
    /// Each entry is cast to IWickedSaveable in InitializeRoutine, so a component that does not
    /// implement it throws there.
    /// </summary>
    [SerializeField] private List<Component> savableComponents = new List<Component>();
    private List<IWickedSaveable> managers = new List<IWickedSaveable>();

    public static event Action OnSlotLoad, OnSlotChanged;
    /// <summary>
    /// Raised with rising fractions while components load, then with 1 once all are done.
    /// </summary>
    public static event Action<float> OnLoadUpdate; // 0-1
    public static event Action OnLoadEnd;

    public static WickedSaveManager Instance;
    public static int CurrentSaveSlot = 1;
    public static string CurrentGameMode = GameModeKeys.Campaign;
    /// <summary>
    /// Static so the data outlives scene changes and serves the static accessors; loading replaces
    /// both trees wholesale.
    /// </summary>
    private static JObject GlobalData = new JObject();
    private static JObject SlotData = new JObject();
    private static WickedLocalSave WickedLocalSave = new WickedLocalSave();
    private static WickedCloudSave WickedCloudSave = new WickedCloudSave();

    /// <summary>
    /// Chosen in LoadAll by whichever global save is newer; slot loading then reads from the same
    /// source.
    /// </summary>
    private static bool UsingCloud;

    /// <summary>
    /// One-shot guard so the legacy conversion runs at most once per session, even though LoadAll
    /// calls itself after converting.
    /// </summary>
    private static bool LegacySaveFlag = true;
    /// <summary>
    /// Turned off by DebugRemoveAllSaves and RestoreSave just before quitting, so nothing writes
    /// the cleared saves back.
    /// </summary>
    private static bool CanSave = true;

    /// <summary>
    /// While true, SaveAll does nothing unless it is clearing data, so saves never capture
    /// components that have not loaded yet.
    /// </summary>
    private static bool IsLoading = true;
    private static bool GigaLegacy = false;

    public const string TimestampKey = "timestamp";
    public const string SaveSlotKey = "SaveSlot";
    public const string SaveVersionKey = "SaveVersion";

    public const string PlaytimeKey = "Playtime";
    public const string SnippetKey = "Snippet";
    public const string ResetRunKey = "ResetRun";

    /// <summary>
    /// Tick count at the last playtime sample; SavePlaytime adds the time since then and resets it.
    /// </summary>
    private static long StartPlayTime;

    void Awake()
    {
        // Runs before the duplicate check; the shared static data is only emptied by the first
        // instance.
        DoneLoading = false;

        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        GlobalData = new JObject();
        SlotData = new JObject();

        DontDestroyOnLoad(gameObject);
        DuelProgressManager.OnGameModeChange += _ => ChangeGameMode();

        StartPlayTime = DateTime.Now.Ticks;
    }

    public void Initialize()
    {
        StartCoroutine(InitializeRoutine());
    }

    /// <summary>
    /// Components load one per frame in list order, so when a component's FirstLoad runs, every
    /// earlier entry has already run its own.
    /// </summary>
    private IEnumerator InitializeRoutine()
    {
        foreach (var comp in savableComponents)
        {
            managers.Add((IWickedSaveable)comp);
        }

        yield return null;

        // Load data from files
        yield return LoadAll();

        for (var i = 0; i < managers.Count; i++)
        {
            var manager = managers[i];

            yield return null;

            SplashScreen.ChangeWhatIsLoading(manager.GetKey());
            manager.FirstLoad();
            // Progress is reported before the next component; four components give 0, 0.25, 0.5
            // and 0.75, then 1 below.
            OnLoadUpdate?.Invoke((float)i / managers.Count);
        }

        OnLoadUpdate?.Invoke(1);
        // Loading has to end before SaveAll, otherwise the save below would be skipped.
        IsLoading = false;
        SplashScreen.ChangeWhatIsLoading("SaveAll");
        // Save to add stuff to the save from all Save Files 
        SaveAll();

        yield return null;

        // A giga-legacy save reloads achievements and saves the result before the application
        // quits.
        if (GigaLegacy)
        {
            SplashScreen.ChangeWhatIsLoading("GigaLegacy");
            print("GIGA LEGACY DETECTED");
            GigaLegacy = false;

            AchievementManager.Instance.LoadSteamAchieves(2);
            
            yield return null;

            SaveAll();

            yield return null;

            Application.Quit();
        }

        SplashScreen.ChangeWhatIsLoading("LoadScene");
        SceneManager.LoadScene(1);
        DoneLoading = true;

        SplashScreen.ChangeWhatIsLoading("OnLoadEnd");
        OnLoadEnd?.Invoke();
    }

    //call to remove all saved data 
    public void DebugRemoveAllSaves()
    {
        WickedLocalSave.ClearAll();
        WickedCloudSave.SetCloudState(false);
        CanSave = false;
        Application.Quit();
    }
    
    /// <summary>
    /// Only toggles between Campaign and Duel; any other current mode throws
    /// NotImplementedException.
    /// </summary>
    private void ChangeGameMode()
    {
        string newMode = CurrentGameMode switch
        {
            GameModeKeys.Campaign => GameModeKeys.Duel,
            GameModeKeys.Duel => GameModeKeys.Campaign,
            _ => throw new NotImplementedException()
        };

        SwapGameMode(newMode);
    }

    /// <summary>
    /// Only changes the mode key and saves; no slot reload happens, so the run in memory is written
    /// under Endless.
    /// </summary>
    public static void SwapCampaignToEndless()
    {
        if (CurrentGameMode != GameModeKeys.Campaign) return;
        
        RunStateManager.SetRunReset(false);
        CurrentGameMode = GameModeKeys.Endless;
        Instance.SaveAll();
    }
    
    /// <summary>
    /// The save has to come before the mode changes so the outgoing run data is stored under the
    /// old mode's key.
    /// </summary>
    public static void SwapGameMode(string gameMode)
    {
        if (gameMode == CurrentGameMode)
            return;
        Instance.SaveAll();
        CurrentGameMode = gameMode;

        // IsLoading blocks saves triggered while components reload, which would otherwise write
        // half-loaded state.
        IsLoading = true;
        Instance.LoadSaveSlot(CurrentSaveSlot);
        for (var i = 0; i < Instance.managers.Count; i++)
        {
            var manager = Instance.managers[i];
            manager.SlotLoad();
        }

        IsLoading = false;
    }

    private void ChangeSlot()
    {
        // Cycles through slots 1, 2, 3 and back to 1.
        var targetSaveSlot = CurrentSaveSlot + 1;
        if (targetSaveSlot > 3)
            targetSaveSlot = 1;
        print($"Switching to slot {targetSaveSlot}");

        SwapSaveSlot(targetSaveSlot);
    }

    public static void SwapSaveSlot(int slot)
    {
        if (slot == CurrentSaveSlot)
            return;
        Instance.SaveAll();
        CurrentSaveSlot = slot;

        IsLoading = true;
        Instance.LoadSaveSlot(slot);
        for (var i = 0; i < Instance.managers.Count; i++)
        {
            var manager = Instance.managers[i];
            manager.SlotLoad();
        }

        IsLoading = false;

        SaveScreen.instance.SelectSavedSlot(slot);
        
        OnSlotChanged?.Invoke();
    }

    /// <summary>
    /// Slots are numbered 1 to 3 here, while the snippet and the save screen use 0-based indices.
    /// Leaving the active slot first means the save at the end writes the newly selected slot, not
    /// the deleted one.
    /// </summary>
    public static void ClearSlotData(int slot)
    {
        // if were playing the save that's being deleted, move to a different save
        if (slot == CurrentSaveSlot) Instance.ChangeSlot();
        
        SaveSnippetManager.Instance.ResetSaveSnippet(slot - 1); //this is 0 index base
        WickedCloudSave.ClearLocalData(slot);
        WickedLocalSave.ClearLocalData(slot);
        SaveScreen.instance.DeleteSaveUpdateUI(slot - 1, false);
        Instance.SaveAll();
    }

    private void DebugDeleteSave(int slot)
    {
        ClearSlotData(slot);
    }

    public void SaveAll() => SaveAll(false);
    
    private void SaveAll(bool clearData)
    {
        // clearData empties both trees first, so only what components return now is saved. It also
        // bypasses the loading guard, which the legacy conversion in LoadAll relies on.
        if (!clearData && IsLoading) return;
        
        if (clearData)
        {
            GlobalData.RemoveAll();
            SlotData.RemoveAll();
        }
        
        // A fixed-width digit string, so comparing two timestamps as text orders them by time;
        // LoadAll depends on this.
        var now = DateTime.Now.ToString("yyyyMMddHHmmssffff");
        PrepareSaveableData(now);
        SaveData(now);
    }

    /// <summary>
    /// For the global and slot sections, a null return leaves the key's earlier value in place. Run
    /// data is rebuilt fresh on every save, so a null there drops that component's key from the
    /// mode's object.
    /// </summary>
    private static void PrepareSaveableData(string timestamp)
    {
        GlobalData[TimestampKey] = timestamp;
        GlobalData[SaveSlotKey] = CurrentSaveSlot;
        GlobalData[SaveVersionKey] = 2;
        SlotData[TimestampKey] = timestamp;
        SlotData[SaveSlotKey] = CurrentSaveSlot;
        SlotData[SaveVersionKey] = 2;
        SavePlaytime();

        JObject submit;
        JObject localRun = new JObject();
        foreach (var manager in Instance.managers)
        {
            if ((submit = manager.GetSavableDataGlobal()) != null)
                GlobalData[manager.GetKey()] = submit;
            
            if ((submit = manager.GetSavableDataLocal()) != null)
                SlotData[manager.GetKey()] = submit;

            if ((submit = IsGameModeGlobal() ? manager.GetSavableDataGlobalRun() : manager.GetSavableDataLocalRun()) != null)
                localRun[manager.GetKey()] = submit;
        }

        if (IsGameModeGlobal())
        {
            GlobalData[CurrentGameMode] = localRun;
        }
        else
        {
            SlotData[CurrentGameMode] = localRun;
        }
    }
    
    private static void SaveData(string timestamp)
    {
        // Local and cloud storage receive the same two trees, one write after the other.
        if (!CanSave) return;
        
        WickedLocalSave.SaveGlobalData(GlobalData, timestamp);
        WickedLocalSave.SaveLocalData(SlotData, CurrentSaveSlot, timestamp);
        WickedCloudSave.SaveGlobalData(GlobalData);
        WickedCloudSave.SaveLocalData(SlotData, CurrentSaveSlot);
    }

    private IEnumerator LoadAll()
    {
        GlobalData.RemoveAll();
        SlotData.RemoveAll();

        var localGlobalData = WickedLocalSave.LoadGlobalData();
        var cloudGlobalData = WickedCloudSave.LoadGlobalData();

        // A save counts as present only if it has a timestamp.
        var noCloudSave = cloudGlobalData == null || !cloudGlobalData.TryGetValue(TimestampKey, out _);
        var noLocalSave = localGlobalData == null || !localGlobalData.TryGetValue(TimestampKey, out _);
        
        // With neither save present, both trees stay empty and the current slot and source choice
        // are left as they were.
        if (noCloudSave && noLocalSave)
        { 
            yield break;
        }

        
        if (noCloudSave)
            UsingCloud = false;
        else if (noLocalSave)
            UsingCloud = true;
        else
        {
            var localTime = (string)localGlobalData[TimestampKey];
            // Cloud is used only when its timestamp sorts strictly after the local one, so ties go
            // to local.
            UsingCloud = String.Compare((string)cloudGlobalData[TimestampKey], localTime) > 0;
        }

        GlobalData = UsingCloud ? cloudGlobalData : localGlobalData;

        // Each component runs LegacyLoad, the cleared trees are rebuilt from components and saved,
        // and then LoadAll reads the new save again. The flag stops that second pass from
        // converting again.
        if (LegacySaveFlag && GlobalData.TryGetValue("LegacyLoad", out var _))
        {
            LegacySaveFlag = false;
            GlobalData.Remove("LegacyLoad");

            foreach (var manager in managers)
            {
                manager.LegacyLoad();
            }

            SaveAll(true);

            yield return LoadAll();

            yield break;
        }

        if (GlobalData.TryGetValue("GigaLegacyLoad", out var _t))
        {
            GlobalData.Remove("GigaLegacyLoad");
            // The stored value is cast to bool; InitializeRoutine acts on it after its first save.
            GigaLegacy = (bool) _t;
        }

        CurrentSaveSlot = 1;
        
        if (GlobalData.TryGetValue(SaveSlotKey, out var saveSlot))
        {
            CurrentSaveSlot = (int)saveSlot;
        }

        // A stored slot outside 1 to 3 is clamped, so 0 becomes 1 and 7 becomes 3.
        CurrentSaveSlot = Mathf.Clamp(CurrentSaveSlot, 1, 3);
        LoadSaveSlot(CurrentSaveSlot);
    }

    private void LoadSaveSlot(int slot)
    {
        // Reset first so an early return or missing data still leaves an empty tree, not the
        // previous slot's data.
        SlotData = new JObject();

        if (slot == -1)
        {
            return;
        }

        var localSaveData = WickedLocalSave.LoadLocalData(slot);
        // Data whose stored slot number differs from the requested slot is discarded; data without
        // a slot number is kept.
        if (localSaveData != null && localSaveData.TryGetValue(SaveSlotKey, out var localSlot))
        {
            localSaveData = (int)localSlot == slot ? localSaveData : null;
        }

        var cloudSaveData = WickedCloudSave.LoadLocalData(slot);
        if (cloudSaveData != null && cloudSaveData.TryGetValue(SaveSlotKey, out var cloudSlot))
        {
            cloudSaveData = (int)cloudSlot == slot ? cloudSaveData : null;
        }

        // The slot comes from the source chosen for global data, even if only the other source
        // holds this slot.
        SlotData = UsingCloud ? cloudSaveData : localSaveData;

        if (SlotData == null)
            SlotData = new JObject();
    }

    /// <summary>
    /// A missing key yields a new empty JObject that is not attached to the tree, so changes to it
    /// are not saved. A value that is not an object makes the cast throw.
    /// </summary>
    public static JObject GetGlobalData(string key)
    {
        var r = new JObject();
        if (GlobalData.TryGetValue(key, out var tokenResult))
            r = (JObject)tokenResult;

        return r;
    }

    public static JObject GetSlotData(string key)
    {
        JObject r = new JObject();
        if (SlotData.TryGetValue(key, out var tokenResult))
            r = (JObject)tokenResult;
        return r;
    }

    /// <summary>
    /// Unlike the other getters, this converts a token of any type to T and falls back only when
    /// the key is absent.
    /// </summary>
    public static T GetSlotSpecificData<T>(string key, T fallback)
    {
        if(SlotData.TryGetValue(key, out var tokenResult))
            return tokenResult.ToObject<T>();
        
        return fallback;
    }
    
    public static JObject GetGameModeData(string key)
    {
        return GetGameModeData(key, CurrentGameMode);
    }
    
    public static JObject GetGameModeData(string key, string gameMode)
    {
        // Duel data is read from the global tree and every other mode from the active slot,
        // matching where PrepareSaveableData writes it.
        var source = IsGameModeGlobal(gameMode) ? GlobalData : SlotData;
        
        if (!source.TryGetValue(gameMode, out var gameModeResult))
            return new JObject();

        return !((JObject)gameModeResult).TryGetValue(key, out var data) ? new JObject() : (JObject) data;
    }

    public static bool IsGameModeGlobal()
    {
        return IsGameModeGlobal(CurrentGameMode);
    }
    
    public static bool IsGameModeGlobal(string gameMode)
    {
        return gameMode == GameModeKeys.Duel;
    }

    public static void RestoreSave()
    {
        WickedLocalSave.LegacyClearSave();
        WickedCloudSave.LegacyClearSave();
        CanSave = false;
        Application.Quit();
    }

    void OnApplicationQuit()
    {
        // Writes the trees as they stand with playtime added, without asking components for fresh
        // data.
        if (IsLoading) return;
        SavePlaytime();
        SaveData(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
    }

    private static void SavePlaytime()
    {
        // Time is counted in ticks of 100 ns: 10 seconds since the last sample adds 100,000,000 to
        // both the global and slot totals. Resetting the start keeps the same span from being
        // counted twice.
        var currentPlaytime = DateTime.Now.Ticks - StartPlayTime;
        StartPlayTime = DateTime.Now.Ticks;

        if (GlobalData.TryGetValue(PlaytimeKey, out var currentGlobalPlaytime))
        {
            GlobalData[PlaytimeKey] = (long)currentGlobalPlaytime + currentPlaytime;
        }
        else
        {
            GlobalData[PlaytimeKey] = currentPlaytime;
        }

        if (SlotData.TryGetValue(PlaytimeKey, out var currentSlotPlaytime))
        {
            SlotData[PlaytimeKey] = (long)currentSlotPlaytime + currentPlaytime;
        }
        else
        {
            SlotData[PlaytimeKey] = currentPlaytime;
        }
    }
}
