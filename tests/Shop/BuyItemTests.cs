/*
 * Tests buying items by dragging shop offers. Dropped on a hero, an item is equipped and its stat
 * applies. Dropped on a bag cell, it is stored. Dropped on a hero whose slot is taken, it
 * displaces the old item into the bag. Buys fail without gold, or when the bag has no room for the
 * displaced item, and a party item raises every hero's stat.
 */
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    public class BuyItemTests : ShopTest
    {
        // Job 22: an item is dragged from the shop onto a party hero, another onto a bag cell.
        [Fact]
        public void AnItemDraggedOntoAHeroIsEquippedAndOntoTheBagIsBagged()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            // Five gold covers the sword and the shield together, leaving 0.
            Data.Gold = 5;
            ItemData sword = OfferItem("Sword", 0).ItemDataL;
            ItemData shield = OfferItem("Shield", 1).ItemDataL;

            Drag(Shop.Items[0], Shop.Party[0]);
            Drag(Shop.Items[1], Shop.Bag[0]);

            Assert.Same(sword, archer.GetItems()[0]);
            Assert.Same(sword, Shop.Party[0].heroItems.GetItems()[0].ItemDataL);
            Assert.Equal(5, Stat(archer, "ad"));
            Assert.Same(shield, BagData.Instance.GetItemInIndex(0));
            Assert.Same(shield, Shop.Bag[0].ItemDataL);
            Assert.Equal(0, Data.Gold);
            Assert.Null(Shop.Items[0].ItemDataL);
            Assert.DoesNotContain(sword, Data.LockedItems);
            AssertClean();
        }

        [Fact]
        public void AFullHeroPushesItsItemToTheBagAndNothingIsBoughtWithoutGoldOrRoom()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            Data.Gold = 5;
            ItemData sword = OfferItem("Sword", 0).ItemDataL;
            Drag(Shop.Items[0], Shop.Party[0]);
            ItemData shield = OfferItem("Shield", 1).ItemDataL;

            // The archer's only slot is full, so the shield takes it and the sword goes to bag
            // cell 0. The ad goes back to 0 and the shield gives 20 hp.
            Drag(Shop.Items[1], Shop.Party[0]);

            Assert.Same(shield, archer.GetItems()[0]);
            Assert.Same(sword, BagData.Instance.GetItemInIndex(0));
            Assert.Equal(0, Stat(archer, "ad"));
            Assert.Equal(20, Stat(archer, "hp"));
            Assert.Equal(0, Data.Gold);

            OfferItem("Staff", 2);
            // At 0 gold the staff stays offered and the cell stays empty.
            Drag(Shop.Items[2], Shop.Bag[1]);
            Assert.Null(BagData.Instance.GetItemInIndex(1));
            Assert.NotNull(Shop.Items[2].ItemDataL);

            Data.Gold = 20;
            // With the sword at index 0, nine more shields fill cells 1 to 9. The test expects
            // this to leave no room for the shield the staff would displace.
            for (int i = 1; i < 10; i++)
            {
                BagData.Instance.SendItemToBag(Object.Instantiate(Item("Shield"), BagData.Instance.ItemHolder));
            }
            // The buy is refused as a whole: the shield stays equipped and no gold is spent.
            Drag(Shop.Items[2], Shop.Party[0]);
            Assert.Same(shield, archer.GetItems()[0]);
            Assert.Equal(20, Data.Gold);
            Assert.NotNull(Shop.Items[2].ItemDataL);
        }

        [Fact]
        public void APartyItemRaisesEveryPartyHero()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            HeroDataRework captain = Recruit("captain", 1);
            Data.Gold = 5;
            OfferItem("Bow", 0);

            Drag(Shop.Items[0], Shop.Party[0]);

            // The bow's 2 ad is a party value, so both heroes show it, including the captain who
            // does not hold it.
            Assert.Equal(2, ItemManager.Instance.GetPartyAttributeValue("ad").Value);
            Assert.Equal(2, Stat(archer, "ad"));
            Assert.Equal(2, Stat(captain, "ad"));
        }
    }
}
