/*
 * Tests the menu's alert badges, the profile's fun counters and the warning and confirm dialogs,
 * each starting the game through the fixture's Start. The menu pieces are built by hand with the
 * same components the scenes use. Frames are stepped so their update code runs, and the visible
 * state is read back. A badge counts as lit when its AlertIcon object is active. Restart checks
 * what survives a save and reload.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using AlertType = AlertIconEntity.AlertType;

namespace Tests.Meta
{
    public class NotificationTests : MetaTest
    {
        /// <summary>
        /// Builds a badge as a child named after its alert type, so two badges of different types
        /// can share one parent.
        /// </summary>
        private static AlertIconEntity Badge(GameObject parent, AlertType type, string key = "")
        {
            GameObject button = Child(parent, type.ToString());
            var badge = button.AddComponent<AlertIconEntity>();
            badge.type = type;
            badge.savekey = key;
            // The icon starts inactive, so any lit state seen after a step comes from the badge
            // component itself.
            badge.AlertIcon = Child(button, "Icon", false);
            return badge;
        }

        // Job 50: finished runs, quests and the highest loop are counted globally and shown by the profile's counters; the
        // just-king victory keeps its skin.
        [Fact]
        public void FunStatisticsAreCountedAndShown()
        {
            Start();
            FunStuffProgression.IncrementCounter(FunStuffCounterTypes.NormalRuns);
            FunStuffProgression.IncrementCounter(FunStuffCounterTypes.NormalRuns);
            // The loops are prepared as 3 then 2; the profile later shows 3, so the highest loop
            // is kept, not the last.
            MapGlobalInfo.PrepareLoop(3);
            MapGlobalInfo.PrepareLoop(2);
            FunStuffProgression.JustKingRunVictory = true;
            // Restart saves and boots again, so the numbers checked below come from the saved
            // global data, not from values still in memory.
            Restart();

            var profile = new GameObject("Profile");
            // Kept inactive while each display gets its type and text, so the components only wake
            // once both are set at activation.
            profile.SetActive(false);
            foreach (FunStuffCounterTypes type in new[] { FunStuffCounterTypes.NormalRuns, FunStuffCounterTypes.HighestLoop, FunStuffCounterTypes.QuestCompletes })
            {
                Inspector.Deserialize(profile.AddComponent<FunStuffDisplay>()).Set("type", type).Set("counterText", Ui<TextMeshProUGUI>(profile, type.ToString()));
            }
            profile.SetActive(true);
            // The texts come back in the order they were created: two normal runs, highest loop 3,
            // no quests.
            Assert.Equal(new[] { "2", "3", "0" }, profile.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
            Assert.True(SkinManager.IsSkinUnlocked(SkinManager.GetHeroSkin("king", 2)));
            AssertRanClean();
        }

        // Job 51: an unlock lights the achievements badge and the book's badge above it until the player looks at it.
        [Fact]
        public void AchievementBadgeLightsUntilSeen()
        {
            Start();
            var menu = new GameObject("Menu Canvas");
            AlertIconEntity book = Badge(menu, AlertType.PARENT_ACHIEV);
            AlertIconEntity achievements = Badge(book.gameObject, AlertType.HAS_ONE_ACHIEV);
            // Parent and child are linked both ways, so the book's badge can light and clear
            // through the achievements badge.
            achievements.ParentAlerts.Add(book);
            book.ChildAlerts.Add(achievements);
            Button tab = Wired(achievements.gameObject, "Tab", achievements, nameof(AlertIconEntity.OnPlayerClick));
            // One step lets the badges check their state; nothing is unlocked yet, so the book
            // stays dark.
            Engine.Step();
            Assert.False(book.AlertIcon.activeSelf);

            AchievementManager.GetAchievement(AchievementCodes.PetTheDoggo).SetComplete();
            // Both icons light straight after the unlock, with no frame stepped in between.
            Assert.True(achievements.AlertIcon.activeSelf && book.AlertIcon.activeSelf);
            Assert.True(AchievementManager.Instance.HasNotification());

            Click(tab);
            Assert.False(achievements.AlertIcon.activeSelf || book.AlertIcon.activeSelf);
            Assert.False(AchievementManager.Instance.HasNotification());
            AssertRanClean();
        }

        // A show-once badge lights until cleared, then never again; a zone badge follows the zone's unlock note.
        [Fact]
        public void ShowOnceAndZoneBadges()
        {
            Start();
            // Completing the forest gives the unlock note that the second zone badge follows; the
            // third zone badge has none and stays dark.
            ZonesManager.Instance.CompleteZone(ZonesManager.Instance.GetZone(ZoneId.Forest), true);
            var menu = new GameObject("Menu Canvas");
            AlertIconEntity once = Badge(menu, AlertType.SHOWSTART_ONCE, "duelsIntro");
            AlertIconEntity frost = Badge(menu, AlertType.ZONEUNLOCK_2);
            AlertIconEntity deep = Badge(menu, AlertType.ZONEUNLOCK_3);
            Engine.Step();
            Assert.Equal(new[] { true, true, false }, new[] { once, frost, deep }.Select(b => b.AlertIcon.activeSelf));
            once.OnPlayerClick();
            frost.OnPlayerClick();

            // Only the two cleared badges are rebuilt, to show that their cleared state was saved
            // across the restart.
            Restart();
            menu = new GameObject("Menu Canvas");
            once = Badge(menu, AlertType.SHOWSTART_ONCE, "duelsIntro");
            frost = Badge(menu, AlertType.ZONEUNLOCK_2);
            Engine.Step();
            Assert.False(once.AlertIcon.activeSelf || frost.AlertIcon.activeSelf);
        }

        // A warning runs the chosen button's action and closes; a confirm dialog shows a few frames later, runs its
        // action on confirm, and is dropped while a warning is up.
        [Fact]
        public void WarningAndConfirmDialogs()
        {
            Start();
            var confirm = ConfirmScreenManager.instance;
            // Reads the dialog's private body object, whose activeSelf shows whether the warning
            // is open.
            GameObject body = (GameObject)Inspector.Get(WarningManager.Instance, "messageBody");
            var actions = new List<string>();

            WarningManager.SetMessage("Reset the run?");
            WarningManager.SetButtonCustom(() => actions.Add("reset"), "Reset");
            WarningManager.SetButtonCancel();
            Assert.True(WarningManager.Instance.IsShowing());
            // Called while the warning is up; its "dropped" action must never show up in actions.
            confirm.CallConfirmScreen("Delete slot 2?", () => actions.Add("dropped"));
            var buttons = (List<Button>)Inspector.Get(WarningManager.Instance, "buttons");
            // Only the active buttons are read: the custom one with its label and the cancel
            // button, whose text is the key "InputCancel".
            Assert.Equal(new[] { "Reset", "InputCancel" }, buttons.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponentInChildren<TMP_Text>().text));
            Click(buttons[0]);
            Assert.False(body.activeSelf);

            confirm.CallConfirmScreen("Delete slot 2?", () => actions.Add("delete"));
            Engine.Step();
            Assert.False(confirm.IsScreenOpen());
            // The confirm screen stays closed after one step and opens only after three more
            // frames.
            Engine.RunFrames(3);
            Assert.True(confirm.IsScreenOpen());
            Assert.Equal("Delete slot 2?", confirm.messageText.text);
            Click(confirm.confirmButton);
            Assert.False(confirm.IsScreenOpen());
            Assert.Equal(new[] { "reset", "delete" }, actions);
            AssertRanClean();
        }
    }
}
