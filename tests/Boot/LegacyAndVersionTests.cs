/*
 * Writes save data in older forms and checks how the boot handles it. A plain-JSON legacy file and
 * a PlayerPrefs difficulty are folded into the new encrypted files. The version and layer stamped
 * by one run decide, on the next run, whether Continue is offered and whether the save counts as
 * compatible while it loads.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.BootSave
{
    public class LegacyAndVersionTests : BootTest
    {
        [Fact]
        public void ALegacySaveIsMigratedThroughEachManagerAndRewrittenInTheNewForm()
        {
            Directory.CreateDirectory(Saves);
            // It is written unencrypted under the old name pattern, directly in Saves rather than
            // in a slot folder.
            File.WriteAllText(Path.Combine(Saves, "Save_1_201901010000000000.king"), new JObject
            {
                { "timestamp", "201901010000000000" },
                { "SkinManager", new JObject { { "SkinCurrency", 4 }, { "HalloweenCurrencyLegacy", 2 }, { "XmasCurrency", 3 } } },
                { "achievements", new JObject { { "AchievementProgress", new JObject { { "achievement_1", 1 } } } } }
            }.ToString());
            // The difficulty is kept outside the file; the test expects it to move into the slot
            // save and the key to be deleted.
            PlayerPrefs.SetInt("Difficulty", (int)DifficultyOptions.Hard);

            Start();

            Assert.Contains("LEGACY LOCAL LOAD", Log);
            Assert.Single(Directory.GetFiles(Path.Combine(DataPath, "LegacySaves"), "LegacySave_*.king"));
            JObject global = Read(GlobalFiles.Last());
            Assert.Null(global["LegacyLoad"]);
            Assert.Equal(4, (int)global["SkinManager"]["SkinCurrency"]);
            // 5 equals the legacy file's two seasonal currencies added together, 2 + 3.
            Assert.Equal(5, SkinManager.LegacyCurrency);
            Assert.Equal((int)DifficultyOptions.Hard, (int)Read(SlotFiles(1).Last())["Campaign"]["DifficultyManager"]["Difficulty"]);
            Assert.False(PlayerPrefs.HasKey("Difficulty"));
            // achievement_1 at progress 1 shows up as achievement 0 complete, and nothing marks
            // achievement 1.
            Assert.True(ConnectionManager.AchievementConnection.GetComplete(0));
            Assert.False(ConnectionManager.AchievementConnection.GetComplete(1));
            AssertRanClean();
        }

        [Theory]
        [InlineData("1.2x", "1.2x", 3, true)]
        [InlineData("1.2x", "1.3", 3, true)]
        [InlineData("1.3", "1.3", 0, false)]
        public void ContinueIsOfferedForACompatibleSavePastLayer0(string savedBy, string runBy, int layer, bool canContinue)
        {
            SaveAtLayer(savedBy, layer);
            Application.version = runBy;
            Restart();
            // The flag is preset to the opposite of the expected value, so the assertion fails
            // unless the new controller writes it itself.
            CanContinueController.CanContinue = !canContinue;
            new GameObject("Menu").AddComponent<CanContinueController>();
            Assert.Equal(canContinue, CanContinueController.CanContinue);
        }

        [Theory]
        [InlineData("1.2x", true)]
        [InlineData("1.3x", false)]
        public void ADevBuildFindsOnlyASaveFromItsOwnVersionCompatibleAsItLoads(string runBy, bool compatibleAtLoad)
        {
            SaveAtLayer("1.2x", 3);
            Application.version = runBy;
            // This is Restart spelled out without its wait, so the handler below is attached
            // before loading starts.
            Engine.Reset();
            Boot.SetBuildScenes();
            Boot.ReloadDomain();
            Boot.BuildBootScene();
            bool? compatible = null;
            // Right after SaveVersion, the first manager, has loaded; the boot's SaveAll stamps the running version later.
            WickedSaveManager.OnLoadUpdate += _ => compatible ??= SaveVersion.Instance.IsCompatibleVersion();
            Assert.True(Engine.RunUntil(() => InMenu, 600));
            Assert.Equal(compatibleAtLoad, compatible);
        }

        private void SaveAtLayer(string version, int layer)
        {
            Application.version = version;
            Start();
            MapGlobalInfo.LoadSavableData(new JObject { { "actualLayer", layer } });
            WickedSaveManager.Instance.SaveAll();
        }
    }
}
