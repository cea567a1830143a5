/*
 * Checks achievements end to end. Progress comes from the level-complete event, and completion
 * writes a stat and an unlock to Steam, shows a popup and pays XP. The tests also cover the modes
 * where progress is ignored and the exchange of unlocks between the save and Steam. Start can edit
 * the boot's achievement data before loading, which the tests use to shorten a goal or set its XP.
 * Each test restarts to check what the save keeps.
 */
using System.Linq;
using Game.Notifications;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Meta
{
    public class AchievementTests : MetaTest
    {
        public override void Dispose()
        {
            // Turns the Steam client flag back on, since one test switches it off, before the
            // shared cleanup runs.
            SteamManager.ClientRunning = true;
            base.Dispose();
        }

        // Job 43: won fights reported by the results screen complete an achievement: Steam stat and unlock, popup, XP once.
        [Fact]
        public void WonFightsCompleteAnAchievement()
        {
            Start(a =>
            {
                AchievementData first = a.Achievements[(int)AchievementCodes.WinNode01];
                // Two wins instead of the boot's goal, and 600 XP, which takes a fresh account to
                // level 2 with 100 over.
                first.ProgressTotal = 2;
                first.XP = 600;
            });
            Lean.Localization.LeanLocalization.AddPhrase("EN", "achTitle_WinNode01", "First blood");
            int alerts = 0;
            NotificationAlertManager.instance.AchievUnlocked += () => alerts++;
            AchievementData achievement = AchievementManager.GetAchievement(AchievementCodes.WinNode01);

            AchievementManager.OnLevelComplete?.Invoke(true);
            Assert.Equal(1, achievement.Progress);
            Assert.False(achievement.Completed);
            // Each win is also written to the Steam stat at the achievement's index, here STAT_0,
            // before completion.
            Assert.Equal(1, (int)SteamUser["Stats"]["STAT_0"]);

            AchievementManager.OnLevelComplete?.Invoke(true);
            Engine.RunFrames(2);
            Assert.True(achievement.Completed);
            Steamworks.SteamUserStats.GetAchievement("ACHIEVEMENT_0", out bool unlocked);
            Assert.True(unlocked);
            Assert.Equal(1, alerts);
            Assert.Equal((2, 100), (AccountManager.GetLevel(), AccountManager.GetCurrentXP()));
            var popup = Object.FindObjectOfType<AchievementNotification>();
            Assert.Equal("First blood", popup.GetComponentsInChildren<TextMeshProUGUI>().First().text);
            // After six seconds the popup is destroyed, and Unity's bool test on a destroyed
            // object gives false.
            Engine.RunSeconds(6);
            Assert.False(popup);

            Restart();
            achievement = AchievementManager.GetAchievement(AchievementCodes.WinNode01);
            Assert.True(achievement.Completed);
            // Clear resets the achievement in memory. Two more wins complete it again but the
            // account stays at (2, 100), so its XP is paid once.
            achievement.Clear();
            AchievementManager.OnLevelComplete?.Invoke(true);
            AchievementManager.OnLevelComplete?.Invoke(true);
            Assert.True(achievement.Completed);
            Assert.Equal((2, 100), (AccountManager.GetLevel(), AccountManager.GetCurrentXP()));
            AssertRanClean();
        }

        // Job 43: the results screen's boss win in Forest completes Boss1 (and the won level WinNode01), on Steam and
        // with their XP; from Boss1 a restart rebuilds Forest beaten and Frost open.
        [Fact]
        public void BeatingTheForestBossCompletesBoss1AndKeepsItsZonesOnRestart()
        {
            Start();
            ZonesManager.Instance.SetCurrentZone(ZoneId.Forest);
            // With the boss flag set, EndLevel in Forest counts as the boss win that completes
            // Boss1.
            CombatManager.Instance.BossFight = true;
            var screen = Inspector.Deserialize(Prefab("Results").AddComponent<EndCombatHudController>());
            screen.Set("mainText", Ui<TextMeshProUGUI>(screen.gameObject, "Title"));

            screen.SetTitleAsEndGame();
            screen.EndLevel();
            Assert.True(AchievementManager.GetAchievement(AchievementCodes.Boss1).Completed);
            Steamworks.SteamUserStats.GetAchievement("ACHIEVEMENT_" + (int)AchievementCodes.Boss1, out bool unlocked);
            Assert.True(unlocked);
            // Here the boot's own achievement data is used: the two achievements completed
            // together add 50 XP to a fresh account.
            Assert.Equal(50, AccountManager.GetCurrentXP());
            Assert.False(AchievementManager.GetAchievement(AchievementCodes.Boss2).Completed);

            Restart();
            // The restart rebuilds Forest beaten, Frost unlocked and the third zone locked from
            // the completed achievement.
            Assert.Equal(new[] { ZoneStates.Beaten, ZoneStates.Unlocked, ZoneStates.Locked }, ZonesManager.Instance.ZonesData.Take(3).Select(z => z.Status));
            AssertRanClean();
        }

        // Achievements pause in duels, creative runs and endless loops.
        [Theory]
        [InlineData("Duel", false, 0)]
        [InlineData("Campaign", true, 0)]
        [InlineData("Campaign", false, 1)]
        public void AchievementsPauseInDuelsCreativeRunsAndLoops(string mode, bool creative, int loop)
        {
            Start();
            // Each row turns on just one of the pausing conditions: the Duel game mode, the
            // creative modifier, or a loop above 0.
            WickedSaveManager.CurrentGameMode = mode;
            DifficultyManager.SetModifierStatus(DifficultyModifierOptions.CreativeMode, creative);
            MapGlobalInfo.currentLoop = loop;
            AchievementData achievement = AchievementManager.GetAchievement(AchievementCodes.LoseNode01);

            achievement.AddProgress();
            achievement.SetComplete();

            // While paused, neither AddProgress nor SetComplete changes the achievement.
            Assert.Equal((0, false), (achievement.Progress, achievement.Completed));
        }

        // The load pushes the game's unlocks and progress to Steam; the restore pulls Steam's unlocks into the game.
        [Fact]
        public void SteamAndGameUnlocksMeetBothWays()
        {
            // Boss1 is unlocked on Steam before the game loads, to show that loading alone does
            // not pull it into the save.
            Steamworks.SteamUserStats.SetAchievement("ACHIEVEMENT_" + (int)AchievementCodes.Boss1);
            Steamworks.SteamUserStats.StoreStats();
            Start(a => a.Achievements[(int)AchievementCodes.KillsWithKing].ProgressTotal = 100);
            Assert.False(AchievementManager.GetAchievement(AchievementCodes.Boss1).Completed);

            // With the client off, the completion and progress stay in the save; the restart's
            // load then pushes both to Steam.
            SteamManager.ClientRunning = false;
            AchievementManager.GetAchievement(AchievementCodes.Boss2).SetComplete();
            AchievementManager.GetAchievement(AchievementCodes.KillsWithKing).AddProgress(7);
            SteamManager.ClientRunning = true;
            Restart();
            Steamworks.SteamUserStats.GetAchievement("ACHIEVEMENT_" + (int)AchievementCodes.Boss2, out bool pushed);
            Assert.True(pushed);
            Assert.Equal(7, (int)SteamUser["Stats"]["STAT_" + (int)AchievementCodes.KillsWithKing]);
            Assert.False(AchievementManager.GetAchievement(AchievementCodes.Boss1).Completed);

            // Steam's unlocks reach the game only through this explicit call.
            AchievementManager.Instance.LoadSteamAchieves();
            Assert.True(AchievementManager.GetAchievement(AchievementCodes.Boss1).Completed);
            AssertRanClean();
        }
    }
}
