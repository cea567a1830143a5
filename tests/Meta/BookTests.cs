/*
 * Builds the book (CrowpendiumController) from bare objects: an inactive panel with one child per
 * tab, a side tooltip, and two buttons that open the Quests and Items tabs. Items replaces the
 * boot's item list before loading so the compendium has a known set. Cells reads back the icon
 * sprite name of each compendium cell. The test opens the pause menu's compendium before and after
 * completing the achievement that unlocks the locked item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BookTab = CrowpendiumController.CrownpendiumBookTabType;

namespace Tests.Meta
{
    public class BookTests : MetaTest
    {
        /// <summary>
        /// The item list in place of the boot's: a common, a rare, an epic that an achievement unlocks, a hidden common.
        /// </summary>
        private static void Items(BootAssets assets)
        {
            ItemData[] items = { Item("Stick", "common"), Item("Ring", "rare"), Item("Crown", "epic"), Item("Secret", "common") };
            // The epic stays locked until Item27 completes and shows as a locked cell; the hidden
            // common never gets a cell.
            items[2].Locked = true;
            items[3].HideInCompendium = true;
            assets.Items.Clear();
            assets.Items.AddRange(items);
            assets.Achievements[(int)AchievementCodes.Item27].ItemUnlock.Add(items[2]);
        }

        /// <summary>
        /// A cell is known by its icon sprite: the item's own sprite, or locked for an item not yet
        /// unlocked.
        /// </summary>
        private static string[] Cells() =>
            Object.FindObjectsOfType<CompendiumCell>().Select(c => c.transform.Find("icon").GetComponent<Image>().sprite.name).ToArray();

        // Job 45: the book opens on its quests tab and switches tabs; the pause menu's compendium lists the items met
        // and a locked cell per locked item, until its achievement unlocks it.
        [Fact]
        public void BookOpensOnQuestsAndTheCompendiumListsItems()
        {
            Start(Items);
            var root = new GameObject("Crownpendium");
            GameObject panel = Child(root, "Book", false);
            panel.AddComponent<NavigationManager>();
            var tabs = new Dictionary<BookTab, GameObject>();
            foreach (BookTab tab in System.Enum.GetValues(typeof(BookTab)))
            {
                tabs[tab] = Child(panel, tab.ToString(), false);
            }
            GameObject side = Child(panel, "Side Tooltip");
            var book = Inspector.Deserialize(root.AddComponent<CrowpendiumController>()).Set("tabs", tabs).Set("sideTooltipPanel", side);
            book.firstTabBtn = Ui<Button>(panel, "Quests Tab");
            book.firstTabBtn.onClick.AddListener(() => book.OpenTab((int)BookTab.Quests));
            Button itemsTab = Ui<Button>(panel, "Items Tab");
            itemsTab.onClick.AddListener(() => book.OpenTab((int)BookTab.Items));

            // The Skins tab is left active before opening, so the assertion shows that opening the
            // panel shuts every tab but Quests.
            tabs[BookTab.Skins].SetActive(true);
            panel.SetActive(true);
            Engine.Step();
            Assert.Equal(new[] { BookTab.Quests }, tabs.Where(t => t.Value.activeSelf).Select(t => t.Key));
            Assert.False(side.activeSelf);
            Click(itemsTab);
            Assert.Equal(new[] { BookTab.Items }, tabs.Where(t => t.Value.activeSelf).Select(t => t.Key));
            // The side tooltip is shown on the Items tab but not on Quests.
            Assert.True(side.activeSelf);

            var trigger = new GameObject("Compendium Button").AddComponent<CompendiumInterfaceTrigger>();
            trigger.Show();
            Engine.Step();
            Assert.Equal(new[] { "Stick", "Ring", "locked" }, Cells());
            // While the compendium is shown the game is paused by a time scale of 0.
            Assert.Equal(0f, Time.timeScale);
            // Hide then Show rebuilds the cells, so Crown replaces the locked cell once its
            // achievement is complete.
            trigger.Hide();
            AchievementManager.GetAchievement(AchievementCodes.Item27).SetComplete();
            trigger.Show();
            Engine.Step();
            Assert.Equal(new[] { "Stick", "Ring", "Crown" }, Cells());
            AssertRanClean();
        }
    }
}
