/*
 * Drives the account level and the profile screen. ProfileScreen builds a menu canvas with a
 * hidden profile panel and, inside it, a hidden icon picker. Each is opened by a button. The tests
 * click through them, grant XP through AccountManager and restart to see what the save keeps.
 * Level 1 needs 500 XP and each level after needs 100 more.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Meta
{
    public class AccountTests : MetaTest
    {
        /// <summary>
        /// The menu's profile panel (level, XP) behind its button, and the icon picker inside it behind another.
        /// </summary>
        private static (Button open, GameObject panel, Button openIcons, GameObject picker) ProfileScreen()
        {
            var menu = new GameObject("Menu Canvas");
            new GameObject("Navigation").AddComponent<TagButtonDynamicNavigationManager>();
            // The panel starts inactive; the first assertion after clicking Open checks that Open
            // is what shows it.
            GameObject panel = Child(menu, "Profile", false);
            panel.AddComponent<NavigationManager>();
            Inspector.Deserialize(panel.AddComponent<ProfileUI>()).Set("expSlider", Ui<Slider>(panel, "XP"))
                .Set("levelTxt", Ui<TextMeshProUGUI>(panel, "Level")).Set("currentExpTxt", Ui<TextMeshProUGUI>(panel, "XPText"));
            var profile = Inspector.Deserialize(menu.AddComponent<ProfileScreen>()).Set("Panel", panel);
            GameObject picker = Child(panel, "Picker", false);
            var icons = Inspector.Deserialize(picker.AddComponent<SelectIconUIController>());
            icons.Parent = picker;
            Button template = Ui<Button>(picker, "Template");
            template.gameObject.AddComponent<Image>();
            icons.Set("baseButton", template).Set("iconsParent", Child(picker, "Icons").transform).Set("bordersParent", Child(picker, "Frames").transform)
                .Set("previewIcon", Ui<Image>(picker, "Icon")).Set("previewFrame", Ui<Image>(picker, "Frame"))
                .Set("playerName", Ui<TextMeshProUGUI>(picker, "Name")).Set("info", Ui<TextMeshProUGUI>(picker, "Info"))
                .Set("frameTag", Ui<TagButtonDynamicNavigation>(picker, "FrameTab")).Set("iconTag", Ui<TagButtonDynamicNavigation>(picker, "IconTab"));
            return (Wired(menu, "Profile Button", profile, nameof(global::ProfileScreen.Open)), panel,
                Wired(panel, "Icons Button", icons, nameof(SelectIconUIController.OpenUI)), picker);
        }

        private static string SpriteOf(GameObject parent, string name) => parent.transform.Find(name).GetComponent<Image>().sprite.name;

        // Job 47: the profile shows the account level, run rewards level it up, the icon picker equips what is unlocked.
        [Fact]
        public void ProfileShowsTheLevelAndEquipsAnIcon()
        {
            Start();
            Lean.Localization.LeanLocalization.AddPhrase("EN", "iconSelect_lockedLevel", "Level");
            (Button open, GameObject panel, Button openIcons, GameObject picker) = ProfileScreen();

            Click(open);
            Engine.RunFrames(4);
            Assert.True(panel.activeSelf);
            // A fresh account is level 1 with 0 of 500 XP; the leading space belongs to the
            // expected XP text.
            Assert.Equal(("1", " 0/500"), (Text(panel, "Level"), Text(panel, "XPText")));

            for (int i = 0; i < 3; i++)
            {
                // Three won runs end at level 2 with 100 over, so together they gave 600: 500 to
                // leave level 1 plus 100. That makes 200 per won run.
                AccountManager.RewardRun(true);
            }
            Assert.Equal((2, 100), (AccountManager.GetLevel(), AccountManager.GetCurrentXP()));

            Click(openIcons);
            Button[] iconButtons = picker.transform.Find("Icons").GetComponentsInChildren<Button>();
            Button[] frameButtons = picker.transform.Find("Frames").GetComponentsInChildren<Button>();
            Assert.Equal("Player", Text(picker, "Name"));
            Click(iconButtons[1]);
            Click(iconButtons[2]);
            // The picker previews Icon 2 and Border 3, but after the restart the equipped pair is
            // still icon 1 and border 0. A locked choice is previewed and explained but not
            // equipped.
            Click(frameButtons[3]);
            Assert.Equal(("Icon 2", "Border 3"), (SpriteOf(picker, "Icon"), SpriteOf(picker, "Frame")));
            string info = Text(picker, "Info");
            // Level is the text of the iconSelect_lockedLevel phrase added at the start. The 6 is
            // the level the clicked icon asks for, and the frame is one that an event unlocks.
            Assert.Contains("Level 6", info);
            Assert.Contains("Unlocked by event", info);

            Restart();
            Assert.Equal((2, 100), (AccountManager.GetLevel(), AccountManager.GetCurrentXP()));
            Assert.Equal((1, 0), (SkinManager.GetEquippedIconIndex(), SkinManager.GetEquippedBorderIndex()));
            AssertRanClean();
        }

        // Each level needs 100 XP more than the last; one gain can raise several levels, each paying a skin coin; kept globally.
        [Fact]
        public void LevelsNeedMoreXPEachTime()
        {
            Start();
            var levels = new List<int>();
            AccountManager.OnLevelUp += levels.Add;
            // The negative gain must change nothing. Had it counted, 1799 − 5 would leave 694
            // below, not 699.
            AccountManager.AddXP(-5);
            AccountManager.AddXP(1799);
            // Trace: 1799 − 500 for level 1 − 600 for level 2 leaves 699, just short of the 700
            // that level 3 needs.
            Assert.Equal((3, 699), (AccountManager.GetLevel(), AccountManager.GetCurrentXP()));
            AccountManager.RewardRun(false);
            AccountManager.RewardDuels(true);
            AccountManager.RewardDuels(false);
            // OnLevelUp fires once per level reached: 2 and 3 from the single 1799 gain, then 4
            // from the three rewards that follow.
            Assert.Equal(new[] { 2, 3, 4 }, levels);

            Restart();
            // Level 4 needs 800 (500 + 3 × 100). The 299 left shows the three rewards gave 300:
            // 699 + 300 − 700 = 299.
            Assert.Equal((4, 299, 800), (AccountManager.GetLevel(), AccountManager.GetCurrentXP(), AccountManager.GetNeededXP()));
            // One skin coin per level gained, three in all, and they survive the restart.
            Assert.Equal(3, SkinManager.CurrentCurrency);
        }
    }
}
