using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Duel
{
    public class EnterDuelTests : DuelTest
    {
        // Job 54: the mode carousel enters duels; the login waits for the terms, then lets the duel screen go on.
        [Fact]
        public void EnteringDuelsWaitsForTheTermsThenConnects()
        {
            Play(new DuelServerSettings { Season = 3, Arena = 2, Variant = 1 });
            Until(() => DuelServerComs.CurrentSeason == 3);
            Assert.Equal((2, 1), (DuelServerComs.CurrentArena, DuelServerComs.VariantIndex));

            Modes.SelectGameMode("Duel");
            Until(() => ActiveScene == "Duel First");
            Engine.RunFrames(30);
            Assert.False(DuelServerComs.CanPlay);
            Assert.False(ContinueButton.interactable);

            SignTerms();
            Until(() => ContinueButton.interactable);
            Assert.True(DuelServerComs.TermSigned);
            Assert.Equal(DuelServerComs.ConnectionState.Connected, State);
            Assert.Equal("Duel", WickedSaveManager.CurrentGameMode);
            AssertRanClean();
        }

        // With the server out of reach at the start, its failed public data is logged and the login still waits for the terms.
        [Fact]
        public void WithNoServerAtTheStartTheTermsStillLetThePlayerIn()
        {
            Play();
            Server.Dispose();
            Server = null;
            Restart();
            Modes.SelectGameMode("Duel");
            Until(() => ActiveScene == "Duel First");
            SignTerms();
            Assert.True(ContinueButton.interactable);
            AssertRanClean();
        }

        // A run recorded but never sent makes the next start log in. Each refusal resets what its code names; a
        // login that does not succeed within 15 s leaves duels playable offline; 504 asks for the terms again.
        [Theory]
        [InlineData(501, 1, false, "Error 501")]
        [InlineData(502, 2, true, "Error 502")]
        [InlineData(503, 1, true, "Error 503")]
        [InlineData(504, 2, false, null)]
        [InlineData(0, 2, false, "ConnectionError")]
        public void QueuedRunsLogInAndTheServersRefusalsResetTheirPart(int status, int turn, bool tokenCleared, string warning)
        {
            Play(new DuelServerSettings { LoginStatus = status == 504 ? 0 : status, RequireSignature = status == 504 });
            Modes.SelectGameMode("Duel");
            Until(() => ActiveScene == "Duel First");
            DuelDatabase.CompleteRun(true);
            WickedSaveManager.Instance.SaveAll();

            Restart();
            Modes.SelectGameMode("Duel");
            Until(() => ActiveScene == "Duel First");
            DuelProgressManager.Instance.TurnVictory();
            if (status == 0)
            {
                Server.Dispose();
                Server = null;
            }
            Click(SignToggle);

            if (status == 504)
            {
                Until(() => !DuelServerComs.TermSigned);
                Click(SignToggle); // the box is still ticked: off, then on again
                Click(SignToggle);
                Until(() => State == DuelServerComs.ConnectionState.Connected);
                Assert.Empty(DuelDatabase.GetPlayerRuns());
                Assert.True((int)Inspector.Get(DuelServerComs.Instance, "serverToken") > 0);
            }
            else
            {
                Until(() => WarningText.StartsWith(warning));
                Engine.RunSeconds(14);
                Assert.Equal(DuelServerComs.ConnectionState.ServerDisconnected, State);
                Engine.RunSeconds(1.1f);
                Assert.Equal(DuelServerComs.ConnectionState.Offline, State);
                Assert.True(DuelServerComs.CanPlay);
                Assert.Single(DuelDatabase.GetPlayerRuns());
                Assert.Equal(tokenCleared, (int)Inspector.Get(DuelServerComs.Instance, "serverToken") == -1);
            }
            Assert.Equal(turn, DuelProgressManager.CurrentTurn);
            if (status != 0)
            {
                AssertRanClean();
            }
        }

        // The server's minimum version: a soft one warns and lets the player go on, a hard one leaves only "quit".
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnOutdatedVersionWarnsAndAHardMinimumOnlyLetsThePlayerQuit(bool hard)
        {
            Play(new DuelServerSettings { MinVersion = "1.0.1", MinVersionHard = hard });
            Until(() => Warning.IsShowing());
            Assert.Equal("WarningUpdateAvailable", WarningText);
            Assert.Equal(!hard, ((Button)Inspector.Get(Warning, "closeButton")).gameObject.activeSelf);

            Click(((List<Button>)Inspector.Get(Warning, "buttons"))[0]);
            Assert.Equal(hard, Engine.QuitRequested);
            Assert.Equal(hard, Warning.IsShowing());
            AssertRanClean();
        }

        // The menu's duel button switches the game to duel mode before it starts the run's first scene.
        [Fact]
        public void TheDuelButtonSwitchesToDuelModeAndStartsTheRun()
        {
            Play();
            Until(() => DuelServerComs.CurrentSeason > 0);

            Click(DuelButton);
            Until(() => ActiveScene == "Duel First");
            Assert.Equal("Duel", WickedSaveManager.CurrentGameMode);
            Assert.Equal(1, DuelProgressManager.CurrentTurn);
            AssertRanClean();
        }

        // Duels need Steam: without it the start goes offline with a warning, and the menu's duel button stays shut.
        [Fact]
        public void WithoutSteamTheDuelButtonStaysShut()
        {
            SteamManager.ClientRunning = false;
            Play();
            Until(() => State == DuelServerComs.ConnectionState.Offline);
            Assert.Equal("DuelWarningDisconnectedSteam", WarningText);

            Click(DuelButton);
            Engine.RunFrames(30);
            Assert.Equal("Menu", ActiveScene);
            Assert.Equal("Steam not initialized!", WarningText);
            AssertRanClean();
        }
    }
}
