/*
 * Runs a combat stage and settles its outcome. Start reads the stage's spawn info and sets the
 * attribute levels, then, outside duel mode and the first tutorial layer, starts StartNextWave.
 * That coroutine plays each wave in turn: it presets enemyCount to the wave's total, and
 * SpawnWavesRoutine spawns every cluster in parallel. It then waits until enemyCount plus
 * extraEnemyCount falls to zero through death handlers, or until BossEndWave forces the wave to
 * end. After the last wave, CompleteArena pays gold, builds the end screen and saves, unless
 * LoseGame already set CombatDefeat. Duels end through DuelWin or DuelLose instead, and the
 * CombatVictory and CombatDefeat flags let only the first outcome apply.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class CombatSpawner : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to whichever spawner woke most recently.
    /// </summary>
    public static CombatSpawner Instance;

    /// <summary>
    /// Raised after the alert delay, just before the wave's clusters begin spawning.
    /// </summary>
    public System.Action OnStartWave;
    /// <summary>
    /// Raised once per wave, after that wave's SpawnWavesRoutine has finished waiting.
    /// </summary>
    public System.Action OnEndWave;
    public System.Action OnCombatStart;
    public System.Action OnCombatEnd;

    /// <summary>
    /// Static hook that receives true from CompleteArena and DuelWin and false from DuelLose,
    /// always before any gold is paid.
    /// </summary>
    public static System.Action<bool> OnBeforeCombatEnd;
    /// <summary>
    /// Raised for each enemy placed by SpawnCluster, after its team is set; enemies registered
    /// through AddEnemy do not raise it.
    /// </summary>
    public static System.Action<EntityController> OnEnemySpawn;

    [SerializeField] Health bossDEBUG;
    [SerializeField] EndCombatHudController endLevelScreen;
    [SerializeField] EndCombatHudController endLevelScreenDuel;
    /// <summary>
    /// Seconds each wave waits before any cluster starts, on top of the per-cluster IntervalAlert.
    /// </summary>
    [SerializeField] float alertDuration;

    [SerializeField] Color spawnColor;
    [SerializeField] FadeAndDie spawnFX;
    [SerializeField] AudioClip spawnSFX;
    [SerializeField] StageDisplay stageDisplay;

    /// <summary>
    /// Worked timing for a four-enemy cluster: the markers appear at 0 s and the enemies at 1.75,
    /// 1.85, 1.95 and 2.05 s.
    /// </summary>
    const float IntervalAlert = 1.75f;
    const float IntervalBetweenSpawn = 0.1f;

    /// <summary>
    /// Half-extents of a box centred on the origin; with these values, clamping (12, -7) gives
    /// (9.5, -5).
    /// </summary>
    public Vector2 ScreenBounds = new Vector2(9.5f, 5f);
    /// <summary>
    /// Fixed copy used only by ClampToScreenStatic, so changing an instance's ScreenBounds does not
    /// affect the static clamp.
    /// </summary>
    static Vector2 staticScreenBounds = new Vector2(9.5f, 5f);

    /// <summary>
    /// Distance of a cluster centre from the origin on each axis, used by GetClusterPosition.
    /// </summary>
    [FormerlySerializedAs("spawnOffset")] public Vector2 SpawnOffset = new Vector2(7.5f, 3.5f);


    /// <summary>
    /// Copied from CombatManager in Awake; it keeps its default value when no CombatManager exists.
    /// </summary>
    CombatDifficulties difficulty;
    StageSpawnInfo spawnInfo;
    /// <summary>
    /// One-based number of the wave in progress; it stays 0 until the first wave begins.
    /// </summary>
    int currentIndex = 0;
    /// <summary>
    /// Enemies of the current wave that have not died yet, including those still waiting to spawn.
    /// </summary>
    int enemyCount = 0;
    /// <summary>
    /// Enemies added through AddEnemy that have not died; they keep the wave open as well.
    /// </summary>
    int extraEnemyCount = 0;
    int maxIndex = 0;

    [SerializeField] AttributeController attributeControllerNana;
    [SerializeField] AttributeController attributeControllerHero;
    [SerializeField] AttributeController attributeControllerMiniboss;
    /// <summary>
    /// One-shot flag set by SpawnCluster and cleared by the next hero request in
    /// GetAttributeController.
    /// </summary>
    bool nextToAskIsMiniboss = false;
    bool waveEnder;

    private bool CombatVictory;
    private bool CombatDefeat;

    [SerializeField] ItemData lootboxReference;

    public List<string> BonusRewards = new();
    /// <summary>
    /// CompleteArena turns each entry into a gold line on the end screen and then clears the list.
    /// </summary>
    public List<ItemMetaPigbank> piggybanks = new();

    void Awake()
    {
        Instance = this;

        if (CombatManager.Instance)
        {
            difficulty = CombatManager.Instance.Difficulty;
        }
    }

    void Start()
    {
        CombatVictory = false;
        CombatDefeat = false;

        // Called before the duel check, so duels start the level as well.
        ProgressManager.Instance.StartLevel();

        // Duel mode never runs waves here; it ends only through DuelWin or DuelLose.
        if (DuelProgressManager.IsGameModeDuel)
        {
            return;
        }

        spawnInfo = CombatManager.GetInstance().SpawnInfo;

        // Gives level 1 when the difficulty is above 0; if DifficultyManager.Instance is null, the
        // lifted comparison null > 0 is false, so the level is 0.
        attributeControllerNana.SetLevel(DifficultyManager.Instance?.GetDifficulty() > 0 ? 1 : 0);
        attributeControllerHero.SetLevel(DifficultyManager.Instance?.GetDifficulty() > 0 ? 1 : 0);
        attributeControllerMiniboss.SetLevel(2);

        // On the first tutorial layer, only the wave text is shown (0 of 2) and the battle waits
        // for a later StartBattle call.
        if (WickedSaveManager.CurrentGameMode == "Tutorial" && MapGlobalInfo.actualLayer == 0)
        {
            stageDisplay.SetWaveText(0, 2, CombatDifficulties.Normal1);
            return;
        }

        StartBattle();
    }

    /// <summary>
    /// Depends on Start having stored spawnInfo first.
    /// </summary>
    public void StartBattle()
    {
        StartCoroutine(StartNextWave(spawnInfo));
    }

    public Vector2 ClampToScreen(Vector2 position)
    {
        var x = Mathf.Clamp(position.x, -ScreenBounds.x, ScreenBounds.x);
        var y = Mathf.Clamp(position.y, -ScreenBounds.y, ScreenBounds.y);
        return new Vector2(x, y);
    }
    public static Vector2 ClampToScreenStatic(Vector2 position)
    {
        var x = Mathf.Clamp(position.x, -staticScreenBounds.x, staticScreenBounds.x);
        var y = Mathf.Clamp(position.y, -staticScreenBounds.y, staticScreenBounds.y);
        return new Vector2(x, y);
    }

    /// <summary>
    /// The edges count as on screen.
    /// </summary>
    public bool IsOnScreen(Vector2 position)
    {
        return position.x >= -ScreenBounds.x && position.x <= ScreenBounds.x && position.y >= -ScreenBounds.y && position.y <= ScreenBounds.y;
    }

    /// <summary>
    /// Returns (current wave, total waves); before StartNextWave runs, both are 0.
    /// </summary>
    public (int, int) GetWaveProgress()
    {
        return (currentIndex, maxIndex);
    }

    /// <summary>
    /// Clusters are started without waiting for each other, and the wait loop polls once per frame.
    /// </summary>
    System.Collections.IEnumerator SpawnWavesRoutine(List<Cluster> wave)
    {
        yield return new WaitForSeconds(alertDuration);
        OnStartWave?.Invoke();
        foreach (var cluster in wave)
        {
            StartCoroutine(SpawnCluster(cluster));
        }
        // enemyCount already includes enemies not yet spawned, so the wave cannot end before all
        // of its clusters have finished spawning.
        while (enemyCount + extraEnemyCount > 0 && !waveEnder) { yield return null; }
        // Reset so that the next wave is not ended at once.
        waveEnder = false;
    }

    /// <summary>
    /// Ends the current wave's wait even while enemies are alive; StartNextWave overwrites the
    /// leftover enemyCount for the next wave.
    /// </summary>
    public void BossEndWave()
    {
        waveEnder = true;
    }

    Vector2 GetClusterPosition(Cluster cluster)
    {
        // Get random Spawn Points from the Cluster's ID list !
        var points = cluster.SpawnPointID;

        // Picks one listed point at random; the integer Random.Range excludes its upper bound, so
        // the index is always valid for a non-empty list.
        var point = points[Random.Range(0, points.Count)];

        var clusterPosition = new Vector2(0f, 0f);

        // Left and Right map to -x and +x; any other value stays at 0. For example, Right with Bot
        // gives (7.5, -3.5).
        clusterPosition.x = point.X == SpawnX.Left ? -SpawnOffset.x : point.X == SpawnX.Right ? SpawnOffset.x : clusterPosition.x;

        clusterPosition.y = point.Y == SpawnY.Top ? SpawnOffset.y :
                                 point.Y == SpawnY.Bot ? -SpawnOffset.y : clusterPosition.y;

        return clusterPosition;
    }

    System.Collections.IEnumerator SpawnCluster(Cluster cluster)
    {
        var clusterPosition = GetClusterPosition(cluster);

        // One marker is placed per enemy within a unit circle around the cluster centre, and enemy
        // j later appears at marker j.
        var spawnPoints = new List<FadeAndDie>();
        foreach (var _ in cluster.Enemies)
        {
            var r = (Vector2)clusterPosition + Random.insideUnitCircle;
            var spawn = Instantiate(spawnFX, r, Quaternion.identity);
            // A hidden spawn uses a clear colour for the markers and also skips the spawn sound
            // further down.
            spawn.SetUp(cluster.HideSpawn ? Color.clear : spawnColor);
            spawnPoints.Add(spawn);
        }
        yield return new WaitForSeconds(IntervalAlert);

        // With PlusSign, only the first hero-tagged enemy in the cluster sets the miniboss flag,
        // before that enemy is instantiated.
        bool thereCanBeOnlyOne = cluster.PlusSign;

        for (int j = 0; j < cluster.Enemies.Count; j++)
        {
            var enemy = cluster.Enemies[j];

            if (thereCanBeOnlyOne && enemy.GetComponent<EntityController>().IsOfTag("hero"))
            {
                thereCanBeOnlyOne = false;
                nextToAskIsMiniboss = true;
            }

            var enemyInstance = Instantiate(enemy, spawnPoints[j].transform.position, Quaternion.identity);
            var enemyEntityController = enemyInstance.GetComponent<EntityController>();

            enemyEntityController.SetTeam(2);
            enemyEntityController.DefinePartyDataPosition(-1);
            
            // This decrement is what lets SpawnWavesRoutine end the wave.
            enemyInstance.OnDiedEvent += (Health h) => 
            {
                enemyCount--;
            };
            OnEnemySpawn?.Invoke(enemyEntityController);


            spawnPoints[j].Activate();

            if (!cluster.HideSpawn)
            {
                Audio.SoundManager.Play(spawnSFX, 0.7f * AudioVolumes.EffectVolume);
            }

            yield return new WaitForSeconds(IntervalBetweenSpawn);
        }

        yield break;
    }

    /// <summary>
    /// Non-heroes get the Nana controller; a hero gets the miniboss controller once if the flag is
    /// set, and the normal hero controller otherwise.
    /// </summary>
    public AttributeController GetAttributeController(bool isHero)
    {
        if (!isHero)
        {
            return attributeControllerNana;
        }
        else if (nextToAskIsMiniboss)
        {
            nextToAskIsMiniboss = false;
            return attributeControllerMiniboss;
        }
        else
        {
            return attributeControllerHero;
        }
    }

    /// <summary>
    /// Counts an enemy outside the wave's preset total, and its death removes it again; the entity
    /// needs a Health component.
    /// </summary>
    public void AddEnemy(EntityController newEnemy)
    {
        extraEnemyCount++;
        newEnemy.GetComponent<Health>().OnDiedEvent += (Health h) =>
        {
            extraEnemyCount--;
        };
    }

    /// <summary>
    /// Runs every wave of the stage, not just one. An empty stage ends at once and never calls
    /// CompleteArena.
    /// </summary>
    public System.Collections.IEnumerator StartNextWave(StageSpawnInfo stage)
    {
        var waves = stage.GetWaves();

        maxIndex = waves.Count;

        if (waves.Count == 0)
        {
            yield break;
        }

        // Iterates Through The List of Waves
        for (int i = 0; i < waves.Count; i++)
        {
            currentIndex = i + 1;
            var wave = waves[i];

            // The wave index passed here is zero-based, while currentIndex is one-based; for three
            // waves currentIndex takes the values 1, 2 and 3.
            stageDisplay.SetWaveText(i, waves.Count, difficulty);
            // Overwrites any count left over from a wave that BossEndWave cut short.
            enemyCount = EnemyCount(wave);
            yield return StartCoroutine(SpawnWavesRoutine(wave));
            OnEndWave?.Invoke();
        }
        // Skipped once LoseGame has set CombatDefeat.
        if (!CombatDefeat)
        {
            CompleteArena();
        }
    }
    /// <summary>
    /// Sums the enemies over all clusters; clusters of 3 and 2 give 5.
    /// </summary>
    int EnemyCount(List<Cluster> wave)
    {
        var totalSum = 0;

        for (int i = 0; i < wave.Count; i++)
        {
            totalSum += wave[i].Enemies.Count;
        }

        return totalSum;
    }

    public bool IsEliteOrBoss()
    {
        return difficulty == CombatDifficulties.Elite || difficulty == CombatDifficulties.Elite2 || difficulty == CombatDifficulties.Elite3 || difficulty == CombatDifficulties.Boss;
    }

    /// <summary>
    /// Unlike IsEliteOrBoss, this excludes Boss.
    /// </summary>
    public bool IsElite()
    {
        return difficulty == CombatDifficulties.Elite || difficulty == CombatDifficulties.Elite2 || difficulty == CombatDifficulties.Elite3;
    }
    public bool IsBoss()
    {
        return difficulty == CombatDifficulties.Boss;
    }

    /// <summary>
    /// Completes the map node before its guards, so a missing CombatManager or ShopData still marks
    /// the node done but pays nothing.
    /// </summary>
    public void CompleteArena()
    {
        RunStateManager.SetRunReset(false);
        BRAVETOR.Levels.MapProgress.Instance.CompleteNode();

        if (!CombatManager.GetInstance())
            return;

        if (!ShopData.Instance)
        {
            return;
        }
        
        OnBeforeCombatEnd?.Invoke(true);
        
        // Boss fights use the normal tier, because IsElite excludes Boss.
        var income = IsElite() ? GoldPerCombatLayer.Instance.GetGoldUsingTierElite() : GoldPerCombatLayer.Instance.GetGoldUsingTierNormal();
        
        EndCombatToken.Instance.RewardMVP();

        ShopData.Instance.ChangeGold(income);
        CombatVictory = true;

        OnCombatEnd?.Invoke();

        // Without a stage display, gold and victory are still applied, but no end screen is shown
        // and nothing is saved.
        if (!stageDisplay) return;

        // Setup end lvl screen
        var endScreen = Instantiate(endLevelScreen, new Vector3(0, 0, 0), Quaternion.identity);
        endScreen.Setup();
        // The boss branch is the final victory: it gives quest and account rewards, and on
        // non-loop runs it records zone completion.
        if (CombatManager.GetInstance().BossFight)
        {
            CombatManager.Instance.CombatVictory = true;
            if (WickedSaveManager.CurrentGameMode == "JKJK")
            {
                FunStuffProgression.JustKingRunVictory = true;
                UnlockJKJKSprite();
                ProgressManager.Instance?.SaveLastHeroesSprites();
            }
            
            QuestManager.QuestProgressWin();
            AccountManager.RewardRun(true);
            if (!MapGlobalInfo.IsLoop())
            {
                FunStuffProgression.IncrementCounter(FunStuffCounterTypes.NormalRuns);
                // Null party entries are filtered out, so only the IDs of heroes that exist are
                // passed on.
                var where = PartyData.Instance.GetAllHeroes().Where(x => x != null);
                var select = where.Select(x => x.ID);
                var tolist = select.ToList();
                ZonesManager.Instance.CompleteZoneWithHero(ZonesManager.Instance.CurrentZone.zoneId, DifficultyManager.GetDifficultyEnum(), tolist);
            }

            endScreen.SetTitleAsEndGame();
            
            WickedSaveManager.Instance?.SaveAll();
        }
        else
        {
            endScreen.SetTitleAsVictory();
            endScreen.SetIncomeGold(income);

            foreach (var item in piggybanks)
            {
                endScreen.SetIncomeGoldFromItem(item.bonusGold, item.itemData.Sprite, item.itemData.Name);
            }

            piggybanks.Clear();

            if (difficulty == CombatDifficulties.Elite || difficulty == CombatDifficulties.Elite2 || difficulty == CombatDifficulties.Elite3)
            {
                // The lootbox is listed on the screen only if the bag accepts it.
                var lootbox = Instantiate(lootboxReference, BagData.Instance.ItemHolder);
                if (BagData.Instance.SendItemToBag(lootbox))
                {
                    endScreen.SetIncomeItem(lootbox);
                }
            }

            if (difficulty == CombatDifficulties.Event || difficulty == CombatDifficulties.Event2)
            {
                // Four random event items are created, and each is listed only when the bag takes
                // it, so fewer than four may appear.
                for (int i = 0; i < 4; i++)
                {
                    var evItem = Instantiate(ItemManager.GetRandomEventItem(), BagData.Instance.ItemHolder);
                    if (BagData.Instance.SendItemToBag(evItem))
                    {
                        endScreen.SetIncomeItem(evItem);
                    }
                }
            }

            foreach (var itemData in BagData.Instance.RewardItems)
            {
                if (BagData.Instance.SendItemToBag(itemData))
                {
                    endScreen.SetIncomeItem(itemData);
                }
            }

            if (DreekGodScore.Instance)
            {
                endScreen.SetIncomeTrophy(ProgressManager.Instance.lastTrophyTo);
            }

            WickedSaveManager.Instance?.SaveAll();
        }
    }

    /// <summary>
    /// The end screen is created before the victory check; an already recorded victory then returns
    /// before any defeat bookkeeping.
    /// </summary>
    public void LoseGame()
    {
        var endScreen = Instantiate(DuelProgressManager.IsGameModeDuel ? endLevelScreenDuel : endLevelScreen, new Vector3(0, 0, 0), Quaternion.identity);
        if (CombatVictory) return;

        if (!MapGlobalInfo.IsLoop())
        {
            FunStuffProgression.IncrementCounter(FunStuffCounterTypes.NormalRuns);
        }

        // The account run reward is given only after the first act.
        if (MapGlobalInfo.actualAct > 1)
        {
            AccountManager.RewardRun(false);
        }
        endScreen.Setup();
        endScreen.SetTitleAsDefeat();
        // Setting this stops StartNextWave from calling CompleteArena when its loop ends.
        CombatDefeat = true;
        CombatManager.Instance.CombatVictory = false;
        BRAVETOR.Levels.MapProgress.Instance.Clear();
        WickedSaveManager.Instance.SaveAll();
    }
    /// <summary>
    /// The flags make only the first of DuelWin and DuelLose take effect; TurnVictory returning
    /// true marks the final victory of the duel run.
    /// </summary>
    public void DuelWin()
    {
        if (CombatDefeat || CombatVictory) return;
        
        OnBeforeCombatEnd?.Invoke(true);
        
        CombatVictory = true;

        var dduelProgressSummary = DuelProgressManager.Instance.TurnVictory();
        
        // The duel gold is read after TurnVictory has run.
        var income = GoldPerCombatLayer.Instance.GetDuelGold(DuelProgressManager.CurrentTurn);
        ShopData.Instance.ChangeGold(income);
        EndCombatToken.Instance.RewardMVP(true);
        OnCombatEnd?.Invoke();

        var endScreen = Instantiate(endLevelScreenDuel, new Vector3(0, 0, 0), Quaternion.identity);
        // A failure in Setup is logged, and the rewards and save still go ahead.
        try
        {
            endScreen.Setup();
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"Error on hud load: {ex}");
        }

        if (dduelProgressSummary)
        {
            DuelHistoryManager.Instance.AddRun(true);
            CombatManager.Instance.CombatVictory = true;
            DuelDatabase.CompleteRun(true);
            var prizeAvailEquipNow = DuelRankManager.Victory();

            QuestManager.QuestProgressWin();
            AccountManager.RewardDuels(true);
            endScreen.SetTitleAsFinalVictoryDuel(prizeAvailEquipNow);
            FunStuffProgression.IncrementCounter(FunStuffCounterTypes.DuelsRuns);
        }
        else
        {
            // A non-final victory on the final turn still gives the account duel reward with
            // false.
            if (DuelProgressManager.IsFinalTurn)
            {
                AccountManager.RewardDuels(false);
            }

            endScreen.SetTitleAsVictory();
            endScreen.SetIncomeGold(income);
            foreach (var itemData in BagData.Instance.RewardItems)
            {
                if (BagData.Instance.SendItemToBag(itemData))
                {
                    endScreen.SetIncomeItem(itemData);
                }
            }
        }

        WickedSaveManager.Instance?.SaveAll();
    }

    /// <summary>
    /// Gold and the MVP reward are paid on every loss, before the branch on the loss type.
    /// </summary>
    public void DuelLose()
    {
        if (CombatVictory || CombatDefeat) return;
        
        OnBeforeCombatEnd?.Invoke(false);
        
        CombatDefeat = true;

        var dduelProgressSummary = DuelProgressManager.Instance.TurnDefeat();

        var income = GoldPerCombatLayer.Instance.GetDuelGold(DuelProgressManager.CurrentTurn);
        ShopData.Instance.ChangeGold(income);
        EndCombatToken.Instance.RewardMVP(true);
        OnCombatEnd?.Invoke();

        var endScreen = Instantiate(endLevelScreenDuel, new Vector3(0, 0, 0), Quaternion.identity);
        endScreen.Setup();

        // Any loss type other than Alive ends the duel run and records it in history and rank.
        if (dduelProgressSummary != DuelProgressManager.LossTypes.Alive)
        {
            DuelHistoryManager.Instance.AddRun(false);
            DuelDatabase.CompleteRun(false);
            DuelRankManager.Loss();
            FunStuffProgression.IncrementCounter(FunStuffCounterTypes.DuelsRuns);
        }

        // DeadFinal shows the defeat title without any gold or item lines; the other loss types
        // list both.
        if (dduelProgressSummary == DuelProgressManager.LossTypes.DeadFinal)
        {
            CombatManager.Instance.CombatVictory = false;
            endScreen.SetTitleAsDefeatDuel(false);
        }
        else
        {
            CombatManager.Instance.CombatVictory = false;
            // The title flag is true only for Alive.
            endScreen.SetTitleAsDefeatDuel(dduelProgressSummary == DuelProgressManager.LossTypes.Alive);
            endScreen.SetIncomeGold(income);
            foreach (var itemData in BagData.Instance.RewardItems)
            {
                if (BagData.Instance.SendItemToBag(itemData))
                {
                    endScreen.SetIncomeItem(itemData);
                }
            }
        }

        WickedSaveManager.Instance?.SaveAll();
    }

    void UnlockJKJKSprite()
    {
        if (SkinManager.UnlockSkin(SkinManager.GetHeroSkin("king", 2)))
        {
            WickedSaveManager.Instance?.SaveAll();
        }
    }
}
