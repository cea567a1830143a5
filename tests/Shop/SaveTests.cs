/*
 * Builds up a run's shop state through the fixture: a levelled hero with an item, a bagged item,
 * one roll, synergy tokens, a lock and an item taken out of the pool. It then saves, reboots on
 * the same save folder and reopens the shop. Every piece is checked again after the reload.
 */
using System.Linq;
using Xunit;

namespace Tests.Shop
{
    public class SaveTests : ShopTest
    {
        // Gold, tokens, party, bag, locked offers and the reroll cost come back through the managers' save data.
        [Fact]
        public void TheRunsShopStateSurvivesQuittingAndContinuing()
        {
            OpenShop(2);
            HeroDataRework archer = Recruit("archer", 2);
            archer.Level = 2;
            archer.Tokens = 3;
            Data.Gold = 9;
            Drag(OfferItem("Sword"), Shop.Party[2]);
            Drag(OfferItem("Shield", 1), Shop.Bag[4]);
            // The sword, the shield and this roll at cost 1 together take gold from 9 to the 3
            // that is asserted after the reload.
            Click(Shop.Roll);
            GiveTokens(Synergy("deep"), 2);
            Click(Shop.Lock.Button);
            ItemManager.PlayerRemoveItem(Item("Staff"));
            // Offers are recorded by ID and name because the reload builds new objects, so
            // identity comparisons would fail.
            var offers = Shop.Heroes.Select(x => x.HeroDataL.ID).ToList();
            var wares = Shop.Items.Select(x => x.ItemDataL.Name).ToList();

            SaveAndReload();

            HeroDataRework hero = Party[2];
            Assert.Equal(("archer", 2, 3), (hero.ID, hero.Level, hero.Tokens));
            // The reloaded hero must also be the one bound to party slot cell 2, not just present
            // in the party data.
            Assert.Same(hero, Shop.Party[2].HeroDataL);
            Assert.Equal("Sword", hero.GetItems()[0].Name);
            Assert.Equal(5, Stat(hero, "ad"));
            Assert.Equal("Shield", BagData.Instance.GetItemInIndex(4).Name);
            Assert.Equal(3, Data.Gold);
            Assert.Equal(2, Tokens(Synergy("deep")));
            Assert.Equal((2, 1), (Data.RerollCost, Data.RerollTimes));
            Assert.True(Data.Locked);
            Assert.Equal(offers, Shop.Heroes.Select(x => x.HeroDataL.ID));
            Assert.Equal(wares, Shop.Items.Select(x => x.ItemDataL.Name));
            Assert.True(ItemManager.IsItemPlayerRemoved(Item("Staff")));
            // SaveAndReload sets no layer, so layer 2 has to come back from the save itself.
            Assert.Equal(2, MapGlobalInfo.GetCurrentLayer());
            AssertClean();
        }
    }
}
