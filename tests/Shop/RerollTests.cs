/*
 * Each test drives the shop's roll and lock buttons through the fixture's simulated clicks and
 * then checks ShopData's gold, reroll counters and lock flag. It also compares the offer cells'
 * data objects before and after each click. A shop opened on layer 0 should ignore both buttons. A
 * locked shop should carry its remaining offers into the next shop it opens.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Shop
{
    public class RerollTests : ShopTest
    {
        // Job 24: the roll button rerolls every offer for gold, each roll costing one more.
        [Fact]
        public void TheRollButtonRerollsTheOffersForARisingCost()
        {
            OpenShop();
            Data.Gold = 3;
            // The offer data is captured before the roll so the objects in the cells can be
            // compared by identity afterwards.
            var heroes = Shop.Heroes.Select(x => x.HeroDataL).ToList();
            var items = Shop.Items.Select(x => x.ItemDataL).ToList();

            Click(Shop.Roll);

            Assert.Equal(2, Data.Gold);
            Assert.All(Shop.Heroes, x => Assert.DoesNotContain(x.HeroDataL, heroes));
            Assert.All(Shop.Items, x => Assert.DoesNotContain(x.ItemDataL, items));
            // Unity's == is used instead of Assert.Null because the replaced offers are destroyed
            // objects, which Unity equality reports as null even though the C# reference is still
            // set.
            Assert.All(heroes.Concat<UnityEngine.Object>(items), x => Assert.True(x == null));
            // The new hero offers must also be the contents of LockedHeroes, in cell order.
            Assert.Equal(Shop.Heroes.Select(x => x.HeroDataL), Data.LockedHeroes);

            Click(Shop.Roll);
            Assert.Equal(0, Data.Gold);
            // Starting from 3 gold, the rolls cost 1 and then 2, so the next roll costs 3, 3 gold
            // has been spent and 2 rolls have been made.
            Assert.Equal((3, 3, 2), (Data.RerollCost, Data.RerollGoldSpent, Data.RerollTimes));

            // A third roll at cost 3 with 0 gold is refused, and neither the gold nor the roll
            // count changes.
            Click(Shop.Roll);
            Assert.Equal(0, Data.Gold);
            Assert.Equal(2, Data.RerollTimes);
            AssertClean();
        }

        [Fact]
        public void TheFirstShopOfARunCannotBeRerolledOrLockedOutsideDuels()
        {
            OpenShop(0);
            Data.Gold = 5;
            var heroes = Shop.Heroes.Select(x => x.HeroDataL).ToList();

            Click(Shop.Roll);
            Click(Shop.Lock.Button);

            Assert.Equal(5, Data.Gold);
            Assert.Equal(heroes, Shop.Heroes.Select(x => x.HeroDataL));
            Assert.False(Data.Locked);
        }

        [Fact]
        public void ALockedShopKeepsItsOffersIntoTheNextShopUnlessRerolled()
        {
            OpenShop();
            Data.Gold = 5;
            Click(Shop.Lock.Button);
            Assert.True(Data.Locked);
            // Rerolling a locked shop releases the lock.
            Click(Shop.Roll);
            Assert.False(Data.Locked);

            Click(Shop.Lock.Button);
            // Buying the middle offer leaves hero cell 1 of the locked shop empty.
            Drag(Shop.Heroes[1], Shop.Party[0]);
            var heroes = Shop.Heroes.Select(x => x.HeroDataL).ToList();
            var items = Shop.Items.Select(x => x.ItemDataL).ToList();
            LeaveShop();
            OpenShop(2);

            // In the next shop the kept offers close up: cell 0 keeps its hero, the old cell 2
            // hero moves to cell 1, and only the last cell gets a new hero.
            Assert.Same(heroes[0], Shop.Heroes[0].HeroDataL);
            Assert.Same(heroes[2], Shop.Heroes[1].HeroDataL);
            Assert.NotNull(Shop.Heroes[2].HeroDataL);
            Assert.Equal(items, Shop.Items.Select(x => x.ItemDataL));
            Assert.False(Data.Locked);
            // The lock and the roll cost both reset when the kept shop opens.
            Assert.Equal(1, Data.RerollCost);

            LeaveShop();
            OpenShop(3);
            Assert.DoesNotContain(Shop.Heroes[0].HeroDataL, heroes);
            AssertClean();
        }
    }
}
