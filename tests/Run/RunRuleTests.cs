/*
 * Xunit tests on the rules under a run rather than its screens. They force node types, layers and
 * loops, generate maps for fixed seeds, call interaction options directly, and drive ZonesManager
 * and MapGlobalInfo by hand. Each test then checks the resulting state on the same singletons the
 * run screens use. Tests start with StartRun and call GoToMap when they need the live map. Each
 * ends with RanClean.
 */
using System.Collections.Generic;
using System.Linq;
using BRAVETOR.Levels;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    /// <summary>
    /// The rules beneath the run: where each node leads, how maps are laid out, what interaction options pay, and how
    /// zones open and rotate.
    /// </summary>
    public class RunRuleTests : RunTest
    {
        /// <summary>
        /// Each row gives the node type, the layer and loop forced onto the node, the scene
        /// expected, and the combat difficulty (null for rooms without a fight); for example, a
        /// Combat node on layer 8 in loop 1 gives Normal6, and an Elite node on layer 10 gives
        /// Elite2.
        /// </summary>
        [Theory]
        [InlineData(NodeTypes.Combat, 8, 1, "Combat", CombatDifficulties.Normal6)]
        [InlineData(NodeTypes.Elite, 10, 0, "Combat", CombatDifficulties.Elite2)]
        [InlineData(NodeTypes.Boss, 12, 0, "Combat", CombatDifficulties.Boss)]
        [InlineData(NodeTypes.EventNode, 8, 0, "Combat Koiland", CombatDifficulties.Event2)]
        [InlineData(NodeTypes.Treasure, 3, 0, "InteractionNode", null)]
        [InlineData(NodeTypes.Shop, 6, 0, "Shop Rework", null)]
        public void EachNodeLeadsToItsRoomAtTheDifficultyOfItsLayer(NodeTypes type, int layer, int loop, string scene, CombatDifficulties? difficulty)
        {
            StartRun("archer");
            GoToMap();
            MapNode node = Enterable.First();
            // Type and layer are written to both the MapNode and its MapNodeData, so the node and
            // its data agree when it is entered.
            node.Type = node.MapNodeData.Type = type;
            node.Layer = node.MapNodeData.Layer = layer;
            MapGlobalInfo.currentLoop = loop;

            Enter(node);
            RunToScene(scene);

            if (difficulty != null)
            {
                Assert.Equal(difficulty, CombatManager.Instance.Difficulty);
                // BossFight must be true only for the Boss row.
                Assert.Equal(type == NodeTypes.Boss, CombatManager.Instance.BossFight);
            }
            if (type == NodeTypes.Treasure)
            {
                Assert.Equal(Interaction.Treasure, InteractionManager.currentInteraction);
                // A treasure opens the interaction room as Interaction.Treasure, with
                // performLoadExternalInfo off.
                Assert.False((bool)Inspector.Get(Room, "performLoadExternalInfo"));
            }
            if (type == NodeTypes.Shop)
            {
                // Entering the layer-6 shop moves the run to act 2 on layer 6 and empties
                // mapStructure.
                Assert.Equal((6, 2), (MapGlobalInfo.actualLayer, MapGlobalInfo.actualAct));
                Assert.Null(MapProgress.Instance.mapStructure);
            }
            RanClean();
        }

        [Fact]
        public void ResettingARunMidwayClearsItsMapPartyAndShop()
        {
            StartRun("archer");
            GoToMap();
            PlayRoom(Enterable.First());
            Assert.NotEqual(0, MapGlobalInfo.actualLayer);

            // ResetRun is added to a new object and MainReset is called directly, without any
            // screen.
            new GameObject("Reset Run").AddComponent<ResetRun>().MainReset();

            // After the reset the run is on layer 0 of act 1 with no saved map, only the king in
            // the party and 3 gold; the next map starts at layer 1.
            Assert.Equal((0, 1), (MapGlobalInfo.actualLayer, MapGlobalInfo.actualAct));
            Assert.Null(MapProgress.Instance.mapStructure);
            Assert.Equal(new string[] { null, null, null, null, "king" }, PartyData.Instance.HeroesRework.Select(h => h ? h.ID : null));
            Assert.Equal(3, ShopData.Instance.Gold);
            GoToMap();
            Assert.All(Enterable, n => Assert.Equal(1, n.Layer));
            RanClean();
        }

        [Fact]
        public void GeneratedMapsLinkEveryLayerToTheNextAndPlaceTheirSpecialNodes()
        {
            StartRun("archer");
            GoToMap();
            // Event nodes are switched on so the count rule checked below applies.
            InteractionNodeData.Instance.activateEventNode = true;
            foreach (int act in new[] { 1, 2 })
            {
                // The map's act is set before generating: act 1 tops out at layer 6 with a shop,
                // act 2 at layer 12 with a boss.
                Map.Set("act", act);
                for (int seed = 0; seed < 20; seed++)
                {
                    // Seeds 0 to 19 are generated per act; for act 2 the layers must be exactly 7
                    // to 12.
                    List<MapNodeData> map = Map.NeonGenesisEvangelion(seed);
                    int top = act == 1 ? 6 : 12;
                    Assert.Equal(act == 1 ? NodeTypes.Shop : NodeTypes.Boss, map.Single(n => n.Layer == top).Type);
                    Assert.Equal(Enumerable.Range(top - 5, 6), map.Select(n => n.Layer).Distinct().OrderBy(l => l));
                    // Every node below the top has at least one connection to a node one layer up.
                    Assert.All(map.Where(n => n.Layer < top), n => Assert.Contains(map, m => m.Layer == n.Layer + 1 && n.Connections.Contains(m.ID)));
                    // CanEnter is true exactly for the nodes on the bottom layer.
                    Assert.All(map, n => Assert.Equal(n.Layer == top - 5, n.CanEnter));
                    // Every elite node's hero theme must be in the elite enemy pool.
                    Assert.All(map.Where(n => n.Type == NodeTypes.Elite), n => Assert.True(HeroDataManager.IsEliteEnemyInPool(n.HeroTheme)));
                    // Act 2 maps have exactly one treasure and act 1 maps have none.
                    Assert.Equal(act == 2 ? 1 : 0, map.Count(n => n.Type == NodeTypes.Treasure));
                    // The event count is the number of nodes on the three layers below the top,
                    // divided by 10 with integer division; for example, 23 such nodes give 2
                    // events and 9 give none.
                    Assert.Equal(map.Count(n => n.Layer >= top - 3 && n.Layer < top) / 10, map.Count(n => n.Type == NodeTypes.EventNode));
                }
            }
            RanClean();
        }

        /// <summary>
        /// Each row gives the interaction, the front hero, the back hero or null, the option slot
        /// chosen and the reward kind checked.
        /// </summary>
        [Theory]
        [InlineData("Well", "archer", null, 0, "Gold")]
        [InlineData("Well", "imp", null, 1, "GoldLoss")]
        [InlineData("Well", "archer", null, 1, "GoldPool")]
        [InlineData("Shrine", "imp", null, 1, "HeroGetTokens")]
        [InlineData("Shrine", "archer", null, 1, "HeroDuplicate")]
        [InlineData("Shrine", "archer", "imp", 3, "HeroRemove")]
        public void EachInteractionOptionPaysItsReward(string interaction, string front, string back, int slot, string reward)
        {
            ((List<InteractionNodeDataRework>)Inspector.Get(InteractionNodeData.Instance, "nodeDataRework")).RemoveAll(n => n.NodeName != interaction);
            // StartRun places the front and back heroes; the gold is read after the run starts, so
            // it is the baseline for the reward.
            StartRun(front, null, back);
            int gold = ShopData.Instance.Gold;
            // The interaction is set to Default and the scene is loaded directly, bypassing the
            // map.
            MapGlobalInfo.nodeInteraction = Interaction.Default;
            LevelLoader.Instance.GoToScene("InteractionNode");
            RunToScene("InteractionNode");

            ChooseOption(slot);

            // Tokens sums the token counts for one synergy ID across the shop's token list.
            int Tokens(string synergy) => ShopData.Instance.GetTokens().Where(t => t.Item1.ID == synergy).Sum(t => t.Item2);
            string[] party = PartyData.Instance.HeroesRework.Select(h => h ? h.ID : null).ToArray();
            switch (reward)
            {
                case "Gold":
                    Assert.Equal(gold + 10, ShopData.Instance.Gold);
                    break;
                case "GoldLoss":
                    // GoldLoss takes 3 gold and gives 2 "tough" tokens.
                    Assert.Equal((gold - 3, 2), (ShopData.Instance.Gold, Tokens("tough")));
                    break;
                case "GoldPool":
                    // GoldPool pays between 5 and 10 gold, both ends included.
                    Assert.InRange(ShopData.Instance.Gold - gold, 5, 10);
                    break;
                case "HeroGetTokens":
                    // The front hero's two synergies, two tokens each at level 1.
                    Assert.Equal((2, 2), (Tokens("cold"), Tokens("rusher")));
                    break;
                case "HeroDuplicate":
                    // The duplicate goes into the next slot after the archer.
                    Assert.Equal(new[] { "archer", "archer", null, null, "king" }, party);
                    break;
                case "HeroRemove":
                    // The imp at the back leaves the archer across the board behind.
                    Assert.Equal(new[] { null, null, "imp", null, "king" }, party);
                    // Removing the hero also pays 20 gold.
                    Assert.Equal(gold + 20, ShopData.Instance.Gold);
                    break;
            }
            RanClean();
        }

        [Fact]
        public void AnInteractionIsNotDrawnAgainUntilTheSetRunsOut()
        {
            StartRun("archer");
            var data = InteractionNodeData.Instance;
            // Each draw takes a random interaction and then completes it, as playing a node would.
            string Draw()
            {
                string name = data.GetRandomNodeInteraction().NodeName;
                data.CompleteNode();
                return name;
            }

            // With "Shrine" and "Well" left in the set, two draws must return both; the third
            // comes from a refilled set and may be either.
            Assert.Equal(new[] { "Shrine", "Well" }, new[] { Draw(), Draw() }.OrderBy(n => n));
            Assert.Contains(Draw(), new[] { "Shrine", "Well" });
            RanClean();
        }

        [Fact]
        public void ATreasureChestPaysItsPurseAndCompletesTheNode()
        {
            StartRun("archer");
            GoToMap();
            MapNode node = Enterable.First();
            node.Type = node.MapNodeData.Type = NodeTypes.Treasure;
            int gold = ShopData.Instance.Gold;

            PlayRoom(node);

            // The chest pays 4 to 8 gold; the run stays on layer 1 and the node is marked visited.
            Assert.InRange(ShopData.Instance.Gold - gold, 4, 8);
            Assert.Equal(1, MapGlobalInfo.actualLayer);
            Assert.True(node.MapNodeData.Visited);
            RanClean();
        }

        [Fact]
        public void BeatingAZoneOpensOnlyTheNextOneAndNeverClosesABeatenOne()
        {
            ZonesManager zones = ZonesManager.Instance;
            // Frost, the second zone, is completed before Forest, the first; afterward both are
            // beaten and only the third is unlocked.
            zones.CompleteZone(zones.GetZone(ZoneId.Frost));
            zones.CompleteZone(zones.GetZone(ZoneId.Forest));
            Assert.Equal(new[] { ZoneStates.Beaten, ZoneStates.Beaten, ZoneStates.Unlocked, ZoneStates.Locked, ZoneStates.Locked },
                zones.ZonesData.Select(z => z.Status));

            NewRun("Campaign");
            // The zone buttons of a new campaign show the same states as the zone data.
            Assert.Equal(new[] { ZoneStates.Beaten, ZoneStates.Beaten, ZoneStates.Unlocked, ZoneStates.Locked, ZoneStates.Locked },
                ZoneButtons.Select(z => z.ZoneState));
            PickZone(ZoneId.Deep);
            // Picking Deep selects its combat scene, "Combat Deep".
            Assert.Equal("Combat Deep", CombatManager.Instance.CombatNameZone);
            RanClean();
        }

        [Fact]
        public void EachLoopReentersActTwoInTheNextZoneOfTheRotation()
        {
            StartRun("archer");
            var zones = new List<ZoneId>();
            for (int loop = 1; loop <= 5; loop++)
            {
                // Each PrepareLoop raises the loop by one and puts the run on layer 6 of act 2 in
                // the next zone; five loops give Frost, Deep, Koiland, Dreek, then Forest, and
                // raise the HighestLoop counter to 5.
                MapGlobalInfo.PrepareLoop();
                zones.Add(ZonesManager.Instance.CurrentZone.zoneId);
                Assert.Equal((loop, 6, 2), (MapGlobalInfo.currentLoop, MapGlobalInfo.actualLayer, MapGlobalInfo.actualAct));
            }
            Assert.Equal(new[] { ZoneId.Frost, ZoneId.Deep, ZoneId.Koiland, ZoneId.Dreek, ZoneId.Forest }, zones);
            Assert.Equal(5, FunStuffProgression.GetCounter(FunStuffCounterTypes.HighestLoop));
            RanClean();
        }
    }
}
