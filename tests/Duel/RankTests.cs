using System.Linq;
using Xunit;

namespace Tests.Duel
{
    public class RankTests : DuelTest
    {
        private const string Me = "76561198000000001";

        // Job 57: won runs climb the five brackets of Bronze, Silver and Gold; the win that leaves Gold asks the server
        // for Ranked with the recent victories, and the login before it brings the trophies counted from the runs sent.
        // A new season on the server makes the next start log in again, and a Ranked player who won stays Ranked.
        [Fact]
        public void WinsClimbToRankedWhichLastsIntoTheNextSeason()
        {
            Play(new DuelServerSettings { RankedEnterWins = 5 });
            EnterDuels();
            bool answered = false;
            DuelRankManager.OnRankedValidationReturn += () => answered = true;
            int wins = 1;
            while (!WinRun())
            {
                wins++;
            }
            Assert.Equal(16, wins);
            Until(() => answered);
            Assert.Equal(DuelRanks.Ranked, DuelRankManager.CurrentRank);
            Assert.All(new[] { DuelServerComs.TrophyBronze, DuelServerComs.TrophySilver, DuelServerComs.TrophyGold }, t => Assert.True(t > 0));
            Assert.Contains(DuelLeaderboardManager.Instance.GetFullLeaderboard(), p => p.ID == Me);

            Server.NextSeason();
            Restart();
            Until(() => DuelServerComs.CurrentSeason == 2 && State == DuelServerComs.ConnectionState.Connected);
            Assert.Equal((DuelRanks.Ranked, 2), (DuelRankManager.CurrentRank, DuelRankManager.LastPlayedSeason));
            Until(() => DuelLeaderboardManager.playerLastWeekTop3.Any());
            Assert.Equal(Me, DuelLeaderboardManager.playerLastWeekTop3[0].ID);
            AssertRanClean();
        }

        // Too few recent victories: the server refuses, the player goes back to the top of Gold, and further wins
        // bring nothing until a season change, a restart included.
        [Fact]
        public void ARefusedRankedEntryLeavesThePlayerStuckAtTheTopOfGold()
        {
            Play(new DuelServerSettings { RankedEnterWins = 6 });
            EnterDuels();
            while (!WinRun())
            {
            }
            Until(() => DuelRankManager.CurrentRank == DuelRanks.Gold);
            Assert.StartsWith("403", WarningText);
            Assert.False(WinRun());
            Assert.Equal((DuelRanks.Gold, 1, 99), (DuelRankManager.CurrentRank, DuelRankManager.CurrentBracket, DuelRankManager.CurrentPoints));

            Restart();
            EnterDuels();
            Assert.False(WinRun());
            Assert.Equal((DuelRanks.Gold, 1, 99), (DuelRankManager.CurrentRank, DuelRankManager.CurrentBracket, DuelRankManager.CurrentPoints));
            AssertRanClean();
        }

        // A season change: a trophy of the rank when the season was played, and a bracket lost per season passed
        // (here two, from Silver IV down to Bronze I).
        [Fact]
        public void MissedSeasonsCostBracketsAndAPlayedSeasonATrophy()
        {
            Play();
            EnterDuels();
            for (int i = 0; i < 7; i++)
            {
                WinRun();
            }
            Assert.Equal((DuelRanks.Silver, 4), (DuelRankManager.CurrentRank, DuelRankManager.CurrentBracket));
            WickedSaveManager.Instance.SaveAll();

            Server.NextSeason();
            Server.NextSeason();
            Restart();
            Until(() => DuelRankManager.LastPlayedSeason == 3);
            Assert.Equal((DuelRanks.Bronze, 1, 0), (DuelRankManager.CurrentRank, DuelRankManager.CurrentBracket, DuelRankManager.CurrentPoints));
            Assert.Equal(1, DuelRankManager.Trophies[DuelRanks.Silver]);
            AssertRanClean();
        }

        // Seasons missed past a whole rank go on down the next one: Gold I, eleven seasons later, is Bronze II.
        [Fact]
        public void MissedSeasonsGoOnDownPastAWholeRank()
        {
            Play();
            EnterDuels();
            DuelRankManager.Instance.DebugRankGold();
            WickedSaveManager.Instance.SaveAll();

            for (int i = 0; i < 11; i++)
            {
                Server.NextSeason();
            }
            Restart();
            Until(() => DuelRankManager.LastPlayedSeason == 12);
            Assert.Equal((DuelRanks.Bronze, 2), (DuelRankManager.CurrentRank, DuelRankManager.CurrentBracket));
        }
    }
}
