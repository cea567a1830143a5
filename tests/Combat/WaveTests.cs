/*
 * Checks how wave text becomes enemies, covering both spawning in a live fight and ReadStageText
 * and the Load*Spawn calls on their own. A wave text declares clusters as "name: count key & ..."
 * lines, then grid rows whose cells name a cluster or hold "-". Stage registers forced,
 * random-draw and end waves for a stage. The spawn info then holds one list of clusters per wave,
 * which Sizes and Size reduce to enemy counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using BRAVETOR.Levels;
using Xunit;

namespace Tests.Combat
{
    public class WaveTests : CombatTest
    {
        [Fact]
        public void FightSpawnsEachWaveFromItsTextAndCountsThem()
        {
            // The goblin is registered under both "goblin" and "g", and either key works in wave
            // text.
            Enemy(Goblin(), "goblin", "g");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 2 goblin\n-/a/-\n-/-/-\n-/-/-"), Wave("b: 1 g\nb/-/-\n-/-/-\n-/-/-") });
            EnterZone();
            SetParty(1000, Hero("champ", Fighter()));

            StartFight(CombatDifficulties.Normal1);

            // Each enemy's spot is marked before it comes; the marks fade once it is there.
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<FadeAndDie>().Length == 2, 600));
            Assert.Empty(Units(2));
            Assert.True(Engine.RunUntil(() => Units(2).Count == 2, 600));
            Assert.Equal("1/2", Scene.WaveText.text);
            // Abs accepts either the top or bottom row, since the layout may be mirrored.
            Assert.All(Units(2), e => Assert.InRange(Mathf.Abs(e.transform.position.y), 2.5f, 4.5f));
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<FadeAndDie>().Length == 0, 120));
            Assert.True(Engine.RunUntil(() => Scene.WaveText.text == "2/2" && Units(2).Count == 1, 1200));
            Vector3 corner = Units(2)[0].transform.position;
            // The second wave's left-column cell puts its goblin near a corner, at about 7 in x
            // and 3.5 in y.
            Assert.InRange(Mathf.Abs(corner.x), 6.5f, 8.5f);
            Assert.InRange(Mathf.Abs(corner.y), 2.5f, 4.5f);
            Assert.Equal((2, 2), Scene.Spawner.GetWaveProgress());
            // Exceptions that mention DuelServerComs are tolerated.
            Assert.Empty(Exceptions.Where(e => !e.Contains("DuelServerComs")));
        }
    
        [Fact]
        public void StageTextLinesBecomeClustersAndLayoutRowsTheirSpawnPoints()
        {
            Health goblin = Unit("Goblin", 10), orc = Unit("Orc", 20), imp = Unit("Imp", 5);
            Enemy(goblin, "goblin", "g");
            Enemy(orc, "orc");
            // The imp is added only to the event zone's sheet, so it resolves only when
            // ReadStageText is called with true.
            Game.Assets.EventZone.EnemySheet.Add(new EnemyKeyPair { Enemy = imp, Keys = new List<string> { "imp" } });
            Health shadow = Unit("ArcherShadow", 30);
            // With "archer" passed to ReadStageText, "@" resolves to this shadow prefab.
            Hero("archer", Unit("Archer", 30)).ShadowHeroPrefab = shadow;
            EnterZone();

            List<Cluster> clusters = CombatManager.Instance.ReadStageText(
                Wave("*a: 2 goblin & 1 orc\n+b: 3 g & 2 dragon & x\nc: 1 @\na/-/b\n-/c/-\nb/-/-"), false, "archer");

            Assert.Equal(3, clusters.Count);
            Cluster a = clusters[0], b = clusters[1], c = clusters[2];
            Assert.Equal(new[] { goblin, goblin, orc }, a.Enemies);
            Assert.True(a.HideSpawn && !a.PlusSign);
            Assert.Equal(Enumerable.Repeat(goblin, 3), b.Enemies);
            Assert.True(b.PlusSign && !b.HideSpawn);
            Assert.Equal(new[] { shadow }, c.Enemies);
            Assert.Equal(new[] { new SpawnLocations(SpawnX.Mid, SpawnY.Mid) }, c.SpawnPointID);
            // The layout may be mirrored either way, but the cells keep their places relative to each other.
            SpawnLocations corner = Assert.Single(a.SpawnPointID);
            Assert.Equal(2, b.SpawnPointID.Count);
            Assert.Equal(corner.Y, b.SpawnPointID[0].Y);
            Assert.NotEqual(corner.X, b.SpawnPointID[0].X);
            Assert.Equal(corner.X, b.SpawnPointID[1].X);
            Assert.NotEqual(corner.Y, b.SpawnPointID[1].Y);

            // In event mode the goblin is not on the sheet, so only the imp remains.
            Assert.Equal(new[] { imp }, CombatManager.Instance.ReadStageText(Wave("a: 1 imp & 1 goblin\n-/a/-"), true).Single().Enemies);
            // Naming cluster a twice throws.
            Assert.Throws<ArgumentException>(() => CombatManager.Instance.ReadStageText(Wave("a: 1 goblin\na: 1 orc"), false));
        }

        [Fact]
        public void StagesDrawForcedThenRandomThenEndWaves()
        {
            Enemy(Unit("Goblin", 10), "goblin");
            TextAsset Count(int n) => Wave($"a: {n} goblin\n-/a/-");
            // Stage2 draws 2 of the three random waves, between forced wave 1 and end wave 5,
            // giving four waves in all.
            Stage(Zone.Stage2, 2, new[] { Count(1) }, new[] { Count(2), Count(3), Count(4) }, new[] { Count(5) });
            Stage(Zone.Stage5_6, 1, new TextAsset[0]);
            EnterZone();
            List<string> elites = HeroDataManager.GenerateRunHeroPool();
            // The outsider is the first hero other than the king that is not in the run pool.
            string outsider = Game.Assets.Heroes.Select(h => h.ID).First(id => id != "king" && !elites.Contains(id));
            CombatManager.Instance.heroThemedLevels = new List<EliteHeroInfo>
            {
                new EliteHeroInfo { heroID = outsider, StandardCombatWaves = new List<TextAsset> { Count(7) } },
                new EliteHeroInfo { heroID = elites[0], StandardCombatWaves = new List<TextAsset> { Count(6) } }
            };
            List<int> Sizes() => CombatManager.Instance.SpawnInfo.Waves.Select(w => w.Single().Enemies.Count).ToList();

            CombatManager.Instance.LoadSpawn(CombatDifficulties.Normal2);
            List<int> sizes = Sizes();
            Assert.Equal(4, sizes.Count);
            Assert.Equal(1, sizes[0]);
            Assert.Equal(5, sizes[3]);
            // The two random draws differ, so one wave is not drawn twice.
            Assert.NotEqual(sizes[1], sizes[2]);
            Assert.All(sizes.Skip(1).Take(2), n => Assert.InRange(n, 2, 4));
            Assert.Equal(0, CombatManager.Instance.GetCombatNodeType());

            // From the fifth layer on, the elite heroes of the run add their own waves to the draw.
            CombatManager.Instance.LoadSpawn(CombatDifficulties.Normal4);
            // Only the pooled elite's wave of 6 appears; the outsider's wave of 7 is never drawn.
            Assert.Equal(new[] { 6 }, Sizes());
        }

        [Fact]
        public void ThemedAndBossFightsTakeTheirHeroStages()
        {
            Enemy(Unit("Goblin", 10), "goblin");
            TextAsset Count(int n) => Wave($"a: {n} goblin\na/-/-");
            Stage(Zone.StageElite, 0, new[] { Count(1) });
            Stage(Zone.StageBoss, 1, new TextAsset[0], null, new[] { Count(9) });
            EnterZone();
            string elite = HeroDataManager.GenerateRunHeroPool()[0];
            // Keeps only the themed levels of the run's first elite.
            CombatManager.Instance.heroThemedLevels.RemoveAll(x => x.heroID != elite);
            List<StageData> themed = CombatManager.Instance.heroThemedLevels.Single().stages;
            for (int n = 2; n <= 4; n++)
            {
                // Themed stage n−2 gets a forced wave of n and a random wave of n·10.
                Stage(themed[n - 2], 0, new[] { Count(n) }, new[] { Count(n * 10) });
            }
            int Size(int wave) => CombatManager.Instance.SpawnInfo.Waves[wave].Single().Enemies.Count;

            CombatManager.Instance.LoadThemedSpawn(new MapNodeData { Layer = 12, HeroTheme = elite });
            Assert.Equal(3, Size(0));
            // Layer 12 takes the second themed stage, forced wave 3, at Elite2.
            Assert.Equal(CombatDifficulties.Elite2, CombatManager.Instance.Difficulty);

            // An unknown theme falls back to the StageElite forced wave of 1.
            CombatManager.Instance.LoadThemedSpawn(new MapNodeData { Layer = 3, HeroTheme = "nobody" });
            Assert.Equal(1, Size(0));
            Assert.Equal(1, CombatManager.Instance.GetCombatNodeType());

            CombatManager.Instance.LoadBossSpawn();
            Assert.True(CombatManager.Instance.BossFight);
            // The 40 matches only the random wave of the third themed stage. Wave 1 is the boss
            // stage's end wave of 9.
            Assert.Equal(40, Size(0));
            Assert.Equal(9, Size(1));
            // Boss layouts are never mirrored.
            Assert.Equal(new[] { new SpawnLocations(SpawnX.Left, SpawnY.Top) }, CombatManager.Instance.SpawnInfo.Waves[1].Single().SpawnPointID);
        }
    }
}
