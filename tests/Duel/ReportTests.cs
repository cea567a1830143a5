/*
 * Reports a duel opponent through a report button, then checks the result across a restart. A
 * bracket seeded with one rival is downloaded and a winning turn lets LoadOpponent pick that
 * rival. OpponentCard then builds a name display to read what the player sees. The run is saved
 * before the restart so the block list carries over. With the server's report limit at one, the
 * next bracket carries the name hidden.
 */
using System.Linq;
using Lean.Localization;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Duel
{
    public class ReportTests : DuelTest
    {
        private const string Rude = "76561198000000002";

        // Job 60: the report button blocks the opponent's nickname here at once and for good (their card shows the
        // banned-name text from the next load on), reports it once, and the server hides the name from the brackets
        // it hands out once enough players reported it.
        [Fact]
        public void ReportingAnOpponentHidesTheirNameHereAndOnTheServer()
        {
            Play(new DuelServerSettings { ReportLimit = 1, Seed = Seed(Rival(Rude, "Rude", "Bronze", 1, "archer", "imp")) });
            WaitForBracket();
            EnterDuels();
            DuelProgressManager.Instance.TurnVictory();
            DuelPartyData.Instance.LoadOpponent();
            TMP_Text shown = OpponentCard();
            Assert.Equal("Rude", shown.text);

            var report = new GameObject("Report").AddComponent<Button>();
            // A persistent listener is stored in the button's serialized onClick, so a click
            // reaches ReportNick the way an inspector-wired button would.
            UnityEventTools.AddPersistentListener(report.onClick, report.gameObject.AddComponent<ReportNickname>().ReportNick);
            Click(report);
            // The second click checks that the nickname is blocked and reported only once: the
            // blocked list still holds the ID a single time.
            Click(report);
            Assert.Equal(new[] { Rude }, DuelServerComs.BlockedPlayers);
            Until(() => Log.Any(l => l.Contains("\"statusCode\": 200")));
            // A card already loaded before the report keeps the old name; only a card loaded
            // afterwards shows the banned-name text.
            Assert.Equal("Rude", shown.text);

            WickedSaveManager.Instance.SaveAll();
            Restart();
            // Giving the banned-name phrase a known English text makes the hidden card comparable
            // below.
            LeanLocalization.AddPhrase("EN", "DuelBannedName", "(name hidden)");
            WaitForBracket();
            EnterDuels();
            DuelProgressManager.Instance.TurnVictory();
            DuelPartyData.Instance.LoadOpponent();
            Assert.Equal("Unnamed", DuelPartyData.Instance.EnemyCard.PlayerName);
            Assert.Equal("(name hidden)", OpponentCard().text);
            AssertRanClean();
        }

        private static TMP_Text OpponentCard()
        {
            var card = new GameObject("Opponent");
            // The card is built inactive and switched on only after every display field is set, so
            // the display starts with them filled.
            card.SetActive(false);
            var name = Boot.Ui<TextMeshProUGUI>(card, "Name");
            card.AddComponent<DuelPlayerDisplay>().Set("isOpponent", true).Set("playerIcon", Boot.Ui<Image>(card, "Icon"))
                .Set("playerIconRaw", Boot.Ui<RawImage>(card, "Face")).Set("playerBorder", Boot.Ui<Image>(card, "Border")).Set("playerName", name);
            card.SetActive(true);
            Engine.Step();
            return name;
        }
    }
}
