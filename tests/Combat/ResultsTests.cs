/*
 * Drives whole fights to the results screen through the CombatTest harness and checks what each
 * ending does: gold and a synergy token for a win, the run starting over after the king dies, zone
 * completion after a boss, and the Dreek round score. Each test builds or picks a stage, sets the
 * party, starts the fight, then steps the engine with frame-capped RunUntil waits before
 * asserting. Title and Continue read the screen's private fields by name through Inspector. Every
 * test ends by requiring that no exception was logged.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Combat
{
    public class ResultsTests : CombatTest
    {
        /// <summary>
        /// The field is looked up by the string "mainText", so renaming it in
        /// EndCombatHudController breaks these tests when they run, not when they compile.
        /// </summary>
        private static string Title(EndCombatHudController screen) => ((TMP_Text)Inspector.Get(screen, "mainText")).text;

        private static Button Continue(EndCombatHudController screen) => (Button)Inspector.Get(screen, "continueButton");

        // The boot's own first stage of its first zone, its creeps and heroes as the boot holds them: a hero at the
        // king's side wins it, the king alone, who has no attack, falls.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheBootsOwnStageIsWonWithAHeroAndLostByTheKingAlone(bool withHero)
        {
            // No Stage call comes first, so the fight uses the zone's stage data as loaded.
            EnterZone();
            // With withHero false, Take(0) leaves no heroes, so the king fights alone.
            SetParty(100, Game.Assets.DefaultHeroes.Take(withHero ? 1 : 0).ToArray());

            StartFight(CombatDifficulties.Normal1);
            // The king's unit wears his skin, which the pause menu's party panel shows.
            Assert.True(Engine.RunUntil(() => KingController.Instance, 600));
            // The sprite is read one step after the king first appears.
            Engine.Step();
            // The ?. makes a missing sprite compare as null and fail the assertion instead of
            // throwing.
            Assert.Equal("king skin 0", KingController.Instance.GetComponent<GraphicsContainer>().BodySpriteRenderer.sprite?.name);
            Assert.True(Engine.RunUntil(() => ResultsScreen, 3600));
            // Won with the king standing, or lost by his death.
            Assert.Equal(withHero, (bool)KingController.Instance);
            Assert.Empty(Exceptions);
        }

        // Job 53: the boot's Dreek stages mix the two gods' followers; a won fight scores the round for the god whose
        // followers fell most, here the red god's two minions against the blue god's one tank.
        [Fact]
        public void AWonDreekFightScoresTheRoundForTheGodWhoseFollowersFellMost()
        {
            // The zone is set directly rather than through EnterZone, and no Stage is given, so
            // the Dreek zone's own stages are used.
            ZonesManager.Instance.SetCurrentZone(ZoneId.Dreek);
            SetParty(100, Game.Assets.DefaultHeroes.Take(2).ToArray());
            // The hook adds DreekGodScore to the built scene. The tuple below checks one round for
            // red, none for blue, and lastTrophyTo at 0, all at once.
            OnSceneBuilt = scene => new GameObject("Dreek Gods").AddComponent<DreekGodScore>();

            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => ResultsScreen, 3600));
            Assert.Equal((1, 0, 0), (DreekProgressController.RedScore, DreekProgressController.BlueScore, ProgressManager.Instance.lastTrophyTo));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AWonFightPaysGoldAndTheMvpTokenThenContinuesToTheShop()
        {
            Enemy(Goblin(5), "goblin");
            // Line one declares cluster a as two goblins. The three rows after it form a 3-column
            // grid, and a marks the middle cell of the top row.
            Stage(Zone.Stage1, 0, new[] { Wave("a: 2 goblin\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            HeroDataRework champ = Hero("champ", Fighter());
            SetParty(1000, champ);
            // Gold is read after SetParty, so the assertion below measures only what the fight
            // pays: 7 gold.
            int gold = ShopData.Instance.Gold;
            // Registers the English phrase so the title resolves to "Victory!".
            Lean.Localization.LeanLocalization.AddPhrase("EN", "Victory", "Victory!");

            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => ResultsScreen, 1800));

            EndCombatHudController screen = ResultsScreen;
            Assert.Equal("Victory!", Title(screen));
            Assert.Equal(gold + 7, ShopData.Instance.Gold);
            // Champ is the only hero, so exactly one token type may have a nonzero count, and it
            // must be one of champ's synergies.
            var (synergy, count) = Assert.Single(ShopData.Instance.GetTokens().Where(t => t.count > 0));
            Assert.Contains(synergy, champ.HeroSynergies);
            Assert.Equal(1, count);
            Click(Continue(screen));
            Assert.True(Engine.RunUntil(() => ActiveScene == "Shop Rework", 600));
            Assert.Empty(Exceptions);
        }
    
        [Fact]
        public void TheKingsDeathLosesTheFightAndEndsTheRun()
        {
            Enemy(Goblin(1000, 10), "goblin");
            Stage(Zone.Stage1, 0, new[] { Wave("a: 1 goblin\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            SetParty(5, Hero("champ", Unit("Squire", 5, "hero")));
            RunStateManager.SetRunReset(false);
            // Slot 4 holds the king. It is kept by reference so NotSame can show that the reset
            // put a new king there.
            HeroDataRework runKing = PartyData.Instance.GetHeroInPosition(4);
            int gold = ShopData.Instance.Gold;

            StartFight(CombatDifficulties.Normal1);
            Assert.True(Engine.RunUntil(() => ResultsScreen, 1800));
            Assert.False(KingController.Instance);
            // A lost fight leaves gold unchanged.
            Assert.Equal(gold, ShopData.Instance.Gold);
            Assert.False(CombatManager.Instance.CombatVictory);

            Click(Continue(ResultsScreen));
            // After a loss, Continue leads to the "VictoryScreen" scene, the same scene a boss win
            // reaches.
            Assert.True(Engine.RunUntil(() => ActiveScene == "VictoryScreen", 600));
            // The run starts over: a new king and no heroes.
            Assert.NotSame(runKing, PartyData.Instance.GetHeroInPosition(4));
            Assert.Null(PartyData.Instance.GetHeroInPosition(0));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void BeatingTheBossCompletesTheZoneAndEndsTheRunInVictory()
        {
            Enemy(Goblin(5), "goblin");
            // The boss waves go in the fifth argument, with an empty third-argument list and null
            // for the fourth.
            Stage(Zone.StageBoss, 0, new TextAsset[0], null, new[] { Wave("a: 1 goblin\n-/a/-\n-/-/-\n-/-/-") });
            EnterZone();
            SetParty(1000, Hero("champ", Fighter()));
            int xp = AccountManager.GetCurrentXP();

            // The boss spawn is loaded and GoToCombat is called directly, instead of StartFight,
            // which takes a difficulty.
            CombatManager.Instance.LoadBossSpawn();
            GoToCombat();
            Assert.True(Engine.RunUntil(() => ResultsScreen, 1800));
            Assert.True(CombatManager.Instance.CombatVictory);
            // The second condition covers a level-up, after which the current XP can be lower than
            // before.
            Assert.True(AccountManager.GetCurrentXP() > xp || AccountManager.GetLevel() > 1);
            Assert.Equal(1, ZonesManager.GetHeroCrowns("champ")[0].Quantity);

            Click(Continue(ResultsScreen));
            Assert.True(Engine.RunUntil(() => ActiveScene == "VictoryScreen", 600));
            Assert.Equal(ZoneStates.Beaten, ZonesManager.Instance.GetZoneStatus(Zone));
            // Beating the zone unlocks the first of its locked zones.
            Assert.Equal(ZoneStates.Unlocked, ZonesManager.Instance.GetZoneStatus(Zone.LockedZones[0]));
            Assert.Empty(Exceptions);
        }
    }
}
