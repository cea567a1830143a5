/*
 * Plays whole runs through RunTest's player-step helpers and checks what a run leaves behind. The
 * campaign test goes through both acts, quits and resumes before the boss, beats it, and checks
 * the zone states, crown, map reset, party and victory text. The second test beats the boss with
 * Dreek already complete, takes the loop button and confirms the warning to go on in Endless.
 * KingOnlyRunTests plays the JKJK mode without buying a hero: an item in the bag reaches the king,
 * and the boss win unlocks the king's skin 2.
 */
using System.Collections.Generic;
using System.Linq;
using BRAVETOR.Levels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Run
{
    /// <summary>
    /// A whole run from the menu to the victory screen, and the two ways a run goes on past its boss (jobs 19 and 20).
    /// </summary>
    public class RunEndTests : RunTest
    {
        [Fact]
        public void ACampaignRunGoesFromTheMenuThroughBothActsToTheVictoryScreen()
        {
            Lean.Localization.LeanLocalization.AddPhrase("EN", "BossVictory", "The boss falls");
            StartRun("archer");
            GoToMap();
            MapNode shop = PlayTo(NodeTypes.Shop);
            // The first act's shop sits on layer 6.
            Assert.Equal((6, 1), (shop.Layer, MapGlobalInfo.actualAct));
            PlayRoom(shop);
            // Playing that shop room moves the run to act 2, still at layer 6.
            Assert.Equal((6, 2), (MapGlobalInfo.actualLayer, MapGlobalInfo.actualAct));
            GoToMap();
            // In act 2 the boss is the only node on layer 12, and only layer-7 nodes can be
            // entered from the shop.
            Assert.Equal(NodeTypes.Boss, Nodes.Single(n => n.Layer == 12).Type);
            Assert.All(Enterable, n => Assert.Equal(7, n.Layer));
            PlayTo(NodeTypes.Boss);

            // The run is saved between scenes: quit before the boss, start again and continue.
            Restart();
            // Campaign now resumes the saved run straight into the shop, skipping the difficulty
            // and zone screens.
            Click(ModeButtons["Campaign"]);
            RunToScene("Shop Rework");
            // The saved position is layer 11 of act 2, one step before the boss, which the level
            // indicator names "Boss".
            Assert.Equal((11, 2), (MapGlobalInfo.actualLayer, MapGlobalInfo.actualAct));
            Assert.Equal("Boss", Object.FindFirstObjectByType<LevelIndicator>().GetComponentInChildren<TMP_Text>().text);
            GoToMap();
            Enter(Enterable.Single());
            RunToScene("Combat");
            Assert.True(CombatManager.Instance.BossFight);
            var screen = WinFight();
            // With Dreek not beaten, the end screen hides the loop button.
            Assert.False(((Button)Inspector.Get(screen, "loopButton")).gameObject.activeSelf);
            Click((Button)Inspector.Get(screen, "continueButton"));
            RunToScene("VictoryScreen");

            Assert.Equal(ZoneStates.Beaten, ZonesManager.Instance.GetZoneStatus(ZoneId.Forest));
            Assert.Equal(ZoneStates.Unlocked, ZonesManager.Instance.GetZoneStatus(ZoneId.Frost));
            // The first crown entry for the archer counts this one win.
            Assert.Equal(1, ZonesManager.GetHeroCrowns("archer")[0].Quantity);
            // The map position resets to layer 0 of act 1.
            Assert.Equal((0, 1), (MapGlobalInfo.actualLayer, MapGlobalInfo.actualAct));
            // Only slot 4 keeps a hero, the king; the other four slots are emptied.
            Assert.Equal(new string[] { null, null, null, null, "king" }, PartyData.Instance.HeroesRework.Select(h => h ? h.ID : null));
            Assert.Equal("The boss falls", ((TMP_Text)Inspector.Get(Victory, "title")).text);
            Click((Button)Inspector.Get(Victory, "continueButton"));
            RunToScene("Menu");
            Assert.False(CanContinueController.CanContinue);
            // The run was reset: Campaign starts a new one, through the difficulty and zone screens.
            NewRun("Campaign");
            RanClean();
        }

        [Fact]
        public void BeatingTheBossOnceDreekIsBeatenLoopsTheRunIntoEndless()
        {
            // Completing Dreek beforehand is what makes the boss's end screen show the loop
            // button.
            ZonesManager.Instance.CompleteZone(ZonesManager.Instance.GetZone(ZoneId.Dreek));
            StartRun("archer");
            GoToMap();
            Enter(PlayTo(NodeTypes.Boss));
            RunToScene("Combat");
            var loop = (Button)Inspector.Get(WinFight(), "loopButton");
            Assert.True(loop.gameObject.activeSelf);

            Click(loop);
            Assert.True(WarningManager.Instance.IsShowing());
            // Button 1 of the warning is the one that proceeds, since the scene then moves on to
            // the shop.
            Click(((List<Button>)Inspector.Get(WarningManager.Instance, "buttons"))[1]);
            RunToScene("Shop Rework");

            Assert.Equal("Endless", WickedSaveManager.CurrentGameMode);
            // The run goes to loop 1 and resumes at layer 6 of act 2, in the next zone, Frost.
            Assert.Equal((1, 6, 2), (MapGlobalInfo.currentLoop, MapGlobalInfo.actualLayer, MapGlobalInfo.actualAct));
            Assert.Equal(ZoneId.Frost, ZonesManager.Instance.CurrentZone.zoneId);
            Assert.Equal("Combat Frost", CombatManager.Instance.CombatNameZone);
            Assert.Equal("archer", PartyData.Instance.HeroesRework[0].ID);
            // The campaign's save data is flagged as reset, while the run itself continues as
            // Endless.
            Assert.True((bool)WickedSaveManager.GetGameModeData("RunStateManager", "Campaign")["RunReset"]);
            GoToMap();
            Assert.Equal(NodeTypes.Boss, Nodes.Single(n => n.Layer == 12).Type);
            Assert.All(Enterable, n => Assert.Equal(7, n.Layer));
            RanClean();
        }
    }

    public class KingOnlyRunTests : RunTest
    {
        [Fact]
        public void AKingOnlyRunNeedsNoHeroGivesTheKingTheBagAndWinsItsSkin()
        {
            NewRun("JKJK");
            PickZone(ZoneId.Forest);
            // In this mode the shop's play button is enabled although no hero was bought.
            Assert.True(PlayEnabler.heroBuyed);
            Assert.True(Play.interactable);
            // The ring is built on the inactive prefab holder and only a copy goes into the bag,
            // so the template never runs.
            var ring = Boot.Child(Prefabs.gameObject, "Ring").AddComponent<ItemData>();
            ring.itemEffects.Add(new ItemAux { Attribute = new AttKeyValue { Key = "damage", Value = new AttributeValue(5) } });
            BagData.Instance.SendItemToBag(Object.Instantiate(ring, BagData.Instance.ItemHolder));

            GoToMap();
            Enter(Enterable.First());
            RunToScene("Combat");
            var king = KingController.Instance.GetComponent<EntityController>();
            // The king holds all four position tags, which BuyHero gives a hero one per slot.
            Assert.Subset(king.Tags.ToHashSet(), new HashSet<string> { "front", "left", "back", "right" });
            // Damage 5 comes from the ring's effect applied through the bag.
            Assert.Equal(5, king.GetComponent<AttributeController>().GetAttribute("damage").Value);
            Click((Button)Inspector.Get(WinFight(), "continueButton"));
            RunToScene("Shop Rework");

            GoToMap();
            Enter(PlayTo(NodeTypes.Boss));
            RunToScene("Combat");
            WinFight();
            Assert.True(SkinManager.IsSkinUnlocked(SkinManager.GetHeroSkin("king", 2)));
            Assert.True(FunStuffProgression.JustKingRunVictory);
            RanClean();
        }
    }
}
