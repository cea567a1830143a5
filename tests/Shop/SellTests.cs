/*
 * Sells party heroes, shop offers and bag items by dragging them onto the Maw or by shift and
 * right-click. The tests check gold, synergy tokens and the bag after each sale. Boxes and tickets
 * are also sold, and the tests check what they put into the bag and into the shop offers. The king
 * and the first layer are checked as cases where a sale is refused.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Shop
{
    public class SellTests : ShopTest
    {
        // Job 23: a party hero and a bagged item are dragged onto the Maw.
        [Fact]
        public void APartyHeroOrItemDroppedOnTheMawIsSoldForGoldAndTokens()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            Data.Gold = 5;
            Drag(OfferItem("Sword"), Shop.Party[0]);
            ItemData sword = archer.GetItems()[0];
            Drag(OfferItem("Shield", 1), Shop.Bag[0]);
            // Gold is reset to 0 after buying so that the asserts count only what the two sales
            // pay.
            Data.Gold = 0;

            Drag(Shop.Party[0], Shop.Maw);
            Drag(Shop.Bag[0], Shop.Maw);

            Assert.True(Party[0] == null);
            Assert.Null(Shop.Party[0].HeroDataL);
            // Each of the two sales pays 1 gold.
            Assert.Equal(1 + 1, Data.Gold);
            Assert.Equal(1, Tokens(Synergy("hothands")));
            Assert.Equal(1, Tokens(Synergy("tough")));
            Assert.Null(BagData.Instance.GetItemInIndex(0));
            // The hero is sold first, while the shield still fills bag cell 0, so its equipped
            // sword lands in cell 1. Selling the shield then empties cell 0.
            Assert.Same(sword, BagData.Instance.GetItemInIndex(1));
            AssertClean();
        }

        [Fact]
        public void SellingFromTheShopChargesTheDifferenceAndNeverTheKingNorOnTheFirstLayer()
        {
            OpenShop();
            Data.Gold = 3;
            ShopHero offer = Offer("captain");
            Drag(offer, Shop.Maw);
            // Selling an offer straight from the shop costs gold instead of paying it: gold drops
            // from 3 to 1 and the cell is emptied.
            Assert.Equal(1, Data.Gold);
            Assert.Null(offer.HeroDataL);
            Assert.Equal(1, Tokens(Synergy("protagonist")));

            Drag(OfferItem("Crown"), Shop.Maw);
            // The Crown offer is refused: the cell keeps its item and the gold is unchanged.
            Assert.NotNull(Shop.Items[0].ItemDataL);
            Assert.Equal(1, Data.Gold);
            Drag(OfferItem("Sword", 1), Shop.Maw);
            Assert.Null(Shop.Items[1].ItemDataL);
            Assert.Equal(0, Data.Gold);

            Drag(Shop.Party[4], Shop.Maw);
            // Party cell 4 is the king's slot, so the drop leaves the king in the party.
            Assert.Equal("king", Party[4].ID);

            // The layer is changed on the already open shop, without reopening it, so the
            // first-layer rule is checked against the current scene.
            MapGlobalInfo.LoadSavableData(new Newtonsoft.Json.Linq.JObject { ["actualLayer"] = 0 });
            HeroDataRework hero = Recruit("cleric", 1);
            Drag(Shop.Party[1], Shop.Maw);
            Assert.Same(hero, Party[1]);
        }

        [Fact]
        public void ShiftRightClickSellsAnItem()
        {
            OpenShop();
            Data.Gold = 2;
            Drag(OfferItem("Shield"), Shop.Bag[3]);
            // The shift action is held down through the input system's test controls while a
            // right-button pointer-down reaches bag cell 3.
            InputManager.PlayerControls.ShopActions.Shift.Press();

            Pointer.Run(() => ExecuteEvents.Execute(Shop.Bag[3].gameObject, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }, ExecuteEvents.pointerDownHandler));
            InputManager.PlayerControls.ShopActions.Shift.Release();

            Assert.Null(BagData.Instance.GetItemInIndex(3));
            Assert.Equal(1, Data.Gold);
        }

        [Fact]
        public void BoxesOpenIntoTheBagByTier()
        {
            OpenShop();
            // Boxes are instantiated under the bag's item holder and sent to the bag, and two
            // frames let the cells show them. The Lootbox lands in cell 0 and the Present in cell
            // 1.
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Lootbox"), BagData.Instance.ItemHolder));
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Present"), BagData.Instance.ItemHolder));
            Engine.RunFrames(2);

            Drag(Shop.Bag[0], Shop.Maw);
            // Consumables are compared by rarity only, so the check does not depend on which
            // consumables came out.
            Assert.Equal(new[] { "Staff", "Present", "consumable", "consumable" }, Bag().Take(4).Select(x => x.Rarity == "consumable" ? x.Rarity : x.Name));
            Drag(Shop.Bag[1], Shop.Maw);

            // After the Present is sold, the bag reads epic, rare, two consumables and then
            // common.
            Assert.Equal(new[] { "epic", "rare", "consumable", "consumable", "common" }, Bag().Take(5).Select(x => x.Rarity));
            Assert.Equal(3 + 2 + 2, Data.Gold);
            AssertClean();
        }

        [Fact]
        public void TicketsRerollTheShopGoldenOrWithTheBag()
        {
            OpenShop();
            Drag(OfferItem("Shield"), Shop.Bag[0]);
            ItemData shield = BagData.Instance.GetItemInIndex(0);
            // The bag holds the shield in cell 0, the Golden Ticket in 1, the Dice in 2 and the
            // Bow in 3.
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Golden Ticket"), BagData.Instance.ItemHolder));
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Dice"), BagData.Instance.ItemHolder));
            BagData.Instance.SendItemToBag(Object.Instantiate(Item("Bow"), BagData.Instance.ItemHolder));
            Engine.RunFrames(2);

            Drag(Shop.Bag[1], Shop.Maw);
            // Selling the Golden Ticket fills every item offer with Crown and makes every hero
            // offer level 3.
            Assert.All(Shop.Items, x => Assert.Equal("Crown", x.ItemDataL.Name));
            Assert.All(Shop.Heroes, x => Assert.Equal(3, x.HeroDataL.Level));

            // Selling the Dice rerolls the shop back to level 1 heroes. It also replaces the
            // bagged shield with a new common item and the bow with a rare one, leaves its own
            // cell 2 empty and clears the lock.
            Drag(Shop.Bag[2], Shop.Maw);
            Assert.All(Shop.Heroes, x => Assert.Equal(1, x.HeroDataL.Level));
            Assert.NotSame(shield, BagData.Instance.GetItemInIndex(0));
            Assert.Equal("common", BagData.Instance.GetItemInIndex(0).Rarity);
            Assert.Null(BagData.Instance.GetItemInIndex(2));
            Assert.Equal("rare", BagData.Instance.GetItemInIndex(3).Rarity);
            Assert.False(Data.Locked);
            AssertClean();
        }

        /// <summary>
        /// Where(x =&gt; x) uses Unity's object-to-bool conversion, which drops both empty cells
        /// and destroyed items, so positions in the list are not bag cell indexes.
        /// </summary>
        private static System.Collections.Generic.List<ItemData> Bag() => BagData.Instance.GetBagItems().Where(x => x).ToList();
    }
}
