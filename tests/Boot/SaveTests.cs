/*
 * Exercises the save paths after a full boot. A UI save button, an autosave on a difficulty change
 * and quitting each write encrypted timestamped files plus plain cloud copies. Restarts over the
 * same data folder then show which copy wins, how the slot number is clamped, how many files are
 * kept and how data from another version is repaired. Most tests edit files through BootTest's
 * Read and Write before restarting.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.BootSave
{
    public class SaveTests : BootTest
    {
        /// <summary>
        /// This is the newest file because names carry the timestamp and Files sorts by name.
        /// </summary>
        private JObject NewestSlot => Read(SlotFiles(1).Last());

        [Fact]
        public void SaveButtonAutosaveAndQuitWriteEncryptedLocalFilesAndCloudCopies()
        {
            Start();
            var saveButton = new GameObject("Save").AddComponent<Button>();
            UnityEventTools.AddPersistentListener(saveButton.onClick, saveButton.gameObject.AddComponent<JustSaveButton>().Save);
            // A short pause gives this save a later timestamp, and so a later-sorting file name,
            // than the file written during boot.
            Thread.Sleep(2);
            ExecuteEvents.Execute(saveButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

            string newest = SlotFiles(1).Last();
            // Plain JSON parsing fails on the newest slot file, so it is stored encrypted, yet it
            // decrypts to the saved data.
            Assert.Throws<JsonReaderException>(() => JObject.Parse(File.ReadAllText(newest)));
            Assert.True((bool)Read(newest)["Campaign"]["ShopData"]["ShopSave"]);
            // The cloud copies have fixed names without timestamps and parse as plain JSON;
            // matching timestamps tie each one to the local file just written.
            JObject cloudSlot = JObject.Parse(File.ReadAllText(CloudFile("LocalSave_1")));
            JObject cloudGlobal = JObject.Parse(File.ReadAllText(CloudFile("GlobalSave")));
            Assert.Equal((string)Read(newest)["timestamp"], (string)cloudSlot["timestamp"]);
            Assert.Equal((string)Read(GlobalFiles.Last())["timestamp"], (string)cloudGlobal["timestamp"]);

            // An autosave: changing the difficulty saves the run.
            Thread.Sleep(2);
            DifficultyManager.SetDifficultyEnum(DifficultyOptions.Hard);
            Assert.Equal((int)DifficultyOptions.Hard, (int)NewestSlot["Campaign"]["DifficultyManager"]["Difficulty"]);

            long playtime = (long)Read(GlobalFiles.Last())[WickedSaveManager.PlaytimeKey];
            Thread.Sleep(30);
            Application.Quit();
            Assert.True(Engine.QuitRequested);
            // The test's arithmetic counts playtime in 100-nanosecond ticks: 30 ms of sleep is 30
            // × 10000 = 300000 ticks, and quitting must add at least that much to both files.
            Assert.True((long)Read(GlobalFiles.Last())[WickedSaveManager.PlaytimeKey] >= playtime + 30 * 10000);
            Assert.True((long)NewestSlot[WickedSaveManager.PlaytimeKey] >= playtime + 30 * 10000);
            AssertRanClean();
        }

        // Quitting while the splash screen still loads writes nothing over the saves.
        [Fact]
        public void QuittingWhileLoadingKeepsTheSaves()
        {
            Start();
            SkinManager.SkinCurrency = 4;
            WickedSaveManager.Instance.SaveAll();

            Engine.Reset();
            Boot.SetBuildScenes();
            Boot.ReloadDomain();
            Scene = Boot.BuildBootScene();
            Engine.Step();
            Application.Quit();
            Restart();
            Assert.Equal(4, SkinManager.SkinCurrency);
        }

        [Theory]
        [InlineData("cloud newer", 9)]
        [InlineData("same time", 4)]
        [InlineData("cloud only", 9)]
        [InlineData("local only", 4)]
        public void LoadTakesTheNewerOfTheLocalAndCloudCopiesAndTheLocalOnATie(string copies, int expectedCurrency)
        {
            Start();
            JObject global = Read(GlobalFiles.Last());
            // Both copies of the global save are removed first, so only the copies written below
            // can be found.
            foreach (string file in GlobalFiles)
            {
                File.Delete(file);
            }
            File.Delete(CloudFile("GlobalSave"));
            global["SkinManager"]["SkinCurrency"] = 4;
            global["timestamp"] = "202001010000000000";
            // The local copy holds 4 and the cloud copy holds 9. In "cloud newer" the cloud
            // timestamp is one higher; in "same time" the timestamps tie and the local 4 wins. The
            // other two cases write only one copy.
            if (copies != "cloud only")
            {
                Write(Path.Combine(Saves, "GlobalSave_202001010000000000.king"), global);
            }
            global["SkinManager"]["SkinCurrency"] = 9;
            global["timestamp"] = copies == "cloud newer" ? "202001010000000001" : "202001010000000000";
            if (copies != "local only")
            {
                File.WriteAllText(CloudFile("GlobalSave"), global.ToString());
            }

            Restart();
            Assert.Equal(expectedCurrency, SkinManager.SkinCurrency);
        }

        [Theory]
        [InlineData(7, 3)]
        [InlineData(0, 1)]
        public void TheSavedSlotIsClampedToOneToThree(int saved, int loaded)
        {
            Start();
            string file = GlobalFiles.Last();
            JObject global = Read(file);
            // Out-of-range slots are clamped on load (7 becomes 3, 0 becomes 1), and the clamped
            // value is saved back.
            global[WickedSaveManager.SaveSlotKey] = saved;
            Write(file, global);

            Restart();
            Assert.Equal(loaded, WickedSaveManager.CurrentSaveSlot);
            Assert.Equal(loaded, (int)Read(GlobalFiles.Last())[WickedSaveManager.SaveSlotKey]);
        }

        [Fact]
        public void OnlyTheNewestThreeFilesOfEachKindAreKept()
        {
            Start();
            var written = GlobalFiles.Select(Path.GetFileName).ToHashSet();
            for (int i = 0; i < 4; i++)
            {
                Thread.Sleep(2);
                // Four saves on top of the boot's save produce more than three global files; only
                // the three names that sort last remain.
                WickedSaveManager.Instance.SaveAll();
                written.UnionWith(GlobalFiles.Select(Path.GetFileName));
            }

            Assert.Equal(written.OrderBy(n => n).TakeLast(3), GlobalFiles.Select(Path.GetFileName));
            // Each slot file shares its timestamp with a global file, so the two kinds are written
            // and pruned together.
            Assert.Equal(GlobalFiles.Select(f => Path.GetFileName(f).Replace("GlobalSave_", "LocalSave_1_")), SlotFiles(1).Select(Path.GetFileName));
        }

        // Saves that another version wrote: a run left in the event zone with tokens of a synergy the game no longer has,
        // and equipped skins for only some heroes. They load into the menu, keep the other heroes' default skins and save again.
        [Fact]
        public void SavesFromAnotherVersionLoadAndSaveAgain()
        {
            Start();
            string slotFile = SlotFiles(1).Last(), globalFile = GlobalFiles.Last();
            JObject slot = Read(slotFile), global = Read(globalFile);
            // Zone, token and skin values the current game does not accept are written back
            // encrypted before the restart.
            slot["Campaign"]["ZonesManager"]["CurrentZone"] = (int)ZoneId.Halloween;
            slot["Campaign"]["ShopData"]["Tokens"] = new JArray(new JObject { ["SynergyName"] = "gone", ["Quantity"] = 2 });
            global["SkinManager"]["equippedSkins"] = new JObject { ["king"] = 1 };
            Write(slotFile, slot);
            Write(globalFile, global);

            Restart();
            Assert.Equal(ZonesManager.Instance.EventZone, ZonesManager.Instance.CurrentZone);
            Assert.Empty(ShopData.Instance.GetTokens());
            // The hero second in HeroDataManager.HeroIDOrder had no entry, so it keeps index 0.
            Assert.Equal((1, 0), (SkinManager.GetHeroEquippedSkinIndex("king"), SkinManager.GetHeroEquippedSkinIndex(HeroDataManager.HeroIDOrder[1])));
            WickedSaveManager.Instance.SaveAll();
            AssertRanClean();
        }
    }
}
