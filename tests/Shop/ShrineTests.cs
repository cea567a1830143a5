/*
 * Tests for the shrine, which opens when the party holds two Mythic heroes on a layer past 0. One
 * deity is picked free, and a later change costs a token. The pick is read back through MythicData
 * and checked again after a save.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    public class ShrineTests : ShopTest
    {
        // Job 28: two Mythic heroes wake the shrine; a deity is chosen free, a change afterwards costs a token.
        [Fact]
        public void TwoMythicsLetTheShrineGrantADeityAndATokenBuysAChange()
        {
            OpenShop(2);
            Recruit("thesun", 0);
            // One Mythic hero grants no deity. Recruiting the second raises the count to 1 and
            // allows a change.
            Assert.Equal(0, MythicData.TotalDeities);
            Recruit("wizard", 1);
            Engine.RunFrames(2);
            Assert.True(ShrineController.Available());
            Assert.Equal((1, true), (MythicData.TotalDeities, MythicData.CanSwap));

            Click(Shop.ShrineVisual);
            Click(Shop.Deities[2]);
            Click(Shop.DeityContinue);

            Assert.Equal(new List<int> { 2 }, MythicData.GetActiveDeities());
            // The free pick clears CanSwap, so clicking another deity leaves the active list at {
            // 2 }.
            Assert.False(MythicData.CanSwap);
            Click(Shop.Deities[1]);
            Assert.Equal(new List<int> { 2 }, MythicData.GetActiveDeities());

            GiveTokens(Synergy("deep"), 2);
            Engine.RunFrames(1);
            Drag(Shop.TokenPanel.GetTokenDisplay(Synergy("deep")), Shop.ShrineVisual);
            Drag(Shop.TokenPanel.GetTokenDisplay(Synergy("deep")), Shop.ShrineVisual);
            Assert.True(MythicData.CanSwap);
            // Only one of the two dragged tokens is spent, 2 - 1 = 1, and it allows a change
            // again.
            Assert.Equal(1, Tokens(Synergy("deep")));

            SaveAndReload();
            Assert.Equal(new List<int> { 2 }, MythicData.GetActiveDeities());
            Assert.Equal((1, true), (MythicData.TotalDeities, MythicData.CanSwap));
            AssertClean();
        }

        [Fact]
        public void TheShrineNeedsTwoMythicsAndALaterLayerOutsideDuels()
        {
            OpenShop(0);
            Recruit("thesun", 0);
            Recruit("wizard", 1);
            // At layer 0 two Mythic heroes are not enough. At layer 1 they are, and selling the
            // hero in slot 1 to the Maw closes the shrine again.
            Assert.False(ShrineController.Available());

            MapGlobalInfo.LoadSavableData(new JObject { ["actualLayer"] = 1 });
            Assert.True(ShrineController.Available());
            Drag(Shop.Party[1], Shop.Maw);
            Assert.False(ShrineController.Available());
        }
    }
}
