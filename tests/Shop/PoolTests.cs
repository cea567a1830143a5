/*
 * Tests the pool editor that shapes what the shop offers. In the item pool, toggled cells become
 * favourite or banned once saved, and the common tier then draws only Sword. In the hero pool a
 * toggle takes a hero out of the pool and the shop's offers at once. Randomizing keeps the cells'
 * selection in step with the pool. The ban button bans every item except Sword, clearing a
 * favourite, and a second press lifts all the bans.
 */
using System.Linq;
using Xunit;

namespace Tests.Shop
{
    public class PoolTests : ShopTest
    {
        // Job 29: items are favoured or banned in the item pool, heroes taken out of the hero pool, and the shop follows.
        [Fact]
        public void ThePoolEditorShapesWhatTheShopOffers()
        {
            OpenShop(0);
            var (heroes, items) = Shop.OpenPools();
            // Thirteen heroes and these six items are the full pools before any change.
            Assert.Equal(13, heroes.cells.Count);
            Assert.Equal(new[] { "Sword", "Shield", "Lance", "Bow", "Staff", "Crown" }, items.cells.Select(x => x.data.Name));

            items.cells.First(x => x.data.Name == "Staff").Toggle();
            items.cells.First(x => x.data.Name == "Shield").Toggle();
            items.cells.First(x => x.data.Name == "Lance").Toggle();
            // Item choices take effect only on Save.
            items.Save();

            Assert.True(ItemManager.IsItemFavorite(Item("Staff")));
            Assert.True(ItemManager.IsItemPlayerRemoved(Item("Shield")));
            // Twenty draws all give Sword, so each other common item is expected to be out of the
            // draw.
            Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal("Sword", ItemManager.Instance.GetRandomOfTier("common").Name));

            HeroCellPool doctor = heroes.cells.First(x => x.data.ID == "plaguedoctor");
            doctor.Toggle();
            Assert.False(HeroDataManager.IsHeroInPool(doctor.data));
            Assert.Equal(12, HeroDataManager.GetHeroPool().Count);
            // The shop's current offers already exclude the removed doctor.
            Assert.All(Shop.Heroes, x => Assert.NotEqual("plaguedoctor", x.HeroDataL.ID));
            heroes.cells.First(x => x.data.ID == "archer").Toggle();
            // Toggling the archer leaves the pool at 12.
            Assert.Equal(12, HeroDataManager.GetHeroPool().Count);
            doctor.Toggle();
            Assert.True(HeroDataManager.IsHeroInPool(doctor.data));
            Assert.Equal(13, HeroDataManager.GetHeroPool().Count);

            heroes.RandomizePool();
            Assert.Equal(12, HeroDataManager.GetHeroPool().Count);
            // After randomizing, each cell's selected flag must match whether its hero is in the
            // pool.
            Assert.All(heroes.cells, x => Assert.Equal(HeroDataManager.IsHeroInPool(x.data), x.selected));
            AssertClean();
        }

        [Fact]
        public void TheBanButtonBansEveryItemButTheBasicOnesThenLiftsTheBans()
        {
            OpenShop(0);
            ItemPool items = Shop.OpenPools().items;
            items.cells.First(x => x.data.Name == "Bow").Toggle();

            items.ToggleBanButton();
            // Sword is the one item left unbanned, and Bow's favourite is cleared by the ban.
            Assert.Equal(new[] { "Shield", "Lance", "Bow", "Staff", "Crown" }, items.cells.Where(x => ItemManager.IsItemPlayerRemoved(x.data)).Select(x => x.data.Name));
            Assert.False(ItemManager.IsItemFavorite(Item("Bow")));

            items.ToggleBanButton();
            Assert.DoesNotContain(items.cells, x => ItemManager.IsItemPlayerRemoved(x.data));
        }
    }
}
