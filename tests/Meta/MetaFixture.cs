using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Meta
{
    /// <summary>
    /// Progression and meta: the program started as the player does (fresh statics, the boot scene, frames until the menu,
    /// which has its own event system), with the inspector data a test asks for (skins drawn on their hero's base skin).
    /// The duel server stand-in answers start-up calls.
    /// </summary>
    public abstract class MetaTest : GameTest
    {
        protected BootScene Scene;
        protected RewardManager Rewards;
        private Action<BootAssets> assets;
        private Action<BootScene> setup;

        protected readonly DuelServerSettings ServerSettings = new DuelServerSettings();
        private readonly DuelServerInstance server;

        protected MetaTest()
        {
            server = DuelServerHost.Start("http://127.0.0.1:0", ServerSettings);
            Environment.SetEnvironmentVariable("DUEL_SERVER_URL", server.ApiUrl);
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("DUEL_SERVER_URL", null);
            server.Dispose();
            base.Dispose();
        }

        protected static bool InMenu => WickedSaveManager.Instance && WickedSaveManager.Instance.DoneLoading && SceneManager.GetActiveScene().name == "Menu";

        /// <summary>
        /// assets: the asset data before the scene is built; setup: scene references set before the first frame loads.
        /// </summary>
        protected void Start(Action<BootAssets> assets = null, Action<BootScene> setup = null)
        {
            this.assets = assets;
            this.setup = setup;
            Boot.ReloadDomain();
            var data = new BootAssets();
            assets?.Invoke(data);
            foreach (List<SkinData> skins in data.HeroSkins.Values)
            {
                foreach (SkinData skin in skins)
                {
                    skin.Set("baseSkin", skins[0]);
                }
            }
            Scene = Boot.BuildBootScene(data);
            Rewards = Scene.Get<RewardManager>();
            setup?.Invoke(Scene);
            Assert.True(Engine.RunUntil(() => InMenu, 600));
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        /// <summary>
        /// Quits (saving as the game does on quit) and starts the program again on the same data folder; edit changes the
        /// saved global document in between, as time passing or an older save would.
        /// </summary>
        protected void Restart(Action<JObject> edit = null)
        {
            WickedSaveManager.Instance.SaveAll();
            if (edit != null)
            {
                string file = Directory.GetFiles(Path.Combine(DataPath, "Saves"), "GlobalSave_*.king").Max();
                JObject global = JObject.Parse(new SimpleEncrypt().Decrypt(File.ReadAllText(file)));
                edit(global);
                File.WriteAllText(file, new SimpleEncrypt().Encrypt(global.ToString()));
            }
            Engine.Reset();
            Boot.SetBuildScenes();
            Start(assets, setup);
        }

        protected void AssertRanClean()
        {
            int exception = Log.FindIndex(line => line.StartsWith("Exception:"));
            if (exception >= 0)
            {
                Assert.Fail(string.Join("\n", Log.Skip(exception).Take(4)));
            }
        }

        protected JObject SteamUser => JObject.Parse(File.ReadAllText(Path.Combine(DataPath, "steam", "user.json")));

        protected static GameObject Child(GameObject parent, string name, bool active = true) => Boot.Child(parent, name, active);

        protected static T Ui<T>(GameObject parent, string name) where T : Component => Boot.Ui<T>(parent, name);

        protected static GameObject Prefab(string name) => BootAssets.Prefab(name);

        protected static string Text(GameObject parent, string name) => parent.transform.Find(name).GetComponent<TMP_Text>().text;

        protected static ItemData Item(string name, string rarity)
        {
            ItemData item = Inspector.Deserialize(Prefab(name).AddComponent<ItemData>());
            item.Name = name;
            item.Rarity = rarity;
            item.Sprite = BootAssets.Sprite(name);
            return item;
        }

        protected static void Click(Component target) =>
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        /// <summary>
        /// A button whose click calls the named method of target, as the scene wires it.
        /// </summary>
        protected static Button Wired(GameObject parent, string name, MonoBehaviour target, string method)
        {
            Button button = Ui<Button>(parent, name);
            UnityEditor.Events.UnityEventTools.AddPersistentListener(button.onClick,
                (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, method));
            return button;
        }
    }

    /// <summary>
    /// What a button's serialized listener reaches in a scene, counted.
    /// </summary>
    public class Counter : MonoBehaviour
    {
        public int Count;

        public void Add() => Count++;
    }
}
