/*
 * Tests buying heroes by dragging a shop offer onto a party slot. On an empty slot the offer's
 * hero moves into the party holder, the gold is spent and the synergy count rises. On a hero that
 * shares a synergy, the offer is turned into one level token for that hero and a token of a
 * synergy. Buys are refused without gold, on a hero sharing no synergy, on a hero at level 3, and
 * in the JKJK mode.
 */
using Synergies;
using Xunit;

namespace Tests.Shop
{
    public class BuyHeroTests : ShopTest
    {
        // Job 21: a hero rolled in the shop is dragged onto an empty party slot.
        [Fact]
        public void DraggingAShopHeroOntoAnEmptySlotBuysIt()
        {
            OpenShop();
            ShopHero offer = Shop.Heroes[0];
            // The hero is taken before the drag because the offer's HeroDataL is cleared by the
            // buy.
            HeroDataRework hero = offer.HeroDataL;

            Drag(offer, Shop.Party[0]);

            Assert.Same(hero, Party[0]);
            Assert.Same(hero, Shop.Party[0].HeroDataL);
            Assert.Same(PartyData.Instance.HeroHolder, hero.transform.parent);
            Assert.Equal(0, Data.Gold);
            Assert.Null(offer.HeroDataL);
            Assert.DoesNotContain(hero, Data.LockedHeroes);
            // The bought hero adds one to its first synergy's count.
            Assert.Equal(1, SynergyManager.Instance.GetSynergyAmount(hero.HeroSynergies[0]));
            AssertClean();
        }

        [Fact]
        public void AHeroSharingASynergyIsConsumedIntoTokensAndExperience()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            Data.Gold = 2;

            // The captain takes no slot: the archer gains one token, and a protagonist token is
            // added while tough stays at 0.
            Drag(Offer("captain"), Shop.Party[0]);

            Assert.Same(archer, Party[0]);
            Assert.Null(Party[1]);
            Assert.Equal(1, archer.Tokens);
            Assert.Equal(1, archer.Level);
            Assert.Equal(0, Tokens(Synergy("tough")));
            Assert.Equal(1, Tokens(Synergy("protagonist")));
            Assert.Equal(0, Data.Gold);
            Assert.Null(Shop.Heroes[0].HeroDataL);
            AssertClean();
        }

        [Fact]
        public void ABuyIsRefusedWithoutGoldOnAStrangerOrAMaxLevelHeroAndInKingOnlyRuns()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            Data.Gold = 2;

            // Two gold does not buy the artificer, so the slot stays empty and the gold is kept.
            Drag(Offer("artificer"), Shop.Party[1]);
            Assert.Null(Party[1]);
            Assert.Equal(2, Data.Gold);

            Data.ChangeGold(5);
            // The artificer is still offered, and with 7 gold it is now refused only because it
            // shares nothing with the archer.
            Drag(Shop.Heroes[0], Shop.Party[0]);
            Assert.Same(archer, Party[0]);
            Assert.Equal(7, Data.Gold);

            // At level 3 the archer takes no more heroes, so no token is added and no gold is
            // spent.
            archer.Level = 3;
            Drag(Offer("captain"), Shop.Party[0]);
            Assert.Equal(0, archer.Tokens);
            Assert.Equal(7, Data.Gold);

            // In this mode even an empty slot with gold refuses the buy, and the offer stays.
            WickedSaveManager.CurrentGameMode = GameModeKeys.JKJK;
            Drag(Shop.Heroes[0], Shop.Party[1]);
            Assert.Null(Party[1]);
            Assert.Equal(7, Data.Gold);
            Assert.NotNull(Shop.Heroes[0].HeroDataL);
        }
    }
}
