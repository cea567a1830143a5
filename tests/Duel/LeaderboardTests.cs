/*
 * Seeds the server with four ranked rivals and builds the mixed season board and a Steam board
 * while both are inactive. It then signs the terms so that the server board is fetched. Later it
 * moves the server into a new season and waits for the five-minute refresh.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Duel
{
    public class LeaderboardTests : DuelTest
    {
        // Job 58: once the terms are signed the season board comes from the server, best first, into the board UI;
        // every five minutes it is fetched again (here in a new season: an empty board, and last week's top three).
        // Steam's own boards, which nothing uploads to, show no rows.
        [Fact]
        public void TheServerBoardComesBestFirstAndRefreshesEveryFiveMinutes()
        {
            // The seeded won runs are Cid 3, Ann 5, Dee 2 and Bob 4, so best first reads Ann, Bob,
            // Cid, Dee.
            Play(new DuelServerSettings
            {
                Seed = Seed(Rival("76561198000000004", "Cid", "Ranked", 3, "imp"), Rival("76561198000000002", "Ann", "Ranked", 5, "imp"),
                    Rival("76561198000000005", "Dee", "Ranked", 2, "imp"), Rival("76561198000000003", "Bob", "Ranked", 4, "imp")),
            });
            Modes.SelectGameMode("Duel");
            Until(() => ActiveScene == "Duel First");
            // The row and the controllers are wired up while the board is inactive, before any of
            // them wakes.
            var board = new GameObject("Board");
            board.SetActive(false);
            var row = Boot.Child(board, "Row", false);
            Inspector.Deserialize(row.AddComponent<LeaderboardCellMixed>()).Set("playerIcon", Boot.Ui<Image>(row, "Icon"))
                .Set("playerName", Boot.Ui<TextMeshProUGUI>(row, "Name")).Set("playerPoints", Boot.Ui<TextMeshProUGUI>(row, "Points"))
                .Set("playerRank", Boot.Ui<TextMeshProUGUI>(row, "Rank")).Set("playerWins", Boot.Ui<TextMeshProUGUI>(row, "Wins"))
                .Set("rankIcon", Boot.Ui<Image>(row, "Rank Icon"));
            var rows = Boot.Child(board, "Rows");
            Inspector.Deserialize(board.AddComponent<LeaderboardControllerMixed>()).Set("cellBase", row).Set("panel", rows);
            var steamCells = new List<LeaderboardCell> { Boot.Child(board, "Steam 1").AddComponent<LeaderboardCell>(), Boot.Child(board, "Steam 2").AddComponent<LeaderboardCell>() };
            board.AddComponent<LeaderboardController>().Set("leaderboardType", LeaderboardType.Current).Set("cells", steamCells)
                .Set("playerSoloCell", Boot.Child(board, "Steam Me").AddComponent<LeaderboardCell>());
            board.SetActive(true);
            // Signing the terms is what triggers the first fetch of the server board.
            SignTerms();

            Until(() => DuelLeaderboardManager.Instance.GetFullLeaderboard().Count == 4);
            Assert.Equal(new[] { "Ann", "Bob", "Cid", "Dee" }, DuelLeaderboardManager.Instance.GetFullLeaderboard().Select(p => p.PlayerInfo.PlayerName));
            Assert.Equal(new[] { "Ann", "Bob", "Cid", "Dee" }, rows.GetComponentsInChildren<LeaderboardCellMixed>().Select(c => ((TMP_Text)Inspector.Get(c, "playerName")).text));
            Engine.RunFrames(5);
            // A few frames give the Steam board time to hide its cells.
            Assert.All(steamCells, c => Assert.False(c.gameObject.activeSelf));

            Server.NextSeason();
            // After 299 seconds the old board is still held, one second short of the refresh.
            Engine.RunSeconds(299);
            Assert.Equal(4, DuelLeaderboardManager.Instance.GetFullLeaderboard().Count);
            // The refreshed board for the new season is empty. The previous top three, Ann, Bob
            // and Cid, move to last week's list.
            Until(() => DuelLeaderboardManager.Instance.GetFullLeaderboard().Count == 0, 20);
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, DuelLeaderboardManager.playerLastWeekTop3.Select(p => p.PlayerInfo.PlayerName));
            AssertRanClean();
        }
    }
}
