/*
 * A persistent singleton that turns a zone's stage assets into the wave data for a fight. ZoneLoad
 * copies the current zone's stages and enemy sheets and rebuilds the key-to-prefab dictionaries.
 * LoadSpawn, LoadThemedSpawn or LoadBossSpawn then pick text assets for a difficulty and parse
 * each with ReadStageText into enemy clusters with spawn points, stored in SpawnInfo.
 * LevelComplete and LevelLoop end a fight by saving and loading the next scene, resetting run
 * state after a boss win or a defeat. The spawn cursors persist between parses, so positions
 * depend on earlier reads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Chronos;
using BRAVETOR.Levels;
using Synergies;
using UnityEngine;

public class CombatManager : MonoBehaviour
{
    /// <summary>
    /// The regular enemy sheet. ZoneLoad replaces it, and BuildEnemyDictionary and GetStageNanas
    /// read it.
    /// </summary>
    [SerializeField] List<EnemyKeyPair> enemySheet;
    public List<ZoneExtraWaves> ExtraZoneWaves = new();

    public List<EnemyKeyPair> EventEnemySheet = new();
    /// <summary>
    /// Set by the load methods. LevelComplete uses it to choose between completing the zone and
    /// going to the shop, and ReadStageText skips mirroring when it is true.
    /// </summary>
    public bool BossFight;

    public bool CombatDefeat;
    public bool CombatVictory;

    public CombatDifficulties Difficulty;

    public StageSpawnInfo SpawnInfo;

    public StageData Stage1;
    public StageData Stage2;
    public StageData Stage3_4;
    public StageData Stage5_6;
    public StageData Stage7_8;
    public StageData Stage9_14;
    public StageData Stage15_20;
    public StageData StageElite;
    public StageData StageElite2;
    public StageData StageElite3;
    public StageData StageBoss;
    public StageData StageEvent;
    public StageData StageEvent2;
    public ZoneData Zone;

    public string CombatNameZone = "Combat";

    public List<HeroDataRework> UnlockedHeroes = new(); 
    public List<HeroDataRework> ZoneHeroes = new(); 

    public List<EliteHeroInfo> heroThemedLevels = new();
    
    public static CombatManager Instance;
    /// <summary>
    /// Built by BuildEnemyDictionary and stay null until ZoneLoad or ForceBuildEnemyDictionary
    /// runs. ReadStageText uses the event dictionary when isEvent is true.
    /// </summary>
    private Dictionary<string, Health> enemyDictionary;
    private Dictionary<string, Health> enemyDictionaryEvent;
    /// <summary>
    /// Fixed orders for round-robin spawn placement. The index fields below advance on every
    /// NextX/NextY call and wrap around.
    /// </summary>
    private readonly SpawnX[] spawnXs = { SpawnX.Left, SpawnX.Mid, SpawnX.Right };
    private readonly SpawnY[] spawnYs = { SpawnY.Top, SpawnY.Mid, SpawnY.Bot };
    private int spawnXIndex;
    private int spawnYIndex;

    private void Awake()
    {
        // Any existing instance wins, and later copies destroy themselves.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        if (ZonesManager.Instance)
        {
            // Subscribes only if ZonesManager already exists when Start runs; otherwise zone
            // changes never reach ZoneLoad.
            ZonesManager.Instance.OnCurrentZoneChange += ZoneLoad;
        }
    }

    public static CombatManager GetInstance()
    {
        return Instance;
    }

    public void ZoneLoad()
    {
        var zone = ZonesManager.Instance.CurrentZone;
        if (!zone) return;

        var eventZone = ZonesManager.Instance.EventZone;
        
        Stage1 = zone.Stage1;
        Stage2 = zone.Stage2;
        Stage3_4 = zone.Stage3_4;
        Stage5_6 = zone.Stage5_6;
        Stage7_8 = zone.Stage7_8;
        Stage9_14 = zone.Stage9_14;
        Stage15_20 = zone.Stage15_20;
        StageElite = zone.StageElite;
        StageElite2 = zone.StageElite2;
        StageElite3 = zone.StageElite3;
        StageBoss = zone.StageBoss;

        // Event stages and the event enemy sheet come from the separate event zone when one is
        // set, otherwise from the current zone.
        if (eventZone)
        {
            StageEvent = eventZone.StageEvent;
            StageEvent2 = eventZone.StageEvent2;
            
            EventEnemySheet = eventZone.EnemySheet;
        }
        else
        {
            StageEvent = zone.StageEvent;
            StageEvent2 = zone.StageEvent2;
            
            EventEnemySheet = zone.EnemySheet;
        }
        Zone = zone;

        enemySheet = zone.EnemySheet;
        CombatNameZone = zone.CombatSceneName;
        ZoneHeroes = zone.Heroes;

        // The dictionaries must be rebuilt after the sheets change, or ReadStageText would resolve
        // keys against the previous zone.
        BuildEnemyDictionary();
    }

    public void LevelComplete(bool victory)
    {
        TimeManager.ResetTimeScale();
        // Duel mode ignores the victory flag: turn 1 goes to the duel victory screen, any other
        // turn to the duel shop. There is no perma-death check and no run reset.
        if (DuelProgressManager.IsGameModeDuel)
        {
            if (DuelProgressManager.CurrentTurn == 1)
            {
                LevelLoader.Instance.GoToScene("Duel Victory Screen");
            }
            else
            {
                LevelLoader.Instance.GoToScene("Duel Shop");
            }
            
            WickedSaveManager.Instance.SaveAll();
            return;
        }

        // Runs for both victory and defeat, before any scene change.
        CheckForPermaDeath();
        if (victory)
        {
            if (BossFight)
            {
                // A boss win completes the zone, then resets the run before saving, so the saved
                // state is a fresh run.
                ZonesManager.Instance.CompleteZone(Zone, true);
                
                // NEW RUN RESET
                ResetRun();
                WickedSaveManager.Instance.SaveAll();
                // Both outcomes of the last-zone test load the same scene name.
                LevelLoader.Instance.GoToScene(Zone == ZonesManager.Instance.LastZone ? "VictoryScreen" : "VictoryScreen");
                
            }
            else
            {
                LevelLoader.Instance.GoToScene("Shop Rework");
                WickedSaveManager.Instance.SaveAll();
            }

            return;
        }

        // A defeat also resets the run and saves before loading the end screen.
        ResetRun();
        WickedSaveManager.Instance.SaveAll();
        LevelLoader.Instance.GoToScene("VictoryScreen");
    }

    public void LevelLoop()
    {
        CheckForPermaDeath();
        WickedSaveManager.Instance.SaveAll();
        LevelLoader.Instance.GoToScene("Shop Rework");
    }

    private void CheckForPermaDeath()
    {
        // When the PermaDeath modifier is on, every party pairing whose third item is null is
        // removed from the party.
        if (DifficultyManager.GetModifierStatus(DifficultyModifierOptions.PermaDeath))
        {
            foreach (var hero in PartyController.Instance.PartyPairingList)
            {
                if (hero.Item3 == null)
                {
                    PartyData.Instance.RemoveHeroFromParty(hero.Item1, true);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds SpawnInfo from scratch: the forced start waves, then RandomWavesCount random waves,
    /// then the forced end waves.
    /// </summary>
    public void LoadSpawn(CombatDifficulties difficulty)
    {
        StageData levelStage = null;
        var isEvent = false;
        Difficulty = difficulty;
        // BossFight is cleared here and set only in the Boss case; ReadStageText reads it to
        // decide on mirroring.
        BossFight = false;

        // Normal4 to Normal7 set this to 0 to 3, which enables the hero-themed extra waves; other
        // difficulties leave it at -1.
        var extraIndex = -1;
        switch (difficulty)
        {
            case CombatDifficulties.Normal1:
                levelStage = Stage1;
                break;
            case CombatDifficulties.Normal2:
                levelStage = Stage2;
                break;
            case CombatDifficulties.Normal3:
                levelStage = Stage3_4;
                break;
            case CombatDifficulties.Normal4:
                levelStage = Stage5_6;
                extraIndex = 0;
                break;
            case CombatDifficulties.Normal5:
                levelStage = Stage7_8;
                extraIndex = 1;
                break;
            case CombatDifficulties.Normal6:
                levelStage = Stage9_14;
                extraIndex = 2;
                break;
            case CombatDifficulties.Normal7:
                levelStage = Stage15_20;
                extraIndex = 3;
                break;
            case CombatDifficulties.Elite:
                levelStage = StageElite;
                break;
            case CombatDifficulties.Elite2:
                levelStage = StageElite2;
                break;
            case CombatDifficulties.Elite3:
                levelStage = StageElite3;
                break;
            case CombatDifficulties.Boss:
                BossFight = true;
                levelStage = StageBoss;
                break;
            case CombatDifficulties.Event:
                isEvent = true;
                levelStage = StageEvent;
                break;
            case CombatDifficulties.Event2:
                isEvent = true;
                levelStage = StageEvent2;
                break;
        }

        SpawnInfo = new StageSpawnInfo();

        foreach (var forcedWaveStart in levelStage.ForcedWavesStart)
            SpawnInfo.Waves.Add(ReadStageText(forcedWaveStart, isEvent));

        // Works on a copy, so removing drawn assets leaves the stage's own list untouched.
        var text = new List<TextAsset>(levelStage.RandomWaves);

        if (extraIndex >= 0)
        {
            // Takes one wave per themed hero that is in the elite pool and has standard waves,
            // picked by extraIndex through SafeIndex. For example, Normal6 takes index 2 of each
            // list.
            var extraWaves = heroThemedLevels.Where(x => HeroDataManager.IsEliteEnemyInPool(x.heroID)).Where(x => x.StandardCombatWaves.Count > 0)
                .Select(x => x.StandardCombatWaves.SafeIndex(extraIndex)).ToList();
            
            text.AddRange(extraWaves);
        }

        // Each draw removes the chosen asset, so no entry repeats within a spawn: five candidates
        // with a count of 3 give three distinct picks.
        for (var i = 0; i < levelStage.RandomWavesCount; i++)
        {
            var returnText = text.Random();
            text.Remove(returnText);
            SpawnInfo.Waves.Add(ReadStageText(returnText, isEvent));
        }

        foreach (var forcedWavesEnd in levelStage.ForcedWavesEnd)
            SpawnInfo.Waves.Add(ReadStageText(forcedWavesEnd, isEvent));
    }

    /// <summary>
    /// Should be called always after LoadSpawn, overrides all previously assigned waves
    /// </summary>
    public void LoadThemedSpawn(MapNodeData nodeData)
    {
        // Layers up to 9 map to Elite, 10 to 14 to Elite2, and higher layers to Elite3. Layer 12
        // gives Elite2 and stage index 1.
        var difficulty = nodeData.Layer <= 9 ? CombatDifficulties.Elite : nodeData.Layer <= 14 ? CombatDifficulties.Elite2 : CombatDifficulties.Elite3;
        
        var currentThemeLevel = heroThemedLevels.FirstOrDefault(x => x.heroID == nodeData.HeroTheme);
        if (currentThemeLevel == null)
        {
            print("Themed not found");
            LoadSpawn(difficulty);
            return;
        }
        var stageIndex = difficulty switch
        {
            CombatDifficulties.Elite2=> 1,
            CombatDifficulties.Elite3=> 2,
            _ => 0
        };

        var levelStage = currentThemeLevel.stages.SafeIndex(stageIndex);
        
        var isEvent = false;
        Difficulty = difficulty;
        BossFight = false;
        
        SpawnInfo = new StageSpawnInfo();

        // Waves come from the chosen stage's configuration, and the theme hero is passed so '@'
        // entries resolve to its shadow prefab.
        foreach (var wave in levelStage.GetStageConfiguration())
        {
            try
            {
                SpawnInfo.Waves.Add(ReadStageText(wave, isEvent, nodeData.HeroTheme));
            }
            catch (System.Exception e)
            {
                // Logs the failing asset's name, then rethrows so the load still fails.
                print("Error on " + wave.name + ": " + e);
                throw;
            }
        }
    }

    /// <summary>
    /// Should be called always after LoadSpawn, overrides all previously assigned waves
    /// </summary>
    public void LoadBossSpawn()
    {
        Difficulty = CombatDifficulties.Boss;
        BossFight = true;

        // The boss candidates are the themed heroes currently in the elite pool; each drawn hero
        // is removed, so every boss wave comes from a different hero.
        var heroLevels = heroThemedLevels.Where(x => HeroDataManager.IsEliteEnemyInPool(x.heroID)).ToList();
        
        SpawnInfo = new StageSpawnInfo();

        for (var i = 0; i < StageBoss.RandomWavesCount; i++)
        {
            var heroLevel = heroLevels.Random();
            heroLevels.Remove(heroLevel);
            
            // Draws from each hero's third themed stage (index 2) and passes its ID for '@'
            // lookups.
            var wave = heroLevel.stages.SafeIndex(2).RandomWaves.Random();
            SpawnInfo.Waves.Add(ReadStageText(wave, false, heroLevel.heroID));
        }
        
        // The boss stage's forced end waves follow, parsed without a theme hero.
        foreach (var forcedWavesEnd in StageBoss.ForcedWavesEnd)
            SpawnInfo.Waves.Add(ReadStageText(forcedWavesEnd, false));
    }
    
    /// <summary>
    /// Parses a wave asset in two sections. Leading "key:entries" lines define clusters; the
    /// remaining lines lay out a grid that assigns spawn points to those clusters by key.
    /// </summary>
    public List<Cluster> ReadStageText(TextAsset textAsset, bool isEvent, string themeHero = "")
    {
        string me = textAsset.text;

        var dictionary = new Dictionary<string, Cluster>();

        var stageInfo = me.Split('\n');

        var stageIndex = 0;
        for (; stageIndex < stageInfo.Length; stageIndex++)
        {
            var clusterLine = stageInfo[stageIndex].Split(':');
            // The header section ends at the first line that does not split into exactly two
            // parts. The index is not advanced, so that line is also checked as a layout row.
            if (clusterLine.Length != 2) break;

            var cluster = new Cluster();
            // '*' and '+' anywhere in the key only set flags on the cluster.
            if (clusterLine[0].Contains("*")) cluster.HideSpawn = true;
            if (clusterLine[0].Contains("+")) cluster.PlusSign = true;

            // Only letters are kept, so "A*" becomes "A". A repeated key makes Dictionary.Add
            // throw.
            var clusterKey = Regex.Replace(clusterLine[0], "[^a-zA-Z]", "");
            dictionary.Add(clusterKey, cluster);

            // Entries are separated by '&' after spaces and newlines are removed, so "3 gb & 2 @"
            // gives "3gb" and "2@".
            var clusterValues = RemoveSpaces(clusterLine[1]).Split('&');
            foreach (var i in clusterValues)
            {
                var enemyAmount = 0;
                Health enemy = null;
                // Tokens are numbers, '@' or letter runs. The last number sets the count and the
                // last resolved key sets the prefab, so "3gb" adds three of the prefab under "gb".
                for (var match = Regex.Match(i, @"\d+|\@|[a-zA-Z]+"); match.Success; match = match.NextMatch())
                {
                    var s = match.Value;

                    if (int.TryParse(s, out var n))
                        enemyAmount = n;
                    else if(s == "@")
                    {
                        // '@' resolves to the theme hero's shadow prefab when the hero is found.
                        var heroData = HeroDataManager.Instance.GetHeroByID(themeHero);
                        if (heroData)
                        {
                            enemy = heroData.ShadowHeroPrefab;
                        }
                    }
                    else if (!isEvent)
                    {
                        if (enemyDictionary.TryGetValue(s, out var tempEnemy)) enemy = tempEnemy;
                    }
                    else
                    {
                        if (enemyDictionaryEvent.TryGetValue(s, out var tempEnemy)) enemy = tempEnemy;
                    }
                }

                // Entries with an unknown key or an unresolved '@' are skipped, and a count of
                // zero adds nothing.
                if (!enemy) continue;
                for (var j = 0; j < enemyAmount; j++) cluster.Enemies.Add(enemy);
            }
        }

        // Picks one layout variant per parse: 3 swaps Top and Bot, 2 swaps Left and Right, and 0
        // or 1 keep the layout.
        var randomChance = Random.Range(0, 4);

        for (; stageIndex < stageInfo.Length; stageIndex++)
        {
            var newLine = stageInfo[stageIndex].Split('/');
            // Only rows with exactly three cells are used, and skipped rows do not consume a Y
            // position.
            if (newLine.Length != 3) continue;

            // The Y cursor is shared across parses, so the first row of a wave is not always Top.
            var spawnY = NextY();

            // Boss fights are never mirrored.
            if (!BossFight)
            {
                if (randomChance == 3 || randomChance == 4)
                {
                    if (spawnY == SpawnY.Top) spawnY = SpawnY.Bot;
                    else if (spawnY == SpawnY.Bot) spawnY = SpawnY.Top;
                }
            }

            foreach (var i in newLine)
            {
                // A cell is reduced to its letters, so " a " becomes "a". An unmatched or empty
                // cell still consumes an X position.
                var clusterValues = Regex.Replace(i, "[^a-zA-Z]", "");
                var spawnX = NextX();

                if (!BossFight)
                {
                    if (randomChance == 2 || randomChance == 4)
                    {
                        if (spawnX == SpawnX.Left) spawnX = SpawnX.Right;
                        else if (spawnX == SpawnX.Right) spawnX = SpawnX.Left;
                    }
                }

                // A cluster named in several cells gains one spawn point per cell.
                if (dictionary.TryGetValue(clusterValues, out var cluster))
                    cluster.SpawnPointID.Add(new SpawnLocations(spawnX, spawnY));
            }
        }

        var clusterList = new List<Cluster>();
        foreach (var cluster in dictionary) clusterList.Add(cluster.Value);
        return clusterList;
    }

    private void ResetRun()
    {
        // Fires the run-reset event, then clears or resets each run-scoped manager.
        AchievementManager.OnRunReset?.Invoke();
        RunStateManager.SetRunReset(true);
        
        SynergyManager.Instance.Clear();
        MapProgress.Instance.Clear();
        ShopData.Instance.SetUp();
        BagData.Instance.SetUp(true);
        PartyData.Instance.SetUp();
        InteractionNodeData.Instance.ClearNodesToPick();
        ItemManager.Instance.Clear();
        DreekProgressController.SetInitialized(false);
    }

    public void ForceBuildEnemyDictionary()
    {
        BuildEnemyDictionary();
    }
    
    private void BuildEnemyDictionary()
    {
        // Rebuilt from scratch. The first sheet entry that claims a key wins, and later duplicates
        // are ignored.
        enemyDictionary = new Dictionary<string, Health>();
        enemyDictionaryEvent = new Dictionary<string, Health>();

        foreach (var enemyKeyPair in enemySheet)
            foreach (var myKey in enemyKeyPair.Keys)
                if (!enemyDictionary.TryGetValue(myKey, out _)) enemyDictionary.Add(myKey, enemyKeyPair.Enemy);

        foreach (var enemyKeyPair in EventEnemySheet)
            foreach (var myKey in enemyKeyPair.Keys)
                if (!enemyDictionaryEvent.TryGetValue(myKey, out _))
                    enemyDictionaryEvent.Add(myKey, enemyKeyPair.Enemy);
    }
    
    public List<EntityController> GetStageNanas()
    {
        // Collects the entity of each sheet entry whose keys include any of "mn", "rn", "cn" or
        // "tn".
        return (from enemyKeyPair in enemySheet where enemyKeyPair.Keys.Contains("mn") || enemyKeyPair.Keys.Contains("rn") || enemyKeyPair.Keys.Contains("cn") || enemyKeyPair.Keys.Contains("tn") select enemyKeyPair.Enemy.GetComponent<EntityController>()).ToList();
    }
    
    // KEY, ENTITY
    public List<(string, EntityController)> GetStageNanasWithKey(ZoneId zoneId)
    {
        // Applies the same key filter to the given zone's sheet and pairs each match with its
        // first key.
        return (from enemyKeyPair in ZonesManager.Instance.GetZone(zoneId).EnemySheet where enemyKeyPair.Keys.Contains("mn") || enemyKeyPair.Keys.Contains("rn") || enemyKeyPair.Keys.Contains("cn") || enemyKeyPair.Keys.Contains("tn") select (enemyKeyPair.Keys[0], enemyKeyPair.Enemy.GetComponent<EntityController>())).ToList();
    }

    private string RemoveSpaces(string str)
    {
        return str.Replace(" ", string.Empty).Replace(System.Environment.NewLine, string.Empty);
    }

    private SpawnX NextX()
    {
        // Cycles Left, Mid, Right, then back to Left; NextY does the same for Top, Mid, Bot.
        var returnValue = spawnXs[spawnXIndex];
        spawnXIndex++;
        if (spawnXs.Length == spawnXIndex) spawnXIndex = 0;
        return returnValue;
    }

    private SpawnY NextY()
    {
        var returnValue = spawnYs[spawnYIndex];
        spawnYIndex++;
        if (spawnYs.Length == spawnYIndex) spawnYIndex = 0;
        return returnValue;
    }

    public int GetCombatNodeType()
    {
        // Normal tiers map to 0, elite tiers to 1, Boss to 2, and anything else, such as events,
        // to -1.
        return Difficulty switch
        {
            CombatDifficulties.Normal1 or CombatDifficulties.Normal2 or CombatDifficulties.Normal3 or CombatDifficulties.Normal4 or CombatDifficulties.Normal5 or CombatDifficulties.Normal6 or CombatDifficulties.Normal7  => 0,
            CombatDifficulties.Elite or CombatDifficulties.Elite2 or CombatDifficulties.Elite3 => 1,
            CombatDifficulties.Boss => 2,
            _ => -1
        };
    }
}
