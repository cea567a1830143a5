/*
 * Tests rearranging inside the shop by dragging. Moving a hero to an empty slot moves it, and
 * dropping it on an occupied slot swaps the two, with front or back tags following the slot. Items
 * move between a hero's slot and the bag, and stats follow the item's holder. A position-bound
 * item counts only in its slot, food is eaten on the hero, a second item replaces the only item
 * slot, and a locked hero cannot move.
 */
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    public class ArrangeTests : ShopTest
    {
        // Job 25: heroes are dragged between the four slots, items between heroes and the bag.
        [Fact]
        public void HeroesSwapSlotsAndItemsMoveBetweenHeroesAndTheBag()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            HeroDataRework captain = Recruit("captain", 1);
            // Three gold is enough to buy the sword, which is then equipped on the archer.
            Data.Gold = 3;
            Drag(OfferItem("Sword"), Shop.Party[0]);

            Drag(Shop.Party[0], Shop.Party[2]);
            // == is used so that a destroyed hero object also counts as an empty slot.
            Assert.True(Party[0] == null);
            Assert.Same(archer, Party[2]);
            Assert.Same(archer, Shop.Party[2].HeroDataL);
            Assert.Null(Shop.Party[0].HeroDataL);
            // Slot 2 gives the "back" tag and removes "front".
            Assert.Contains("back", archer.GetComponent<EntityController>().Tags);
            Assert.DoesNotContain("front", archer.GetComponent<EntityController>().Tags);

            // Dropping onto an occupied slot swaps the heroes: the archer goes to 1, and the
            // captain takes slot 2 and its back tag.
            Drag(Shop.Party[2], Shop.Party[1]);
            Assert.Same(archer, Party[1]);
            Assert.Same(captain, Party[2]);
            Assert.Contains("back", captain.GetComponent<EntityController>().Tags);

            ItemData sword = archer.GetItems()[0];
            // A hero's item cells are only active while hovered, so the drag source is hovered
            // first.
            Hover(Shop.Party[1]);
            Assert.True(Shop.Party[1].heroItems.GetItems()[0].gameObject.activeInHierarchy);
            Drag(Shop.Party[1].heroItems.GetItems()[0], Shop.Bag[0]);
            Assert.Same(sword, BagData.Instance.GetItemInIndex(0));
            Assert.Null(archer.GetItems()[0]);
            // With the sword in the bag, the archer's ad drops to 0. Below, the captain gains the
            // sword's 5 ad.
            Assert.Equal(0, Stat(archer, "ad"));

            Drag(Shop.Bag[0], Shop.Party[2]);
            Assert.Same(sword, captain.GetItems()[0]);
            Assert.Null(BagData.Instance.GetItemInIndex(0));
            Assert.Equal(5, Stat(captain, "ad"));
            AssertClean();
        }

        [Fact]
        public void APositionItemCountsOnlyInItsSlot()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            Data.Gold = 2;
            // The lance gives the archer 4 ad in slot 0. Moved to slot 3, it gives 0.
            Drag(OfferItem("Lance"), Shop.Party[0]);
            Assert.Equal(4, Stat(archer, "ad"));

            Drag(Shop.Party[0], Shop.Party[3]);

            Assert.Equal(0, Stat(archer, "ad"));
        }

        [Fact]
        public void AFoodIsEatenAnItemSwapsWithTheOnlySlotAndALockedHeroStays()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            // Items are instantiated under the bag's holder and then sent to bag cells 0, 1 and 2
            // in this order. The two frames let the cells show them.
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Apple"), BagData.Instance.ItemHolder));
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Shield"), BagData.Instance.ItemHolder));
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Sword"), BagData.Instance.ItemHolder));
            Engine.RunFrames(2);

            // The apple leaves the bag and is not equipped, and its effect shows as 10 hp.
            Drag(Shop.Bag[0], Shop.Party[0]);
            Assert.Null(BagData.Instance.GetItemInIndex(0));
            Assert.Null(archer.GetItems()[0]);
            Assert.Equal(10, Stat(archer, "hp"));
            Assert.DoesNotContain(Log, line => line.Contains("Clip not found"));

            ItemData shield = BagData.Instance.GetItemInIndex(1);
            ItemData sword = BagData.Instance.GetItemInIndex(2);
            Drag(Shop.Bag[1], Shop.Party[0]);
            // The hero has one item slot, so the sword pushes the shield back to the bag at the
            // sword's old index 2.
            Drag(Shop.Bag[2], Shop.Party[0]);
            Assert.Equal(new[] { sword, null, null }, archer.GetItems());
            Assert.Same(shield, BagData.Instance.GetItemInIndex(2));
            // The hp is still only the apple's 10 once the shield is out, and the sword adds 5 ad.
            Assert.Equal((10f, 5f), (Stat(archer, "hp"), Stat(archer, "ad")));

            Shop.Party[0].Locked = true;
            Drag(Shop.Party[0], Shop.Party[1]);
            Assert.Same(archer, Party[0]);
            Assert.True(Party[1] == null);
        }
    }
}
