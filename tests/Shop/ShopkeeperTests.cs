/*
 * Tests for the shop's Cooker, Smith and Merchant, driven through the shop fixture inherited from
 * ShopTest. Most tests first call OpenSecondActShop, then give tokens and bag items and run frames
 * before dragging tokens or items onto a keeper. Shop.Keepers.Next moves from one keeper's page to
 * the next, in the order Cooker, Smith, Merchant. Results are read back from BagData, which holds
 * each keeper's work in progress, and from the shop's token counts.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    public class ShopkeeperTests : ShopTest
    {
        /// <summary>
        /// Shopkeepers serve once Deep is beaten, from the second act on.
        /// </summary>
        private void OpenSecondActShop()
        {
            // The Deep completion and the second act are both in place before OpenShop, so the
            // shop opens with its keepers already available.
            ZonesManager.Instance.CompleteZone(ZonesManager.Instance.GetZone(ZoneId.Deep));
            MapGlobalInfo.LoadSavableData(new JObject { ["actualAct"] = 2 });
            OpenShop(7);
        }

        /// <summary>
        /// Finds the token panel's display for the named synergy; each drag of it moves one token.
        /// </summary>
        private ShopTokenDisplay TokenDisplay(string synergy) => Shop.TokenPanel.GetTokenDisplay(Synergy(synergy));

        // Job 27: tokens dragged onto the Cooker, the Smith and the Merchant.
        [Fact]
        public void TheCookerSmithAndMerchantTurnTokensIntoItems()
        {
            OpenSecondActShop();
            Assert.True(ShopkeeperController.ShopkeepersAvailable());
            GiveTokens(Synergy("tough"), 5);
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Sword"), BagData.Instance.ItemHolder));
            Engine.RunFrames(2);

            Drag(TokenDisplay("tough"), Shop.Cooker);
            Assert.Equal("Pie", BagData.Instance.CookItem.Name);
            // One drag spends one token, so 5 becomes 4, and the Cooker turns it into a Pie.
            Assert.Equal(4, Tokens(Synergy("tough")));

            Shop.Keepers.Next();
            Engine.RunFrames(2);
            // The Sword goes onto the Smith first, and each of the three token drags then raises
            // SmithProgress by one.
            Drag(Shop.Bag[0], Shop.Smith);
            for (int i = 0; i < 3; i++)
            {
                Drag(TokenDisplay("tough"), Shop.Smith);
            }
            Assert.Equal(3, BagData.Instance.SmithProgress);
            // Auto finishes the job: the Sword leaves as Sword2, the entry and bag slot 0 are
            // emptied, progress returns to 0, and 5 - 1 - 3 = 1 tough token is left.
            Shop.Smith.autoBtn.onClick.Invoke();
            Assert.Equal("Sword2", BagData.Instance.SmithItemExit.Name);
            Assert.Null(BagData.Instance.SmithItemEntry);
            Assert.Null(BagData.Instance.GetItemInIndex(0));
            Assert.Equal((0, 1), (BagData.Instance.SmithProgress, Tokens(Synergy("tough"))));

            Shop.Keepers.Next();
            Engine.RunFrames(2);
            // The last token reveals the Merchant's item, and the test accepts any of four names
            // for it.
            Drag(TokenDisplay("tough"), Shop.Merchant);
            Assert.True(BagData.Instance.MerchantRevealed);
            Assert.Equal(0, Tokens(Synergy("tough")));
            ItemData wares = BagData.Instance.MerchantItem;
            Assert.Contains(wares.Name, new[] { "Trinket", "Wares", "Relic", "Idol" });
            AssertClean();
        }
    
        // Tokens dragged into a pot of three are held and taken from the shop, and the third cooks.
        [Fact]
        public void TheCookersPotHoldsDraggedTokensUntilTheThirdCooks()
        {
            OpenSecondActShop();
            // Set makes the pot hold three, so the first two drags only fill it.
            Shop.Cooker.Set("numberOfItemsToTrigger", 3);
            GiveTokens(Synergy("tough"), 5);
            Engine.RunFrames(2);

            Drag(TokenDisplay("tough"), Shop.Cooker);
            Drag(TokenDisplay("tough"), Shop.Cooker);
            // Each drag takes its token at once: 5 - 2 = 3, with nothing cooked yet.
            Assert.Equal((3, null), (Tokens(Synergy("tough")), BagData.Instance.CookItem));
            Drag(TokenDisplay("tough"), Shop.Cooker);
            Assert.Equal("Pie", BagData.Instance.CookItem.Name);
            // The third drag fills the pot and cooks a Pie, leaving 5 - 3 = 2.
            Assert.Equal(2, Tokens(Synergy("tough")));
            AssertClean();
        }

        // The Cooker's Auto puts one token a press in a pot of three, and the third cooks: each token is taken from the
        // shop once, and one taken back returns to it.
        [Fact]
        public void TheCookersAutoTakesEachTokenOfThePotOnce()
        {
            OpenSecondActShop();
            Shop.Cooker.Set("numberOfItemsToTrigger", 3);
            GiveTokens(Synergy("tough"), 5);
            Engine.RunFrames(2);

            // Two presses take two tokens: 5 - 2 = 3.
            Shop.Cooker.autoBtn.onClick.Invoke();
            Shop.Cooker.autoBtn.onClick.Invoke();
            Assert.Equal(3, Tokens(Synergy("tough")));
            // Taking back the token at index 1 of the pot returns it to the shop: 3 + 1 = 4.
            Shop.Cooker.GiveBackTokenIndex(1);
            Assert.Equal(4, Tokens(Synergy("tough")));
            Shop.Cooker.autoBtn.onClick.Invoke();
            // Two more presses fill the pot again and cook, so 4 - 2 = 2.
            Shop.Cooker.autoBtn.onClick.Invoke();
            Assert.Equal("Pie", BagData.Instance.CookItem.Name);
            Assert.Equal(2, Tokens(Synergy("tough")));
            AssertClean();
        }

        [Fact]
        public void ShopkeepersServeFromTheSecondActAndRefuseWhatTheyCannotUse()
        {
            OpenShop(3);
            // OpenShop(3) runs with no second act set, so the keepers are unavailable.
            Assert.False(ShopkeeperController.ShopkeepersAvailable());
            LeaveShop();
            OpenSecondActShop();
            GiveTokens(Synergy("tough"), 3);
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Staff"), BagData.Instance.ItemHolder));
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Sword3"), BagData.Instance.ItemHolder));
            Engine.RunFrames(2);

            Shop.Keepers.Next();
            Engine.RunFrames(2);
            // The Staff and Sword3 are both refused: the Smith holds no entry and Sword3 stays in
            // bag slot 1.
            Drag(Shop.Bag[0], Shop.Smith);
            Drag(Shop.Bag[1], Shop.Smith);
            Assert.Null(BagData.Instance.SmithItemEntry);
            Assert.NotNull(BagData.Instance.GetItemInIndex(1));

            Shop.Keepers.Next();
            Engine.RunFrames(2);
            Drag(TokenDisplay("tough"), Shop.Merchant);
            Drag(TokenDisplay("tough"), Shop.Merchant);
            // Two drags leave 2 of the 3 tokens, so the Merchant takes one and refuses the second.
            Assert.Equal(2, Tokens(Synergy("tough")));

            LeaveShop();
            OpenShop(8);
            // On a new shop visit the Merchant's page is unrevealed and holds no item.
            Shop.Keepers.OpenPage(2);
            Engine.RunFrames(2);
            Assert.False(BagData.Instance.MerchantRevealed);
            Assert.Null(BagData.Instance.MerchantItem);
        }

        [Fact]
        public void WorkInProgressAtTheShopkeepersIsSavedWithTheBag()
        {
            OpenSecondActShop();
            GiveTokens(Synergy("deep"), 3);
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Sword"), BagData.Instance.ItemHolder));
            Engine.RunFrames(2);
            // A deep token in the Cooker makes an Apple, where a tough token made a Pie.
            Drag(TokenDisplay("deep"), Shop.Cooker);
            Shop.Keepers.Next();
            Engine.RunFrames(2);
            Drag(Shop.Bag[0], Shop.Smith);
            Drag(TokenDisplay("deep"), Shop.Smith);

            // The cooked item, the Smith's entry with one unit of progress, and 3 - 2 = 1 deep
            // token must all survive the save.
            SaveAndReload();

            Assert.Equal("Apple", BagData.Instance.CookItem.Name);
            Assert.Equal("Sword", BagData.Instance.SmithItemEntry.Name);
            Assert.Equal(1, BagData.Instance.SmithProgress);
            Assert.Equal(1, Tokens(Synergy("deep")));
            AssertClean();
        }
    }
}
