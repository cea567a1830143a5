/*
 * Keeps the hero catalogue and the per-run hero pools as a single persistent instance, and saves
 * and loads them through WickedSaveManager. Awake sorts the catalogue and derives the king-less
 * list. SetUpAvailableHeroes rebuilds the available set from default, achievement and zone
 * unlocks, and runs on every zone change. The run pool and elite pool are drawn only from that
 * available set. SlotLoad must rebuild the available set before restoring saved IDs, because
 * RandomizeHeroPool and FillPoolToMax pick only from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class HeroDataManager : MonoBehaviour, IWickedSaveable
{
    public static HeroDataManager Instance;
    /// <summary>
    /// Static, so it is shared across instances; it is false during SlotLoad so that bundled rolls
    /// made while loading do not trigger a save.
    /// </summary>
    private static bool Initialized = false;

    //IDs Hero with default order
    public static List<string> HeroIDOrder = new List<string>
    {
        "king", "champ", "archer", "imp",
        "captain", "wizard", "artificer", "hoplite", "ranger", "thesun", "paladin", "cupid", "cleric", "plaguedoctor",
        "rogue", "bard",
        "knight", "slayer", "berserker", "biomancer", "huntress", "druid", "viking",
        "coolboy", "frostwitch", "deepcultist", "sharkmancer", "lich",
        "oni", "ronin", "wukong", "cyclops",
        "siren", "medusa"
    };

    [SerializeField] private List<HeroDataRework> allHeroPool = new List<HeroDataRework>();
    [SerializeField] private List<UnlockableHero> unlockableHeroes = new List<UnlockableHero>();
    [SerializeField] private List<HeroDataRework> defaultHeroes = new List<HeroDataRework>();
    [SerializeField] private HashSet<HeroDataRework> heroPool = new HashSet<HeroDataRework>();
    [SerializeField] private HashSet<HeroDataRework> elitePool = new HashSet<HeroDataRework>();
    [SerializeField] private HashSet<HeroDataRework> availableHeroes = new HashSet<HeroDataRework>();
    [SerializeField] private List<HeroDataRework> allButKingHeroPool = new List<HeroDataRework>();

    /// <summary>
    /// Target size for heroPool; synergy-bundled rolls can go past it.
    /// </summary>
    public const int MinimumHeroesInThePool = 12;

    private void Awake()
    {
        // First throws if no hero has the ID "king", so the serialized catalogue must contain one.
        var king = allHeroPool.First(x => x.ID == "king");
        allHeroPool.Remove(king);
        // Each key is a bool, and true sorts first: heroes whose first synergy is "hothands" come
        // first, then "strategist", and so on, then heroes whose second synergy is "tough", then
        // "rusher". LINQ ordering is stable, so ties keep their inspector order.
        allHeroPool = allHeroPool.OrderByDescending(x => x.HeroSynergies[0].ID == "hothands")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "strategist")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "protagonist")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "heavenly")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "shadybusiness")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "frenzy")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "woodlander")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "cold")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "deep")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "yokai")
                                 .ThenByDescending(x => x.HeroSynergies[0].ID == "mythic")
                                 .ThenByDescending(x => x.HeroSynergies[1].ID == "tough")
                                 .ThenByDescending(x => x.HeroSynergies[1].ID == "rusher").ToList();

        // Copied before the king is re-inserted, so this list is the sorted order without the
        // king.
        allButKingHeroPool = new List<HeroDataRework>(allHeroPool);

        // The king is kept out of the sort and put back at index 0, so the king's ID always comes
        // first in HeroIDOrder.
        allHeroPool.Insert(0, king);
        HeroIDOrder.Clear();
        HeroIDOrder = allHeroPool.Select(x => x.ID).ToList();

        // Runs after the catalogue and the static HeroIDOrder have been rebuilt, so a duplicate
        // recomputes them before it destroys itself.
        if (Instance)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Needs ZonesManager.Instance to exist when this object is enabled; the parameterless overload
    /// is the handler.
    /// </summary>
    private void OnEnable() => ZonesManager.Instance.OnCurrentZoneChange += SetUpAvailableHeroes;

    private void OnDisable() => ZonesManager.Instance.OnCurrentZoneChange -= SetUpAvailableHeroes;

    public HeroDataRework GetHeroByName(string _name)
    {
        foreach (var heroData in allHeroPool)
        {
            // Spaces are removed and case is ignored, so "Plague Doctor" matches a hero named
            // "plaguedoctor"; the king is searched too, and null is returned when nothing matches.
            if (heroData.Name.Replace(" ", "").ToLower() == _name.Replace(" ", "").ToLower())
            {
                return heroData;
            }
        }

        return null;
    }

    public HeroDataRework GetHeroByID(string id) => allHeroPool.Where(x => x.ID == id).FirstOrDefault();

    public static List<string> GenerateRunHeroPool()
    {
        // Ordering by Random.value shuffles the heroes, so the elite pool starts with up to 6
        // random available heroes whose Zone is Noone, or fewer when fewer qualify.
        Instance.elitePool = new HashSet<HeroDataRework>(Instance.availableHeroes.Where(x => x.Zone == ZoneId.Noone).OrderBy(x => Random.value).Take(6));

        var currentZone = ZonesManager.Instance.CurrentZone.zoneId;

        // Unlockable heroes for the current zone are added on top. An available one is always
        // added; an unavailable one is added only when it is not a third hero. The HashSet removes
        // duplicates.
        foreach (var unlockableHero in Instance.unlockableHeroes.Where(x => x.ZoneTarget == currentZone))
        {
            if (Instance.availableHeroes.Contains(unlockableHero.Hero))
            {
                Instance.elitePool.Add(unlockableHero.Hero);
            }
            else
            {
                if (!unlockableHero.IsThirdHero)
                {
                    Instance.elitePool.Add(unlockableHero.Hero);
                }
            }
        }

        // Replaces elitePool without saving. The ID order follows HashSet enumeration, not the
        // shuffle.
        return Instance.elitePool.Select(x => x.ID).ToList();
    }

    public static void AddHeroPool(HeroDataRework heroData) => Instance.heroPool.Add(heroData);

    public static void RemoveHeroPool(HeroDataRework heroData) => Instance.heroPool.Remove(heroData);

    public static List<HeroDataRework> GetHeroPool() => Instance.heroPool.ToList();

    public static HeroDataRework GetRandomPoolHero() => Instance.heroPool.Random();

    /// <summary>
    /// Matches by ID rather than by reference.
    /// </summary>
    public static bool IsHeroInPool(HeroDataRework hero) => Instance.heroPool.FirstOrDefault(x => x.ID == hero.ID) != null;

    public static List<HeroDataRework> GetAllHeroes(bool includeKing = false)
    {
        if (includeKing)
            return Instance.allHeroPool;
        else
            return Instance.allButKingHeroPool;
    }

    public static List<HeroDataRework> GetAvailableHeroes() => Instance.availableHeroes.ToList();

    public static List<HeroDataRework> GetDefaultHeroes() => Instance.defaultHeroes;

    public static bool IsHeroAvailable(HeroDataRework hero) => Instance.availableHeroes.FirstOrDefault(x => x.ID == hero.ID) != null;

    /// <summary>
    /// Never contains the king, because it starts from the king-less list.
    /// </summary>
    public static List<HeroDataRework> GetUnavailableHeroes() => Instance.allButKingHeroPool.Except(Instance.availableHeroes).ToList();

    public static List<HeroDataRework> GetEliteEnemies() => Instance.elitePool.ToList();

    public static bool IsEliteEnemyInPool(HeroDataRework hero) => IsEliteEnemyInPool(hero.ID);
    public static bool IsEliteEnemyInPool(string id) => Instance.elitePool.FirstOrDefault(x => x.ID == id) != null;

    /// <summary>
    /// Counts completed achievements only and ignores IsThirdHero, so achievement unlocks are the
    /// only way a third hero becomes available.
    /// </summary>
    private List<HeroDataRework> GetHeroesUnlockedByAchievements()
    {
        List<HeroDataRework> heroes = new List<HeroDataRework>();
        foreach (var unlockableHero in unlockableHeroes)
        {
            if (AchievementManager.GetAchievement(unlockableHero.AchievementIndex).Completed)
            {
                heroes.Add(unlockableHero.Hero);
            }
        }

        return heroes;
    }

    /// <summary>
    /// Reads MapGlobalInfo.zone, not ZonesManager's current zone, and skips third heroes.
    /// </summary>
    private List<HeroDataRework> GetHeroesUnlockedByZone()
    {
        List<HeroDataRework> heroes = new List<HeroDataRework>();
        foreach (var unlockableHero in unlockableHeroes)
        {
            if (!unlockableHero.IsThirdHero)
            {
                if (MapGlobalInfo.zone == unlockableHero.ZoneTarget)
                {
                    heroes.Add(unlockableHero.Hero);
                }
            }
        }

        return heroes;
    }

    public static void FillPoolToMax(bool bundleSynergy=true)
    {
        if (Instance.heroPool.Count < MinimumHeroesInThePool)
        {
            // fullRoll false keeps the current pool and tops it up.
            RandomizeHeroPool(bundleSynergy, false);
        }
    }

    public static void RandomizeHeroPool(bool bundleSynergy, bool fullRoll=true)
    {
        if (fullRoll)
        {
            Instance.heroPool.Clear();
        }
        else
        {
            // A top-up roll does nothing once the pool already holds 12 or more.
            if (Instance.heroPool.Count >= MinimumHeroesInThePool)
            {
                return;
            }
        }

        if (!bundleSynergy)
        {
            // Takes exactly the shortfall when there are enough candidates. For example, a pool of
            // 9 draws 3 random available heroes that are not yet pooled; with only 2 candidates,
            // the pool stops at 11.
            var randomPool = Instance.availableHeroes.Except(Instance.heroPool).OrderBy(x => Random.value).Take(MinimumHeroesInThePool - Instance.heroPool.Count);
            foreach (var hero in randomPool)
                Instance.heroPool.Add(hero);
            
            // This unbundled path saves even while Initialized is false.
            WickedSaveManager.Instance.SaveAll();
            return;
        }

        
        // Candidates are the available heroes not yet pooled.
        List<HeroDataRework> auxList = new List<HeroDataRework>(new List<HeroDataRework>(Instance.availableHeroes).Except(Instance.heroPool).ToList());
        
        List<HeroDataRework> removedHeroes = new List<HeroDataRework>();
        // Each pick adds every available hero sharing the random hero's first synergy, so the pool
        // can overshoot 12. The loop also stops once auxList is empty, for example when all available
        // heroes are already pooled but fewer than 12.
        while (Instance.heroPool.Count < MinimumHeroesInThePool && auxList.Count > 0)
        {
            // The picked hero comes from the available set and shares its own first synergy, so it
            // is always added and removed. auxList therefore shrinks on every pass and the loop
            // ends.
            HeroDataRework randomHero = auxList.Random();

            foreach (var hero in Instance.availableHeroes)
            {
                if (hero.HeroSynergies[0] != randomHero.HeroSynergies[0])
                    continue;

                Instance.heroPool.Add(hero);
                removedHeroes.Add(hero);
            }

            removedHeroes.ForEach(x => auxList.Remove(x));
        }

        // Skipped during SlotLoad, where Initialized is false, so refilling a loaded pool does not
        // write a save while loading is still in progress.
        if (Initialized)
        {
            WickedSaveManager.Instance.SaveAll();
        }
    }

    public string GetKey()
    {
        // The same key selects this manager's data in WickedSaveManager.GetGameModeData during
        // SlotLoad.
        return "HeroDataManager";
    }

    public JObject GetSavableDataGlobal()
    {
        return null;
    }
    public JObject GetSavableDataGlobalRun()
    {
        JArray poolSave = new JArray();
        heroPool.ForEach(x => poolSave.Add(x.ID));
        JObject jObject = new JObject();
        // The key must match the one SlotLoad reads back.
        jObject.Add("RunHeroPool",poolSave);
        return jObject;
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        JArray poolSave = new JArray();
        heroPool.ForEach(x => poolSave.Add(x.ID));
        
        JArray eliteSave = new JArray();
        elitePool.ForEach(x => eliteSave.Add(x.ID));
        JObject jObject = new JObject();
        jObject.Add("RunHeroPool",poolSave);
        // The elite pool is written here only, and SlotLoad ignores it in Duel mode.
        jObject.Add("RunElitePool",eliteSave);
        return jObject;
    }

    public void LegacyLoad()
    {
    }

    public void FirstLoad()
    {
        SlotLoad();
    }

    public void SlotLoad()
    {
        // Fresh sets, so nothing from a previous slot carries over.
        heroPool = new HashSet<HeroDataRework>();
        elitePool = new HashSet<HeroDataRework>();

        Initialized = false;

        var isDuel = WickedSaveManager.CurrentGameMode == "Duel";

        // Load mode returns before heroPool is touched, so the empty pool is not replaced by every
        // available hero or filtered before the saved IDs are restored.
        SetUpAvailableHeroes(true);
        
        var data = WickedSaveManager.GetGameModeData(GetKey());

        JToken token;
        if (data.TryGetValue("RunHeroPool", out token))
        {
            // Saved IDs are resolved with GetHeroByID against the full catalogue.
            token.ToObject<List<string>>().ForEach(hero => heroPool.Add(GetHeroByID(hero)));
        }
        
        if (!isDuel && data.TryGetValue("RunElitePool", out token))
        {
            token.ToObject<List<string>>().ForEach(hero => elitePool.Add(GetHeroByID(hero)));
        }

        // Tops up a saved pool that is smaller than 12, for example one saved with fewer heroes
        // available.
        if (heroPool.Count < MinimumHeroesInThePool)
        {
            FillPoolToMax();
        }

        Initialized = true;
    }

    /// <summary>
    /// Matches the zone-change event, which supplies no argument, and runs the full rebuild.
    /// </summary>
    void SetUpAvailableHeroes() => SetUpAvailableHeroes(false);

    void SetUpAvailableHeroes(bool isLoad)
    {
        if (WickedSaveManager.CurrentGameMode == "Duel")
        {
            // In Duel every hero but the king is available, and the run pool is left as it is.
            availableHeroes = new HashSet<HeroDataRework>(allButKingHeroPool);
            return;
        }

        availableHeroes = new HashSet<HeroDataRework>(defaultHeroes);
        // AddRange on the HashSet merges the unlocks without duplicates.
        availableHeroes.AddRange(GetHeroesUnlockedByAchievements());
        availableHeroes.AddRange(GetHeroesUnlockedByZone());


        if (isLoad)
        {
            return;
        }

        //until boss 2 is defeated for the first time, pool gets every unlocked hero
        if (!AchievementManager.GetAchievement(AchievementCodes.Boss2).Completed)
        {
            // Replaced by a copy, so later changes to availableHeroes do not reach the pool.
            heroPool = availableHeroes.ToHashSet();
            return;
        }

        // Drops pooled heroes that are no longer available and keeps the rest before topping up.
        heroPool = heroPool.Where(hero => availableHeroes.Contains(hero)).ToHashSet();

        //if after all this, hero pool has less than twelve, gets randomized to be twelve
        if (heroPool.Count < MinimumHeroesInThePool)
        {
            FillPoolToMax();
        }
    }
}


[Serializable]
public class UnlockableHero
{
    public HeroDataRework Hero;
    public ZoneId ZoneTarget;
    public int AchievementIndex;
    /// <summary>
    /// Defaults to true. A third hero is made available only by its achievement, never by its zone,
    /// and becomes an elite only when it is already available.
    /// </summary>
    public bool IsThirdHero = true;
}
