/*
 * Keeps zone progress as a singleton that survives scene loads. It holds a status for each
 * configured ZoneData, paired by list index, plus per-hero crown records for each zone and the
 * current zone. Beating a zone marks it Beaten and unlocks its LockedZones, and crown totals are
 * worked out on request from which heroes have finished a zone. Setting the current zone updates
 * MapGlobalInfo and the foreground, then raises OnCurrentZoneChange. SlotLoad rebuilds this state
 * for a slot, and the GetSavableData methods write crowns, notifications and the current zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZonesManager : MonoBehaviour, IWickedSaveable
{
    /// <summary>
    /// Entry i holds the status of zones[i]. Each lookup finds a ZoneData's index in zones and
    /// reads that index here, so both lists must share length and order.
    /// </summary>
    public List<Zone> ZonesData = new List<Zone>();
    [SerializeField] private List<ZoneData> zones;
    public ZoneData LastZone;
    public ZoneData EventZone;
    public ZoneData CurrentZone;
    /// <summary>
    /// Set true for zones that became available through a win in combat; saved with the slot.
    /// </summary>
    public Dictionary<ZoneId, bool> ZoneNotification = new Dictionary<ZoneId, bool>();
    public static ZonesManager Instance;

    private void Awake()
    {
        // A second copy is destroyed, so the first instance stays the one Instance points to.
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    public Action OnCurrentZoneChange;
    /// <summary>
    /// The zone remembered at the last save or slot load, which ResetLoadedZone restores.
    /// </summary>
    ZoneData loadedZone;

    Dictionary<ZoneId, Dictionary<string, CrownDataPoint>> crownData =
        new Dictionary<ZoneId, Dictionary<string, CrownDataPoint>>();

    public void CompleteZoneWithHero(ZoneId zone, DifficultyOptions difficulty, List<string> heroIDs)
    {
        // The set drops duplicate IDs, so a hero listed twice in one completion is counted once.
        foreach (var hero in new HashSet<string>(heroIDs))
        {
            CompleteZoneWithHero(zone, difficulty, hero);
        }
    }
    public void CompleteZoneWithHero(ZoneId zone, DifficultyOptions difficulty, string heroID)
    {
        if (!crownData.TryGetValue(zone, out var crownsInZone))
            crownsInZone = new Dictionary<string, CrownDataPoint>();

        // Example: a first win on Easy stores {1, Easy}. A later win on a higher DifficultyOptions
        // value gives {2, that value}, and an Easy win after that only raises the count.
        if (!crownsInZone.TryGetValue(heroID, out var crownDataPoint))
            crownDataPoint = new CrownDataPoint() { HighestDifficulty = difficulty, Quantity = 1 };
        else
        {
            crownDataPoint.Quantity += 1;
            if (crownDataPoint.HighestDifficulty < difficulty) crownDataPoint.HighestDifficulty = difficulty;
        }

        // The record is a struct copy, and a new zone dictionary has not been stored yet, so both
        // are written back here.
        crownsInZone[heroID] = crownDataPoint;
        crownData[zone] = crownsInZone;

        print($"CompleteZoneWithHero {crownDataPoint}");
    }

    public static int GetTotalCrowns()
    {
        int resp = 0;
        Instance.zones.ForEach(zone => resp += GetZoneCrowns(zone.zoneId));
        return resp;
    }

    // Given each zone can project 3 crowns, *5 by the number of zones.
    public static int GetMaxTotalCrowns() => 3 * 5;
    
    /// <summary>
    /// Crowns come in tiers based on which heroes have records. A zone gets 0 with no records and 3
    /// once the number of heroes with records reaches HeroDataManager.HeroIDOrder.Count. Otherwise
    /// it gets 1 if any BelongingHeroes entry is missing, else 2. Example: with BelongingHeroes A
    /// and B, records for A alone give 1, and records for A and B give 2.
    /// </summary>
    public static int GetZoneCrowns(ZoneId zoneId)
    {
        var zone = Instance.zones.Find(x => x.zoneId == zoneId);
        if (zone == null)
        {
            Debug.LogError($"ZONE NOT FOUND: {zoneId}");
            return 0;
        }
        
        var heroesRequired = zone.BelongingHeroes.Select(hero => hero.ID);
        if (!Instance.crownData.TryGetValue(zoneId, out var crownsInZone)) return 0;
        if (crownsInZone.Count <= 0) return 0;
        if (crownsInZone.Count >= HeroDataManager.HeroIDOrder.Count) return 3;
        foreach (var hero in heroesRequired)
            if (!crownsInZone.ContainsKey(hero)) return 1;

        return 2;
    }



    public static List<CrownDataPoint> GetHeroCrowns(string heroId)
    {
        var resp = new List<CrownDataPoint>();
        // One entry per zone, in zones order; a hero with no record there gets {0, Easy}.
        foreach (var zone in Instance.zones.Select(x => x.zoneId))
        {
            if (!Instance.crownData.TryGetValue(zone, out var crownsInZone)) 
                resp.Add(new CrownDataPoint(){Quantity = 0, HighestDifficulty = DifficultyOptions.Easy});
            else if (!crownsInZone.TryGetValue(heroId, out var data)) 
                resp.Add(new CrownDataPoint(){Quantity = 0, HighestDifficulty = DifficultyOptions.Easy});
            else 
                resp.Add(data);
        }
        return resp;
    }
    
    /// <summary>
    /// Only logs the value; a missing zone or hero shows {0, Easy} and nothing is stored.
    /// </summary>
    public void PrintCrownValue(ZoneId zone, string heroID)
        {
            if (!crownData.TryGetValue(zone, out var crownsInZone))
                crownsInZone = new Dictionary<string, CrownDataPoint>();

            if (!crownsInZone.TryGetValue(heroID, out var crownDataPoint))
                crownDataPoint = new CrownDataPoint() { Quantity = 0, HighestDifficulty = DifficultyOptions.Easy };

            print($"PrintCrownValue {crownDataPoint}");
        }
    
    public void CompleteZone(ZoneData beatenZone, bool _in_combat = false)
    {
        // Zones match by reference, and the index found is used for ZonesData.
        int pos = zones.FindIndex(a => a == beatenZone);
        if (pos == -1) { print("Error, zone not found to complete"); return; }

        ZonesData[pos].Status = ZoneStates.Beaten;

        foreach (var zone in zones[pos].LockedZones)
        {
            UnlockZone(zone);
            
            // Zones that were already Beaten are skipped. The rest earn a reward and a map
            // notification only when the zone was completed from combat.
            if(ZonesData[zones.FindIndex(a => a == zone)].Status != ZoneStates.Beaten)
            {
                if (_in_combat)
                {
                    RewardManager.Instance.AddRewardZone(zone);
                    ZoneNotification[zone.zoneId] = true;
                }
            }
        }

    }

    public ZoneStates GetZoneStatus(ZoneData zone)
    {
        int pos = zones.FindIndex(a => a == zone);
        if (pos == -1) { print("Error, zone not found to complete"); return ZoneStates.Locked; }

        return ZonesData[pos].Status;
    }

    public ZoneStates GetZoneStatus(ZoneId zoneId)
    {
        int pos = zones.FindIndex(a => a.zoneId == zoneId);
        if (pos == -1) { print("Error, zone not found to complete"); return ZoneStates.Locked; }

        return ZonesData[pos].Status;
    }

    /// <summary>
    /// Only Locked becomes Unlocked, so a Beaten zone is never set back.
    /// </summary>
    void UnlockZone(ZoneData unlockedZone)
    {
        int pos = zones.FindIndex(a => a == unlockedZone);
        if (pos == -1) { print("Error, zone not found to unlock"); return; }

        if (ZonesData[pos].Status != ZoneStates.Locked) return;

        ZonesData[pos].Status = ZoneStates.Unlocked;
    }

    /// <summary>
    /// Boss achievements one to five complete zones[0] to zones[4] without combat rewards, so zones
    /// must hold at least five entries.
    /// </summary>
    public void UnlockThroughAchievement()
    {
        var bossZones = new List<(AchievementCodes bossCode, ZoneData zone)>();
        bossZones.Add((AchievementCodes.Boss1, zones[0]));
        bossZones.Add((AchievementCodes.Boss2, zones[1]));
        bossZones.Add((AchievementCodes.Boss3, zones[2]));
        bossZones.Add((AchievementCodes.Boss4, zones[3]));
        bossZones.Add((AchievementCodes.Boss5, zones[4]));
        foreach(var (bossCode, zone) in bossZones)
            if(AchievementManager.GetAchievement(bossCode).Completed)
                CompleteZone(zone);   
    }

    /// <summary>
    /// A fixed index mapping into zones. Halloween returns EventZone, and any other id falls back
    /// to zones[0].
    /// </summary>
    public ZoneData GetZone(ZoneId zoneId)
    {
        ZoneData data = null;
        switch (zoneId)
        {
            case ZoneId.Forest:
                data = zones[0];
                break;
            case ZoneId.Frost:
                data = zones[1];
                break;
            case ZoneId.Deep:
                data = zones[2];
                break;
            case ZoneId.Koiland:
                data = zones[3];
                break;
            case ZoneId.Dreek:
                data = zones[4];
                break;
            case ZoneId.Halloween:
                data = EventZone;
                break;
            default:
                data = zones[0];
                break;
        }
        return data;
    }

    public void SetCurrentZone(ZoneId newZoneData)
    {
        SetCurrentZone(GetZone(newZoneData));
    }

    /// <summary>
    /// Requires a non-null zone. MapGlobalInfo and the foreground are updated before
    /// OnCurrentZoneChange fires.
    /// </summary>
    public void SetCurrentZone(ZoneData newZoneData)
    {
        CurrentZone = newZoneData;

        MapGlobalInfo.zone = CurrentZone.zoneId;

        SetForegroundZone.Instance?.SetForeground(CurrentZone.zoneId);
        OnCurrentZoneChange?.Invoke();
    }

    public void SetLoopZone(ZoneId nextZone)
    {
        // Matched by id among zones only, unlike GetZone, which maps Halloween to EventZone.
        ZoneData nextLoopZone = zones.Find(x => x.zoneId == nextZone);
        if (nextLoopZone == null)
        {
            nextLoopZone = zones[0]; // Defaults to first zone
        }

        SetCurrentZone(nextLoopZone);
    }

    public void ResetLoadedZone()
    {
        if (loadedZone)
            SetCurrentZone(loadedZone);
    }

    public void LockAll()
    {
        ZonesData.ForEach(x => x.Status = ZoneStates.Locked);
        // The first zone stays open so there is always a starting zone.
        ZonesData[0].Status = ZoneStates.Unlocked;
    }

    public void UnlockAll()
    {
        ZonesData.ForEach(x => x.Status = ZoneStates.Beaten);
    }
    
    public static int GetCompleteCount()
    {
        return Instance.ZonesData.Where(x => x.Status == ZoneStates.Beaten).Count();
    } 
    
    #region Wickedsave
    public string GetKey()
    {
        return "ZonesManager";
    }

    public Newtonsoft.Json.Linq.JObject GetSavableDataGlobal()
    {
        return null;
    }

    public Newtonsoft.Json.Linq.JObject GetSavableDataGlobalRun()
    {
        return null;
    }

    public Newtonsoft.Json.Linq.JObject GetSavableDataLocal()
    {
        var resp = new Newtonsoft.Json.Linq.JObject();
        // Crown data is stored as an indented JSON string, not a nested object. SlotLoad casts it
        // back to a string before deserializing, so the two must change together.
        resp.Add("crownData", Newtonsoft.Json.JsonConvert.SerializeObject(crownData, Newtonsoft.Json.Formatting.Indented));
        resp.Add("ZoneNotification", Newtonsoft.Json.Linq.JObject.FromObject(ZoneNotification));
        return resp;
    }

    public Newtonsoft.Json.Linq.JObject GetSavableDataLocalRun()
    {
        var resp = new Newtonsoft.Json.Linq.JObject();
        // Writes Frost when no zone is current, and marks the saved zone as the one
        // ResetLoadedZone returns to.
        resp.Add("CurrentZone", Newtonsoft.Json.Linq.JToken.FromObject(CurrentZone ? CurrentZone.zoneId : ZoneId.Frost));
        loadedZone = CurrentZone;
        return resp;
    }

    public void LegacyLoad()
    {
    }

    public void FirstLoad()
    {
        SlotLoad();
    }

    /// <summary>
    /// Statuses are rebuilt from scratch each load: first zone unlocked, rest locked, then opened
    /// by boss achievements rather than read from the save. Crowns and badges start empty, so a
    /// slot without them does not keep the previous slot's.
    /// </summary>
    public void SlotLoad()
    {
        ZonesData = new List<Zone>();
        crownData = new Dictionary<ZoneId, Dictionary<string, CrownDataPoint>>();
        ZoneNotification = new Dictionary<ZoneId, bool>();

        // The list was just emptied, so this adds one status per configured zone, with only the
        // first one unlocked.
        for (var i = ZonesData.Count; i < zones.Count; i++)
        {
            ZonesData.Add(new Zone(i == 0 ? ZoneStates.Unlocked : ZoneStates.Locked));
        }
        
        // Must follow the list rebuild, because CompleteZone writes into ZonesData by index.
        UnlockThroughAchievement();

        var saveData = WickedSaveManager.GetSlotData(GetKey());

        if (saveData.TryGetValue("crownData", out var crowns))
            crownData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<ZoneId, Dictionary<string, CrownDataPoint>>>((string)crowns);
        if (saveData.TryGetValue("ZoneNotification", out var zoneNotification))
            ZoneNotification = zoneNotification.ToObject<Dictionary<ZoneId, bool>>();

        var gm_data = WickedSaveManager.GetGameModeData(GetKey());

        // With no saved current zone, CurrentZone and loadedZone keep whatever they held before.
        if (gm_data.TryGetValue("CurrentZone", out var current_zone))
        {
            var zoneId = current_zone.ToObject<ZoneId>();
            var load = GetZone(zoneId);
            SetCurrentZone(load);
            loadedZone = load;
        }
    }

    #endregion
}
