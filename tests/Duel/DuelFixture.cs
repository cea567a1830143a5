using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Duel
{
    /// <summary>
    /// The game booted against the duel server stand-in (its own free loopback port) with the local Steam user, and
    /// the duel pieces of the menu and duel scenes as their scene files would hold them, built when a scene loads.
    /// </summary>
    public abstract class DuelTest : GameTest
    {
        protected DuelServerInstance Server;
        protected BootScene Game;
        protected ChangeGameMode Modes;
        protected Button DuelButton;
        protected Toggle SignToggle;
        protected Button ContinueButton;

        protected DuelTest()
        {
            SceneManager.sceneLoaded += BuildScene;
        }

        public override void Dispose()
        {
            SceneManager.sceneLoaded -= BuildScene;
            base.Dispose();
            Server?.Dispose();
            Environment.SetEnvironmentVariable("DUEL_SERVER_URL", null);
        }

        protected static string ActiveScene => SceneManager.GetActiveScene().name;

        protected static DuelServerComs.ConnectionState State => (DuelServerComs.ConnectionState)Field(typeof(DuelServerComs), "currentState");

        protected WarningManager Warning => Game.Get<WarningManager>();

        protected string WarningText => ((TMP_Text)Inspector.Get(Warning, "message")).text;

        protected void AssertRanClean() => Assert.True(!Log.Any(l => l.StartsWith("Exception:")), string.Join("\n", Log.Where(l => l.StartsWith("Exception:"))));

        /// <summary>
        /// Starts the server, then the program on it, up to the menu.
        /// </summary>
        protected void Play(DuelServerSettings settings = null)
        {
            Server = DuelServerHost.Start("http://127.0.0.1:0", settings ?? new DuelServerSettings());
            Environment.SetEnvironmentVariable("DUEL_SERVER_URL", Server.ApiUrl);
            Launch();
        }

        /// <summary>
        /// The program started again on the same data folder and server.
        /// </summary>
        protected void Restart()
        {
            Engine.Reset();
            Boot.ReloadDomain();
            Boot.SetBuildScenes();
            SceneManager.sceneLoaded += BuildScene;
            Launch();
        }

        /// <summary>
        /// A won duel run: each turn records the party (DuelSpawnerHub), the end stores the run and counts the win
        /// (CombatSpawner.DuelWin); true when the win asked for Ranked.
        /// </summary>
        protected static bool WinRun()
        {
            for (int turn = 0; turn < DuelProgressManager.MaxTurns; turn++)
            {
                DuelServerComs.Instance.ProgressRun();
            }
            DuelDatabase.CompleteRun(true);
            return DuelRankManager.Victory();
        }

        /// <summary>
        /// Another player as the server keeps them, with won runs in a bracket: turn i is fought by heroes[i] in front.
        /// </summary>
        protected static JObject Rival(string id, string name, string bracket, int runs, params string[] heroes) => new JObject
        {
            ["playerID"] = id,
            ["playerName"] = name,
            ["playerIcon"] = 0,
            ["playerBorder"] = 0,
            ["playerPlatform"] = 0,
            ["runs"] = new JArray(Enumerable.Range(0, runs).Select(r => new JObject
            {
                ["partyID"] = id + "-run" + r,
                ["bracket"] = bracket,
                ["victory"] = true,
                ["turns"] = new JArray(heroes.Select(h => new JObject { ["front"] = new JObject { ["id"] = h, ["level"] = 2, ["xp"] = 0, ["items"] = new JArray() } })),
            })),
        };

        /// <summary>
        /// A seed file of the server: the players it knows when it starts.
        /// </summary>
        protected string Seed(params JObject[] players)
        {
            Directory.CreateDirectory(DataPath);
            string file = Path.Combine(DataPath, "seed.jsonl");
            File.WriteAllLines(file, players.Select(p => p.ToString(Newtonsoft.Json.Formatting.None)));
            return file;
        }

        private void Launch()
        {
            Game = Boot.BuildBootScene();
            Until(() => ActiveScene == "Menu" && Game.Get<WickedSaveManager>().DoneLoading);
        }

        /// <summary>
        /// Ticks "I agree" on the terms form and waits for the duel login to let play go on.
        /// </summary>
        protected void SignTerms()
        {
            Click(SignToggle);
            Until(() => DuelServerComs.CanPlay);
        }

        /// <summary>
        /// Picks duels in the menu's mode carousel, and signs the terms there if the login still waits for them.
        /// </summary>
        protected void EnterDuels()
        {
            Modes.SelectGameMode("Duel");
            Until(() => ActiveScene == "Duel First");
            if (!DuelServerComs.TermSigned)
            {
                SignTerms();
            }
        }

        /// <summary>
        /// Waits for the start to have merged the unranked bracket file that the server names now.
        /// </summary>
        protected void WaitForBracket()
        {
            using var http = new HttpClient();
            var ask = new StringContent("{\"info\":0}", Encoding.UTF8, "application/json");
            string name = (string)JObject.Parse(http.PostAsync(Server.ApiUrl + "ServerData", ask).Result.Content.ReadAsStringAsync().Result)["brackets"]["bronze"]["fileName"];
            Until(() => (string)Field(typeof(DuelDatabase), "bracketFileNameUnranked") == name && (bool)Field(typeof(DuelDatabase), "UpToDateUnranked"));
        }

        /// <summary>
        /// Runs frames until done, at most a few hundred a second so that server replies arrive within the game's
        /// own timers.
        /// </summary>
        protected void Until(Func<bool> done, double seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "Timed out; log:\n" + string.Join("\n", Log.TakeLast(20)));
                Engine.Step();
                Thread.Sleep(3);
            }
        }

        protected static void Click(Component target) =>
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        protected static object Field(Type type, string name) =>
            type.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(null);

        private void BuildScene(Scene scene, LoadSceneMode mode)
        {
            switch (scene.name)
            {
                case "Menu":
                    var menu = new GameObject("Game Modes");
                    menu.SetActive(false);
                    Modes = menu.AddComponent<ChangeGameMode>();
                    Modes.ZoneUI = Boot.Ui<TextMeshProUGUI>(menu, "Zone");
                    Modes.CrownsUI = Boot.Ui<TextMeshProUGUI>(menu, "Crowns");
                    Modes.DuelProgressUI = Boot.Ui<TextMeshProUGUI>(menu, "Duel Progress");
                    Modes.DuelBannerUI = Boot.Ui<Image>(menu, "Duel Banner");
                    Modes.DuelRankBanners = new List<Sprite> { BootAssets.Sprite("Banner") };
                    Modes.TrphyListUI = new List<TextMeshProUGUI>();
                    Modes.ZoneUIJkjk = Boot.Ui<TextMeshProUGUI>(menu, "Zone JKJK");
                    DuelButton = Boot.Ui<Button>(menu, "Duel Button");
                    UnityEventTools.AddPersistentListener(DuelButton.onClick, DuelButton.gameObject.AddComponent<DuelMainMenuButton>().Set("sceneName", "Duel First").Activate);
                    menu.SetActive(true);
                    Terms(false);
                    break;
                case "Duel Combat":
                    DuelCombat();
                    break;
                case "Duel First":
                case "Duel Shop":
                    Terms(true);
                    var login = new GameObject("Continue");
                    login.SetActive(false);
                    ContinueButton = login.AddComponent<Button>();
                    login.AddComponent<DuelLogInContinue>().Set("button", ContinueButton).Set("buttonText", Boot.Ui<TextMeshProUGUI>(login, "Text"));
                    login.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// The duel fight: the hub with a spawner per team, the loading curtain, the fight's spawner with its results
        /// screen, the MVP token and the death triggers.
        /// </summary>
        private static void DuelCombat()
        {
            var roots = new[] { "Duel", "Loading", "Combat Spawner", "End Combat Token", "Death Triggers" }.Select(n => new GameObject(n)).ToList();
            roots.ForEach(r => r.SetActive(false));
            roots[0].AddComponent<AttributeController>();
            DuelSpawner Side(int team) => Boot.Child(roots[0], "Team " + team).AddComponent<DuelSpawner>().Set("team", team);
            roots[0].AddComponent<DuelSpawnerHub>().Set("playerSpawner", Side(1)).Set("enemySpawner", Side(2))
                .Set("immortalitySkill", Boot.Child(roots[0], "Immortality").AddComponent<ToogleGameObjectsSkill>());

            var art = Boot.Child(roots[1], "Hero Art").AddComponent<HeroRoatingAnimation>().Set("hero", Boot.Ui<Image>(roots[1], "Hero"));
            roots[1].AddComponent<LoadingScreenController>().Set("loadingText", Boot.Ui<TextMeshProUGUI>(roots[1], "Loading"))
                .Set("countdownText", Boot.Ui<TextMeshProUGUI>(roots[1], "Countdown")).Set("background", Boot.Ui<Image>(roots[1], "Background"))
                .Set("heroRoatingAnimation", art);

            var results = BootAssets.Prefab("Duel Results");
            Boot.Child(results, "Canvas").AddComponent<Canvas>();
            var cards = Enumerable.Range(0, 8).Select(i => Boot.Child(results, "Hero " + i)).ToList();
            cards.ForEach(c => c.AddComponent<EndCombatHudHero>().Set("heroImage", Boot.Ui<Image>(c, "Portrait")));
            roots[2].AddComponent<CombatSpawner>().Set("endLevelScreenDuel", Inspector.Deserialize(results.AddComponent<EndCombatHudController>())
                .Set("mainText", Boot.Ui<TextMeshProUGUI>(results, "Title")).Set("characterDisplays", cards)
                .Set("incomeList", Boot.Child(results, "Income").AddComponent<EndCombatHudIncomeControl>()).Set("continueButton", Boot.LabelledButton(results, "Continue")))
                .Set("attributeControllerNana", Boot.Child(roots[2], "Nana").AddComponent<AttributeController>())
                .Set("attributeControllerHero", Boot.Child(roots[2], "Hero").AddComponent<AttributeController>())
                .Set("attributeControllerMiniboss", Boot.Child(roots[2], "Miniboss").AddComponent<AttributeController>());

            roots[3].AddComponent<EndCombatToken>();
            roots[4].AddComponent<DeathTriggerManager>();
            roots.ForEach(r => r.SetActive(true));
        }

        /// <summary>
        /// Goes into the next duel fight, as the shop's play button does, and waits for its scene.
        /// </summary>
        protected void GoToFight()
        {
            CombatSpawner before = CombatSpawner.Instance;
            LevelLoader.Instance.GoToScene("Duel Combat");
            Until(() => CombatSpawner.Instance && CombatSpawner.Instance != before);
        }

        /// <summary>
        /// Buys a hero into a party slot, as the duel's first shop does.
        /// </summary>
        protected void Recruit(string id, int slot) => PartyData.Instance.AddHeroToParty(Object.Instantiate(Game.Assets.Heroes.First(h => h.ID == id)), slot);

        /// <summary>
        /// The terms of service with their sign form, open where a tab shows it, closed where only the login opens it.
        /// </summary>
        private void Terms(bool open)
        {
            var terms = new GameObject("Terms Of Service");
            terms.SetActive(false);
            var form = Boot.Child(terms, "Sign Form", open);
            SignToggle = Boot.Ui<Toggle>(form, "I Agree");
            UnityEventTools.AddPersistentListener(SignToggle.onValueChanged, terms.AddComponent<TermsOfService>().Set("signForm", form).SetSigned);
            terms.SetActive(true);
        }
    }
}
