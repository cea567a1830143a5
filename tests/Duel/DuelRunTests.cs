using System.Linq;
using TMPro;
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
            Play(new DuelServerSettings { Variant = 1, Seed = Seed(Rival("76561198000000002", "Rival", "Bronze", 1, "archer", "imp", "wizard")) });
            WaitForBracket();
            EnterDuels();
            Recruit("archer", 0);
            DuelProgressManager.Instance.TurnVictory();
            DuelHero("imp");

            LevelLoader.Instance.GoToScene("Duel Combat");
            Until(() => ActiveScene == "Duel Combat");
            Assert.Single(DuelDatabase.GetPlayerCurrentRun().Turns);
            Assert.Equal("archer", DuelDatabase.GetPlayerCurrentRun().Turns[0].Front.ID);
            Assert.Equal("Variant Object 1(Clone)", Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("Variant Object")).name);
            Engine.RunSeconds(2.9f);
            Assert.Null(DuelSpawnerHub.GetDuelSpawner(true).GetSpawnedHeroAtPosition(0));
            Engine.RunSeconds(0.2f);
            EntityController mine = DuelSpawnerHub.GetDuelSpawner(true).GetSpawnedHeroAtPosition(0);
            Assert.True(mine != null, string.Join("\n", Log.TakeLast(40)));
            EntityController theirs = DuelSpawnerHub.GetDuelSpawner(false).GetSpawnedHeroAtPosition(0);
            Assert.True(theirs != null, string.Join("\n", Log.TakeLast(40)));
            Assert.Equal(("archer (Duel)(Clone)", 1), (mine.name, mine.Team));
            Assert.Equal(("imp (Duel)(Clone)", 2), (theirs.name, theirs.Team));
            Assert.Equal(4, DuelSpawnerHub.GetDuelSpawner(true).GetRegisteredEntities().Count + DuelSpawnerHub.GetDuelSpawner(false).GetRegisteredEntities().Count + 2);

            int gold = ShopData.Instance.Gold;
            CombatSpawner.Instance.DuelWin();
            Assert.Equal(3, DuelProgressManager.CurrentTurn);
            Assert.True(ShopData.Instance.Gold > gold);
            Assert.Empty(DuelHistoryManager.GetFullRunHistory());
            AssertRanClean();
        }
    }
}
