using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.BootSave
{
    /// <summary>
    /// Starts the program as the player does (fresh statics, the boot scene, frames until the menu), with the duel
    /// server stand-in at hand; a restart keeps the data folder, as a second run of the program would.
    /// </summary>
    public abstract class BootTest : GameTest
    {
        private readonly DuelServerInstance server;
        protected BootScene Scene;

        protected BootTest()
        {
            server = DuelServerHost.Start("http://127.0.0.1:0", new DuelServerSettings { Season = 7 });
            Environment.SetEnvironmentVariable("DUEL_SERVER_URL", server.ApiUrl);
        }

        public override void Dispose()
        {
            base.Dispose();
            Environment.SetEnvironmentVariable("DUEL_SERVER_URL", null);
            server.Dispose();
        }

        protected string Saves => Path.Combine(DataPath, "Saves");
        protected string[] GlobalFiles => Files(Saves, "GlobalSave_*.king");

        protected static bool InMenu => WickedSaveManager.Instance && WickedSaveManager.Instance.DoneLoading && SceneManager.GetActiveScene().name == "Menu";

        protected void Start()
        {
            Boot.ReloadDomain();
            Scene = Boot.BuildBootScene();
            Assert.True(Engine.RunUntil(() => InMenu, 600));
        }

        protected void Restart()
        {
            Engine.Reset();
            Boot.SetBuildScenes();
            Start();
        }

        protected string[] SlotFiles(int slot) => Files(Path.Combine(Saves, "Save Slot " + slot), $"LocalSave_{slot}_*.king");

        protected static string[] Files(string folder, string pattern) => Directory.GetFiles(folder, pattern).OrderBy(Path.GetFileName).ToArray();

        /// <summary>
        /// A save file as the game reads it: encrypted in builds.
        /// </summary>
        protected static JObject Read(string file) => JObject.Parse(new SimpleEncrypt().Decrypt(File.ReadAllText(file)));

        protected static void Write(string file, JObject data) => File.WriteAllText(file, new SimpleEncrypt().Encrypt(data.ToString()));

        protected string CloudFile(string name) => Path.Combine(DataPath, "steam", "remote", name);

        protected void AssertRanClean() => Assert.DoesNotContain(Log, line => line.StartsWith("Exception:"));
    }
}
