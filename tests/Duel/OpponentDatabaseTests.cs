using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Duel
{
    public class OpponentDatabaseTests : DuelTest
    {
        // Job 56: the start downloads the bracket the server names, the duel draws its opponent's party for the turn
        // from it, and the finished run is stored with that opponent for the next upload.
        [Fact]
        public void TheDownloadedBracketGivesTheOpponentAndTheRunKeepsIt()
        {
            Play(new DuelServerSettings { Seed = Seed(Rival("76561198000000002", "Rival", "Bronze", 1, "archer", "imp", "wizard")) });
            string bracket = Path.Combine(DataPath, "Data", "BracketData_Unranked.king");
            WaitForBracket();
            Assert.False(File.Exists(Path.Combine(DataPath, "Data", "Temp_Unranked.king")));
            Assert.DoesNotContain("Rival", File.ReadAllText(bracket));
            EnterDuels();
            DuelProgressManager.Instance.TurnVictory();

            DuelPartyData.Instance.LoadOpponent();
            Assert.Equal("Rival", DuelPartyData.Instance.EnemyCard.PlayerName);
            Assert.Equal(new[] { "imp", null, null, null }, DuelPartyData.Instance.EnemyHeroes.Select(h => h?.ID));

            DuelDatabase.CompleteRun(false);
            var run = Assert.Single(DuelDatabase.GetPlayerRuns());
            Assert.Equal(("76561198000000002", "imp", false), (run.EnemyID, run.EnemyParty.Front.ID, run.Victory));
            AssertRanClean();
        }
    }
}
