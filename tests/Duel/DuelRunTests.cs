using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Duel
{
    public class DuelRunTests : DuelTest
    {
        // Job 55: a duel fight after the first turn: the hub records the party for the run, draws this turn's party
        // of an opponent from the bracket, counts down, shows the week's variant and spawns both parties; the won
        // fight pays and moves the run to the next turn.
        [Fact]
        public void AFightSpawnsBothPartiesAndAWinMovesTheRunOn()
        {
            FightSecondTurn(1, Rival("76561198000000002", "Rival", "Bronze", 1, "archer", "imp", "wizard"), "archer");
            Assert.Single(DuelDatabase.GetPlayerCurrentRun().Turns);
            Assert.Equal("archer", DuelDatabase.GetPlayerCurrentRun().Turns[0].Front.ID);
            Assert.Equal("Variant Object hothands(Clone)", Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("Variant Object")).name);
            Engine.RunSeconds(2.9f);
            Assert.Null(DuelSpawnerHub.GetDuelSpawner(true).GetSpawnedHeroAtPosition(0));
            Engine.RunSeconds(0.2f);
            EntityController mine = DuelSpawnerHub.GetDuelSpawner(true).GetSpawnedHeroAtPosition(0);
            EntityController theirs = DuelSpawnerHub.GetDuelSpawner(false).GetSpawnedHeroAtPosition(0);
            Assert.Equal(("archer (Duel)(Clone)", 1), (mine.name, mine.Team));
            Assert.Equal(("imp (Duel)(Clone)", 2), (theirs.name, theirs.Team));
            Assert.Equal((1, 1), (DuelSpawnerHub.GetDuelSpawner(true).GetRegisteredEntities().Count, DuelSpawnerHub.GetDuelSpawner(false).GetRegisteredEntities().Count));

            int gold = ShopData.Instance.Gold;
            CombatSpawner.Instance.DuelWin();
            Assert.Equal(3, DuelProgressManager.CurrentTurn);
            Assert.True(ShopData.Instance.Gold > gold);
            Assert.Empty(DuelHistoryManager.GetFullRunHistory());
            AssertRanClean();
        }

        // Job 55, the week's variant changes the round: under protagonist (the server's variant 0) the variant object
        // gives each unit the round spawns its modifier, whose haste counts the other heroes in the arena, twice those
        // within two units. The front heroes spawn three units apart, then close in to fight.
        [Fact]
        public void UnderTheProtagonistVariantEachUnitIsHastenedByTheHeroesAroundIt()
        {
            FightSecondTurn(0, Rival("76561198000000002", "Rival", "Bronze", 1, "archer", "imp"), "archer");
            Engine.RunSeconds(3.3f);
            EntityController mine = DuelSpawnerHub.GetDuelSpawner(true).GetSpawnedHeroAtPosition(0);
            EntityController theirs = DuelSpawnerHub.GetDuelSpawner(false).GetSpawnedHeroAtPosition(0);
            float Haste(EntityController unit) => unit.GetComponent<AttributeController>().GetAttribute("cdr").Mult;
            Assert.Equal((10f, 10f), (Haste(mine), Haste(theirs)));
            Engine.RunSeconds(1f);
            Assert.True(Vector2.Distance(mine.transform.position, theirs.transform.position) < 2);
            Assert.Equal((20f, 20f), (Haste(mine), Haste(theirs)));
            AssertRanClean();
        }

        // Job 55 under deep (the server's variant 3): a blow heals one unit of the other side by a quarter of it, so a
        // round of four heroes against four ends by itself.
        [Fact]
        public void UnderTheDeepVariantABlowHealsItsSideByAQuarterAndTheRoundEnds()
        {
            string[] heroes = { "archer", "imp", "wizard", "champ" };
            JObject rival = Rival("76561198000000002", "Rival", "Bronze", 1, "archer", "archer");
            foreach (var (slot, id) in new[] { "left", "back", "right" }.Zip(heroes.Skip(1)))
            {
                rival["runs"][0]["turns"][1][slot] = new JObject { ["id"] = id, ["level"] = 2, ["xp"] = 0, ["items"] = new JArray() };
            }
            FightSecondTurn(3, rival, heroes);
            Engine.RunSeconds(3.1f);
            List<Health> mine = DuelSpawnerHub.GetDuelSpawner(true).GetRegisteredEntities(), theirs = DuelSpawnerHub.GetDuelSpawner(false).GetRegisteredEntities();
            Assert.Equal((4, 4), (mine.Count, theirs.Count));
            // The fight held still while each of their units takes a blow, then one of mine does.
            Time.timeScale = 0;
            theirs.ForEach(h => h.TakeDamage(new DamagePayload(40, mine[0].GetComponent<EntityController>())));
            Engine.Step();
            float hurt = mine[0].GetCurrent(), healthy = theirs.Sum(h => h.GetCurrent());
            mine[0].TakeDamage(new DamagePayload(40, theirs[0].GetComponent<EntityController>()));
            Assert.Equal((hurt - mine[0].GetCurrent()) / 4, theirs.Sum(h => h.GetCurrent()) - healthy, 3);

            Time.timeScale = 1;
            Assert.True(Engine.RunUntil(() => DuelProgressManager.CurrentLives == 1 || DuelProgressManager.CurrentTurn == 3, 60 * 120));
            AssertRanClean();
        }

        // Two lives and ten turns: a lost fight costs a life and the run goes on; the second loss ends the run, which
        // is recorded in the history and the runs to upload; the tenth fight ends the run either way, a win there
        // winning it. The first turn is fought against two of the arena zone's minion creeps.
        [Fact]
        public void TwoLostFightsOrTheTenthFightEndTheRun()
        {
            Play(new DuelServerSettings { Seed = Seed(Rival("76561198000000002", "Rival", "Bronze", 1, Enumerable.Repeat("imp", 10).ToArray())) });
            WaitForBracket();
            EnterDuels();
            Recruit("archer", 0);
            Fight(false);
            Assert.Equal(new[] { "Forest mn(Clone)", "Forest mn(Clone)" }, DuelSpawnerHub.GetDuelSpawner(false).GetRegisteredEntities().Select(h => h.name));
            Assert.Equal((2, 1), (DuelProgressManager.CurrentTurn, DuelProgressManager.CurrentLives));
            Assert.Empty(DuelHistoryManager.GetFullRunHistory());

            Fight(false);
            Assert.Equal((1, 2), (DuelProgressManager.CurrentTurn, DuelProgressManager.CurrentLives));
            Assert.Equal(new[] { (2, false) }, DuelHistoryManager.GetFullRunHistory().Select(m => (m.Round, m.Victory)));
            Assert.Equal(new[] { false }, DuelDatabase.GetPlayerRuns().Select(r => r.Victory));

            foreach (bool win in new[] { false, true })
            {
                for (int turn = 1; turn < DuelProgressManager.MaxTurns; turn++)
                {
                    DuelProgressManager.Instance.TurnVictory();
                }
                Fight(win);
                Assert.Equal((1, 2), (DuelProgressManager.CurrentTurn, DuelProgressManager.CurrentLives));
            }
            Assert.Equal(new[] { (10, true), (10, false), (2, false) }, DuelHistoryManager.GetFullRunHistory().Select(m => (m.Round, m.Victory)));
            Assert.Equal(50, DuelRankManager.CurrentPoints);
            AssertRanClean();
        }

        /// <summary>
        /// Plays under the server's variant against the rival, the heroes in the party's slots in order, up to the second
        /// turn's fight.
        /// </summary>
        private void FightSecondTurn(int variant, JObject rival, params string[] heroes)
        {
            Play(new DuelServerSettings { Variant = variant, Seed = Seed(rival) });
            WaitForBracket();
            EnterDuels();
            for (int slot = 0; slot < heroes.Length; slot++)
            {
                Recruit(heroes[slot], slot);
            }
            DuelProgressManager.Instance.TurnVictory();
            GoToFight();
        }

        private void Fight(bool win)
        {
            GoToFight();
            Engine.RunSeconds(3.1f);
            if (win)
            {
                CombatSpawner.Instance.DuelWin();
            }
            else
            {
                CombatSpawner.Instance.DuelLose();
            }
        }
    }
}
