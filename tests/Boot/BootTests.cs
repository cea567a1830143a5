/*
 * Boots the game with a hook on each load update that records the splash text and progress, and
 * checks the global and slot-1 files saved once the menu is reached. It then changes skin
 * currency, a zone's crowns and shop gold, saves, restarts over the same data folder and checks
 * that all three came back.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.BootSave
{
    public class BootTests : BootTest
    {
        [Fact]
        public void FirstStartLoadsEveryManagerAndWritesTheSavesThatTheSecondStartReads()
        {
            // These two steps are Start without its wait, so the load-update handler below is
            // attached before the first frame runs any loading.
            Boot.ReloadDomain();
            Scene = Boot.BuildBootScene();
            var text = (TMP_Text)Inspector.Get(Scene.Get<SplashScreen>(), "whatIsLoadingText");
            var slider = (Slider)Inspector.Get(Scene.Get<SplashScreen>(), "slider");
            var shown = new List<string>();
            var progress = new List<float>();
            WickedSaveManager.OnLoadUpdate += value =>
            {
                shown.Add(text.text);
                progress.Add(value);
            };
            Assert.True(Engine.RunUntil(() => InMenu, 600));

            // The splash names each manager as it loads, in the list's order, and the bar moves on after each one.
            List<string> keys = Boot.Savables.Select(t => ((IWickedSaveable)Scene.Get(t)).GetKey()).ToList();
            Assert.Equal(keys, shown.Take(keys.Count));
            // There is one update per manager plus a final one: with four managers the values are
            // 0, 0.25, 0.5, 0.75 and then 1.
            Assert.Equal(Enumerable.Range(0, keys.Count).Select(i => (float)i / keys.Count).Append(1f), progress);
            Assert.Equal(1f, slider.value);
            Assert.True(RunUntilReal(() => DuelServerComs.CurrentSeason == 7)); // OnLoadEnd reached the server

            JObject global = Read(GlobalFiles.Last());
            JObject slot = Read(SlotFiles(1).Last());
            Assert.Equal(1, (int)global[WickedSaveManager.SaveSlotKey]);
            Assert.Contains("SkinManager", global.Properties().Select(p => p.Name));
            Assert.Contains("ZonesManager", slot.Properties().Select(p => p.Name));
            Assert.Contains("ShopData", ((JObject)slot["Campaign"]).Properties().Select(p => p.Name));

            SkinManager.AwardCurrency(5);
            ZonesManager.Instance.CompleteZoneWithHero(ZoneId.Forest, DifficultyOptions.Hard, "king");
            ShopData.Instance.Gold = 42;
            // The save is made explicitly here so that the restart reads these values from disk.
            WickedSaveManager.Instance.SaveAll();
            int crowns = ZonesManager.GetZoneCrowns(ZoneId.Forest);
            Assert.NotEqual(0, crowns);
            Restart();

            Assert.Equal(5, SkinManager.SkinCurrency);
            Assert.Equal(crowns, ZonesManager.GetZoneCrowns(ZoneId.Forest));
            Assert.Equal(42, ShopData.Instance.Gold);
            AssertRanClean();
        }
    }
}
