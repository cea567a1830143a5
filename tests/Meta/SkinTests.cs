/*
 * Tests buying, equipping and unlocking skins against a started meta game. StartWithChampSkins
 * adds two skins to the champ hero, and SkinPage builds the skin page from a cell template and
 * named children. The first test clicks cells and presses buy, pays with currency from account XP,
 * and checks that the equip survives a Restart. The second calls SkinManager directly to check the
 * purchase rules. The third queues two unlock rewards and drives keys and time to show them once a
 * RewardContextTrigger exists.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Tests.Meta
{
    public class SkinTests : MetaTest
    {
        /// <summary>
        /// The champion gets a skin to buy and one that only an outside unlock gives.
        /// </summary>
        private void StartWithChampSkins() => Start(a =>
        {
            SkinData bought = BootAssets.Asset<SkinData>("champ skin 1");
            SkinData external = BootAssets.Asset<SkinData>("champ skin 2");
            // The first test relies on this flag: selecting this skin's cell shows the unlock
            // panel and hides the buy option.
            external.ExternalUnlock = true;
            // The first test expects these two as the cells champ1 and champ2, after the king's
            // three skins.
            a.HeroSkins["champ"].AddRange(new[] { bought, external });
        });

        /// <summary>
        /// The book's skin page: a cell per skin to get, a cell's button selects it, the buy, equip and unequip options.
        /// </summary>
        private static SkinPool SkinPage()
        {
            GameObject cell = Prefab("SkinCell");
            var cellScript = cell.AddComponent<SkinCellPool>();
            foreach (string image in new[] { "icon", "bg", "selectedPointer", "selectedButton", "lockIcon" })
            {
                // Each image is set on the cell by the name of its serialized field, so these
                // strings must match the cell's field names.
                cellScript.Set(image, Ui<Image>(cell, image));
            }
            // The cell's Select button is wired to Toggle, which is how clicking a cell's Button
            // selects its skin in the tests.
            Wired(cell, "Select", cellScript, nameof(SkinCellPool.Toggle));
            var page = new GameObject("Skins");
            // The page stays inactive while its references are set, so its components' Awake and
            // OnEnable run only at SetActive(true), with every field already filled.
            page.SetActive(false);
            // skinCellRef is the template for the page's cells, and cellsPanel is where they end
            // up; the tests reach them through GetComponentsInChildren.
            var pool = Inspector.Deserialize(page.AddComponent<SkinPool>()).Set("skinCellRef", cellScript).Set("cellsPanel", Child(page, "Cells"));
            foreach (string text in new[] { "skinName", "unlockInfo", "buyPriceDisplay" })
            {
                pool.Set(text, Ui<TextMeshProUGUI>(page, text));
            }
            foreach (string option in new[] { "unlockPanel", "buyOption", "equipOption", "unequipOption" })
            {
                // The options start inactive, so Shown reports only the ones the page itself turns
                // on.
                pool.Set(option, Child(page, option, false));
            }
            pool.Set("skinImage", Ui<Image>(page, "skinImage"));
            page.SetActive(true);
            return pool;
        }

        /// <summary>
        /// activeSelf reads the option's own flag, regardless of whether its parents are active.
        /// </summary>
        private static bool Shown(SkinPool page, string option) => page.transform.Find(option).gameObject.activeSelf;

        // Job 48: the skin page sells a skin for the coin one account level pays and equips it; outside-unlock skins are
        // not for sale.
        [Fact]
        public void SkinPageBuysAndEquipsASkin()
        {
            StartWithChampSkins();
            SkinPool page = SkinPage();
            // One step lets the page build its cells before they are read.
            Engine.Step();
            SkinCellPool[] cells = page.GetComponentsInChildren<SkinCellPool>();
            // The order is the king's three skins, then the champ's two: cells[3] is the skin for
            // sale and cells[4] the outside-unlock one.
            Assert.Equal(new[] { "king1", "king2", "king3", "champ1", "champ2" }, cells.Select(c => c.SkinData.HeroID + c.SkinData.Index));

            Click(cells[3].GetComponentInChildren<Button>());
            Assert.True(Shown(page, "buyOption"));
            // A buy with no coins must leave the skin locked.
            page.BuyButton();
            Assert.False(SkinManager.IsSkinUnlocked(cells[3].SkinData));
            // The buy after this leaves exactly 0 coins, so the level that 500 XP reaches pays
            // exactly the skin's cost.
            AccountManager.AddXP(500);
            page.BuyButton();
            Assert.Equal(0, SkinManager.CurrentCurrency);
            Assert.DoesNotContain(Log, line => line.Contains("Clip not found"));
            // Buying also equips: the champ's equipped index becomes the bought skin's index, 1.
            Assert.Equal(1, SkinManager.GetHeroEquippedSkinIndex("champ"));
            Assert.True(Shown(page, "unequipOption"));

            Click(cells[4].GetComponentInChildren<Button>());
            Assert.True(Shown(page, "unlockPanel"));
            Assert.False(Shown(page, "buyOption"));

            // After the restart, the unlock and the equip must both come back from the save.
            Restart();
            Assert.True(SkinManager.IsSkinUnlocked(SkinManager.GetHeroSkin("champ", 1)));
            Assert.Equal(1, SkinManager.GetHeroEquippedSkinIndex("champ"));
            AssertRanClean();
        }

        // A skin is bought only with enough coins and only once; an unlock rewards once.
        [Fact]
        public void SkinsAreBoughtOnceAndOnlyWithCoins()
        {
            StartWithChampSkins();
            SkinData skin = SkinManager.GetHeroSkin("champ", 1);
            // With cost 2, the balance runs: 1 is too little, 1 + 2 = 3 buys, and 3 − 2 leaves 1.
            skin.Cost = 2;
            SkinManager.AwardCurrency(1);
            Assert.False(SkinManager.PurchaseSkin(skin));
            SkinManager.AwardCurrency(2);
            Assert.True(SkinManager.PurchaseSkin(skin));
            Assert.False(SkinManager.PurchaseSkin(skin));
            // The skin is already owned, so unlocking it again returns false and must not queue a
            // second reward.
            Assert.False(SkinManager.UnlockSkin("champ", 1));
            Assert.Equal(1, SkinManager.CurrentCurrency);
            // Exactly one reward sits in the queue, read from the reward manager's private list.
            Assert.Single((List<RewardData>)Inspector.Get(Rewards, "rewards"));
            // Skin 0 counts as unlocked without being bought.
            Assert.True(SkinManager.IsSkinUnlocked(SkinManager.GetHeroSkin("champ", 0)));
        }

        // Job 49: rewards wait until a screen allows them, then show one per press, each press after a cooldown.
        [Fact]
        public void UnlockRewardsShowOneAtATime()
        {
            Start();
            Lean.Localization.LeanLocalization.AddPhrase("EN", "skinName_king1", "Winter king");
            Lean.Localization.LeanLocalization.AddPhrase("EN", "skinName_king3", "Pumpkin king");
            SkinManager.UnlockSkin("king", 1);
            SkinManager.UnlockSkin("king", 3);
            GameObject panel = Rewards.transform.Find("Panel").gameObject;
            TMP_Text name = panel.transform.Find("Name").GetComponent<TMP_Text>();
            Engine.Step();
            // Both rewards are queued, but the panel stays hidden while no screen allows rewards.
            Assert.False(panel.activeSelf);

            var victoryScreen = new GameObject("Victory");
            // AddComponent on an active object runs the trigger's Awake at once, so the panel
            // shows without a step.
            victoryScreen.AddComponent<RewardContextTrigger>();
            Assert.True(panel.activeSelf);
            Assert.Equal("Winter king", name.text);
            // Each press is Press, one step, then Release, so the game sees one key-down frame.
            Keyboard.current[Key.Space].Press();
            Engine.Step();
            Keyboard.current[Key.Space].Release();
            // This press comes within the cooldown, so the first reward stays on screen.
            Assert.Equal("Winter king", name.text);
            // 1.1 seconds clears the cooldown, so the next press advances to the second reward.
            Engine.RunSeconds(1.1f);
            Keyboard.current[Key.Space].Press();
            Engine.Step();
            Keyboard.current[Key.Space].Release();
            Assert.Equal("Pumpkin king", name.text);
            Engine.RunSeconds(1.1f);
            Keyboard.current[Key.Enter].Press();
            Engine.Step();
            Keyboard.current[Key.Enter].Release();
            // Enter after the last reward closes the panel.
            Assert.False(panel.activeSelf);
            AssertRanClean();
        }
    }
}
