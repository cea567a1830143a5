/*
 * Xunit tests that play a run through its real screens. They start from the mode buttons, the
 * difficulty screen, the zone picker, the map and the rooms, then check the singletons that hold
 * run state: the save manager, PartyData, ShopData, ZonesManager, CombatManager and MapGlobalInfo.
 * Most tests first call StartRun and GoToMap, because Nodes and Enterable only hold the current
 * map once the map scene is showing. Scene changes are awaited with RunToScene, or with RunUntil
 * or RunFrames. Every test ends with RanClean.
 */
using System.Collections.Generic;
using System.Linq;
using BRAVETOR.Levels;
using Lean.Localization;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Run
{
    /// <summary>
    /// Jobs 14 to 18, 33 and 34, each through the menu, map or room UI as the player reaches it.
    /// </summary>
    public class RunJobTests : RunTest
    {
        /// <summary>
        /// Each row pairs a key of ModeButtons with the localization phrase its description shows
        /// and the scene the run reaches; only the JKJK row then expects the difficulty screen to
        /// be open.
        /// </summary>
        [Theory]
        [InlineData("JKJK", "GameModeDescJustKing", "Menu")]
        [InlineData("Duel", "GameModeDescDuels", "Duel First")]
        public void ChoosingAGameModeDescribesItAndStartsItsRun(string mode, string phrase, string scene)
        {
            // The phrase is registered under "EN" before the click, so the description can be
            // compared with a known text, such as "About Duel" for the second row.
            LeanLocalization.AddPhrase("EN", phrase, "About " + mode);
            var description = Object.FindFirstObjectByType<ChangeGameMode>().GameModeInfoText;

            Click(ModeButtons[mode]);
            Assert.Equal("About " + mode, description.text);
            RunToScene(scene);

            // Clicking the mode button must also store the mode key as the save manager's current
            // game mode.
            Assert.Equal(mode, WickedSaveManager.CurrentGameMode);
            if (mode == "JKJK")
            {
                Assert.True(Difficulty.IsScreenOpened());
            }
            RanClean();
        }

        [Fact]
        public void ANewRunTakesTheChosenDifficultyAndModifiersAndStartsEmpty()
        {
            // An archer is put in slot 0 before the run starts, so the check on the party below
            // shows that a new run clears it and leaves only "king" in the fifth slot.
            PartyData.Instance.AddHeroToParty(Object.Instantiate(HeroDataManager.Instance.GetHeroByID("archer")), 0);
            Click(ModeButtons["Campaign"]);
            // Clicking Campaign opens the difficulty screen; RunUntil waits for it, with 30 as the
            // limit passed in.
            Engine.RunUntil(() => Difficulty.IsScreenOpened(), 30);

            // The difficulty is passed as its int; the save read back below stores Hard as 2.
            Difficulty.SetDifficulty((int)DifficultyOptions.Hard);
            // The PermaDeath toggle is found by matching its object name to the modifier's enum
            // name.
            Click(Difficulty.togglers.First(t => t.name == nameof(DifficultyModifierOptions.PermaDeath)).myToggle);
            Click(Difficulty.ConfirmButton);
            RunToScene("Zones Web");
            PickZone(ZoneId.Forest);

            Assert.Equal(DifficultyOptions.Hard, DifficultyManager.GetDifficultyEnum());
            Assert.True(DifficultyManager.GetModifierStatus(DifficultyModifierOptions.PermaDeath));
            // `h ? h.ID : null` uses Unity's object truth test, so empty slots read as null.
            Assert.Equal(new string[] { null, null, null, null, "king" }, PartyData.Instance.HeroesRework.Select(h => h ? h.ID : null));
            // The saved JSON under "DifficultyManager" holds "Difficulty" as an int and
            // "Modifiers" as Key/Value pairs keyed by the modifier's int.
            JObject saved = WickedSaveManager.GetGameModeData("DifficultyManager");
            Assert.Equal(2, (int)saved["Difficulty"]);
            Assert.Contains(saved["Modifiers"], m => (int)m["Key"] == (int)DifficultyModifierOptions.PermaDeath && (bool)m["Value"]);
            RanClean();
        }

        [Fact]
        public void ContinuingARunAfterARestartRestoresItsZonePartyGoldAndMap()
        {
            StartRun("archer");
            GoToMap();
            PlayRoom(Enterable.First());
            GoToMap();
            // The map is snapshotted as (ID, Type, Visited) sorted by ID, so the comparison after
            // the restart ignores the order of Nodes.
            var map = Nodes.Select(n => (n.ID, n.Type, n.Visited)).OrderBy(n => n.ID).ToList();
            int gold = ShopData.Instance.Gold;

            // After Restart, CanContinue must be true, so clicking Campaign resumes in "Shop
            // Rework" instead of opening a new run.
            Restart();
            Assert.True(CanContinueController.CanContinue);
            Click(ModeButtons["Campaign"]);
            RunToScene("Shop Rework");

            Assert.Equal(ZoneId.Forest, ZonesManager.Instance.CurrentZone.zoneId);
            // One room has been played, so the resumed run is on layer 1.
            Assert.Equal(1, MapGlobalInfo.actualLayer);
            Assert.Equal("archer", PartyData.Instance.HeroesRework[0].ID);
            Assert.Equal(gold, ShopData.Instance.Gold);
            GoToMap();
            Assert.Equal(map, Nodes.Select(n => (n.ID, n.Type, n.Visited)).OrderBy(n => n.ID).ToList());
            // The resumed map lets the player enter only layer 2, the layer after the one played.
            Assert.All(Enterable, n => Assert.Equal(2, n.Layer));
            RanClean();
        }

        [Fact]
        public void PickingAZoneSetsTheRunsZoneAndItsFightsOnlyWhenUnlocked()
        {
            NewRun("Campaign");
            // The first zone button is Forest and the second is Frost.
            ZoneBehaviour forest = ZoneButtons[0], frost = ZoneButtons[1];

            // Frost is locked: after clicking it and one step, it stays Locked and no zone becomes
            // current.
            Click(frost);
            Engine.Step();
            Assert.Equal(ZoneStates.Locked, frost.ZoneState);
            Assert.Null(ZonesManager.Instance.CurrentZone);

            Click(forest);
            // One click on an unlocked zone sets it on both ZonesManager and CombatManager and
            // copies its Stage1 into CombatManager.
            Assert.Equal(forest.Data, ZonesManager.Instance.CurrentZone);
            Assert.Equal(forest.Data, CombatManager.Instance.Zone);
            Assert.Equal(forest.Data.Stage1, CombatManager.Instance.Stage1);
            // The zone's tooltip shows its heroes.
            Assert.Equal(forest.Data.Heroes.Select(hero => hero.Sprite),
                Object.FindFirstObjectByType<ZoneTooltip>().GetComponentsInChildren<HeroPedestal>().Select(pedestal => pedestal.GetComponentInChildren<Image>().sprite));
            // The confirm button becomes usable once a zone is selected; a second click on the
            // same zone then moves on to "Shop Rework First".
            Assert.True(ZoneConfirm.interactable);
            Click(forest);
            RunToScene("Shop Rework First");
            Assert.Equal(ZoneId.Forest, MapGlobalInfo.zone);
            RanClean();
        }

        /// <summary>
        /// Row 0 takes the reset button, so Campaign then shows the difficulty screen in "Menu";
        /// row 1 keeps the run, so Campaign continues into "Shop Rework".
        /// </summary>
        [Theory]
        [InlineData(0, true, "Menu")]
        [InlineData(1, false, "Shop Rework")]
        public void EscapeInTheShopOffersToResetOrKeepTheRun(int choice, bool reset, string sceneOnContinue)
        {
            StartRun("archer");
            GoToMap();
            PlayRoom(Enterable.First());

            // The shop's cancel action is held for four frames and then released; the warning
            // dialog must be showing afterward.
            InputManager.PlayerControls.ShopActions.Cancel.Press();
            Engine.RunFrames(4);
            InputManager.PlayerControls.ShopActions.Cancel.Release();
            Assert.True(WarningManager.Instance.IsShowing());
            // The dialog's button list is private and read through Inspector; choice indexes into
            // it.
            var buttons = (List<Button>)Inspector.Get(WarningManager.Instance, "buttons");
            Click(buttons[choice]);
            RunToScene("Menu");

            Assert.Equal(reset, RunStateManager.RunReset);
            Click(ModeButtons["Campaign"]);
            Engine.RunFrames(10);
            Assert.Equal(sceneOnContinue, ActiveScene);
            // The && test yields false when the Difficulty object does not exist.
            Assert.Equal(reset, Difficulty && Difficulty.IsScreenOpened());
            RanClean();
        }

        [Fact]
        public void TheMapIsGeneratedShownSavedAndEnteredNodeByNode()
        {
            StartRun("archer");
            GoToMap();

            // The one node on layer 6 is the shop at the top; layers run from 1 to 6, and only
            // layer 1 can be entered.
            MapNode start = Nodes.Single(n => n.Layer == 6);
            Assert.Equal(NodeTypes.Shop, start.Type);
            Assert.Equal(Enumerable.Range(1, 6), Nodes.Select(n => n.Layer).Distinct().OrderBy(l => l));
            Assert.All(Enterable, n => Assert.Equal(1, n.Layer));
            // One line object is drawn per connection, so the line container's child count equals
            // the sum of all connection counts.
            Assert.Equal(Nodes.Sum(n => n.MapNodeData.Connections.Count), ((GameObject)Inspector.Get(Map, "lineContainer")).transform.childCount);
            // The saved "mapStructure" array has one entry per node on screen.
            JArray saved = (JArray)WickedSaveManager.GetGameModeData("MapProgress")["mapStructure"];
            Assert.Equal(Nodes.Count, saved.Count);

            MapNode node = Enterable.First();
            // Clicking a node only selects it; the scene stays "Map" until the continue button is
            // pressed.
            Click(node);
            Assert.Same(node, MapNode.CurrentSelected);
            Assert.Equal("Map", ActiveScene);
            Click((Button)Inspector.Get(Map, "continueButton"));
            RunToScene(CombatManager.Instance.CombatNameZone);
            // A first-layer combat runs at Normal1.
            Assert.Equal(CombatDifficulties.Normal1, CombatManager.Instance.Difficulty);

            // Winning the fight and pressing its continue button returns to the shop, where the
            // indicator reads "Level 2/12".
            Click((Button)Inspector.Get(WinFight(), "continueButton"));
            RunToScene("Shop Rework");
            Assert.Equal("Level 2/12", Object.FindFirstObjectByType<LevelIndicator>().GetComponentInChildren<TMPro.TMP_Text>().text);
            GoToMap();
            // The layer stays 1, the one just played; the played node is marked visited, and every
            // enterable node is one of its connections.
            Assert.Equal(1, MapGlobalInfo.actualLayer);
            Assert.Contains(Nodes, n => n.ID == node.ID && n.Visited);
            Assert.NotEmpty(Enterable);
            Assert.All(Enterable, n => Assert.Contains(n.ID, node.MapNodeData.Connections));
            RanClean();
        }

        [Fact]
        public void AMysteryNodeOffersOptionsByTagAndPaysTheChosenOne()
        {
            // The interaction list is cut down to "Well", so the mystery node can only draw that
            // interaction.
            var well = (List<InteractionNodeDataRework>)Inspector.Get(InteractionNodeData.Instance, "nodeDataRework");
            well.RemoveAll(n => n.NodeName != "Well");
            StartRun("archer");
            GoToMap();
            MapNode mystery = PlayTo(NodeTypes.Mystery);
            int gold = ShopData.Instance.Gold;

            Enter(mystery);
            RunToScene("InteractionNode");
            // The room's options list has five slots; unused slots are empty strings.
            var options = (List<string>)Inspector.Get(Room, "nodeOptions");
            Assert.Equal("Well", (string)Inspector.Get(Room, "nodeName"));
            // The king answers to "if-king"; the archer in front to "if-tough" before "if-front", the later trigger first.
            Assert.Equal(new[] { "Throw a coin in.", "Drink from the bucket.", "", "", "" }, options);
            // Option 0 pays 10 gold and leaves the run on the mystery node's layer.
            ChooseOption(0);

            Assert.Equal(gold + 10, ShopData.Instance.Gold);
            Assert.Equal(mystery.Layer, MapGlobalInfo.actualLayer);
            Click(Leave);
            RunToScene("Shop Rework");
            RanClean();
        }
    }
}
