using System.Collections.Generic;
using System.Linq;
using BRAVETOR.Levels;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    /// <summary>
    /// The boot's foes in the fights of a run: what their kind counts for, and how the endless loops raise them.
    /// </summary>
    public class FoeTests : CombatTest
    {
        private static QuestData Daily(string id) => QuestFactory.CreateDaily(new[] { "winWithHeroX", "eliminateNanas", "eliminateHeroes", "upgradeLevel3" }.Where(x => x != id).ToList());

        // Job 46: the themed elite's fallen shadow counts for "eliminate heroes", a zone fight's fallen creeps for
        // "eliminate nanas", each for its own quest only.
        [Fact]
        public void FallenShadowsAndCreepsMoveTheEliminationDailies()
        {
            QuestData heroes = Daily("eliminateHeroes"), nanas = Daily("eliminateNanas");
            EnterZone();
            SetParty(1000, Game.Assets.DefaultHeroes.Take(4).ToArray());
            string themed = Game.Assets.DefaultHeroes[5].ID;

            CombatManager.Instance.LoadThemedSpawn(new MapNodeData { Layer = 3, HeroTheme = themed });
            GoToCombat();
            Assert.True(Engine.RunUntil(() => ResultsScreen, 3600));
            Assert.Equal((1, 0), (heroes.CurrentProgress, nanas.CurrentProgress));

            Scene = null;
            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => ResultsScreen, 3600));
            Assert.Equal((1, 2), (heroes.CurrentProgress, nanas.CurrentProgress));
            Assert.Empty(Exceptions);
        }

        // Job 19: on the second loop the zone's creeps spawn with two loops' stats.
        [Fact]
        public void ACreepOfTheSecondLoopSpawnsWithTwoLoopsStats()
        {
            MapGlobalInfo.currentLoop = 2;
            EnterZone();
            SetParty(1000);
            StartFight(CombatDifficulties.Normal1);
            EntityController creep = null;
            Assert.True(Engine.RunUntil(() => creep = Units(2).FirstOrDefault(), 600));
            Engine.Step();

            AttributeController stats = creep.GetComponent<AttributeController>();
            Assert.Equal(new[] { 2f, 20f, 6f, 6f }, new[] { "armor", "hp", "ap", "ad" }.Select(x => stats.GetAttribute(x).Value - (x == "hp" ? 50 : 0)));
            Assert.Empty(Exceptions);
        }

        // Jobs 15 and 35: on Hard each foe spawns with the spawner's stats for its kind, the first shadow of a "+"
        // cluster with the miniboss's.
        [Fact]
        public void OnHardFoesTakeTheSpawnersStatsForTheirKindAndAPlusClusterMakesAMiniboss()
        {
            DifficultyManager.SetDifficultyEnum(DifficultyOptions.Hard);
            OnSceneBuilt = scene =>
            {
                ((AttributeController)Inspector.Get(scene.Spawner, "attributeControllerNana")).AddAttributeValue("armor", 1);
                ((AttributeController)Inspector.Get(scene.Spawner, "attributeControllerHero")).AddAttributeValue("armor", 2);
                ((AttributeController)Inspector.Get(scene.Spawner, "attributeControllerMiniboss")).AddAttributeValue("armor", 4);
            };
            var spawned = new List<(int, float)>();
            CombatSpawner.OnEnemySpawn += unit =>
            {
                AttributeController stats = unit.GetComponent<AttributeController>();
                spawned.Add((stats.GetLevel(), stats.GetAttribute("armor").Value));
            };
            EnterZone();
            SetParty(1000);
            string themed = Game.Assets.DefaultHeroes[5].ID;
            Stage(CombatManager.Instance.heroThemedLevels.First(x => x.heroID == themed).stages[0], 0, new[] { Wave("+a: 1 mn & 1 @ & 1 @\na/-/-") });

            CombatManager.Instance.LoadThemedSpawn(new MapNodeData { Layer = 3, HeroTheme = themed });
            GoToCombat();
            Assert.True(Engine.RunUntil(() => spawned.Count == 3, 600));
            Assert.Equal(new[] { (1, 1f), (2, 4f), (1, 2f) }, spawned);
            Assert.Empty(Exceptions);
        }
    }
}
