using System;
using System.Linq;
using System.Reflection;
using Lean.Localization;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Settings
{
    /// <summary>
    /// Starts the program as the player does and builds, as the scenes would, the option widgets, menus and panels
    /// the settings jobs go through. A restart keeps the data folder (and so PlayerPrefs), as a second run would.
    /// </summary>
    public abstract class SettingsTest : GameTest
    {
        protected BootScene Scene;
        private readonly DuelServerInstance server = DuelServerHost.Start("http://127.0.0.1:0", new DuelServerSettings());

        protected SettingsTest()
        {
            Environment.SetEnvironmentVariable("DUEL_SERVER_URL", server.ApiUrl);
            Log.Clear();
        }

        public override void Dispose()
        {
            base.Dispose();
            Environment.SetEnvironmentVariable("DUEL_SERVER_URL", null);
            server.Dispose();
        }

        protected static bool InMenu => WickedSaveManager.Instance && WickedSaveManager.Instance.DoneLoading && SceneManager.GetActiveScene().name == "Menu";

        /// <summary>
        /// The boot scene, then frames until the menu.
        /// setUp runs on the scene before its first frame, where inspector data that Start reads goes.
        /// </summary>
        protected void Start(Action<BootScene> setUp = null)
        {
            Scene = Boot.BuildBootScene();
            setUp?.Invoke(Scene);
            Assert.True(Engine.RunUntil(() => InMenu, 600));
            // The opponents' files download in the background; they land before the test goes on (and its folder goes).
            RunUntilReal(() => BracketReady("UpToDateRanked") && BracketReady("UpToDateUnranked"), 5);
            SceneBasics();
            Engine.RunFrames(3);
        }

        /// <summary>
        /// The camera and event system of the scene now loaded, as each scene holds its own.
        /// </summary>
        protected static void SceneBasics()
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        private static bool BracketReady(string flag) => (bool)typeof(DuelDatabase).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        protected void Restart(Action<BootScene> setUp = null)
        {
            Engine.Reset();
            Boot.SetBuildScenes();
            Boot.ReloadDomain();
            Start(setUp);
        }

        protected void AssertRanClean()
        {
            string[] exceptions = Log.Where(line => line.StartsWith("Exception:")).ToArray();
            Assert.True(exceptions.Length == 0, string.Join("\n", exceptions));
        }

        protected static T Ui<T>(GameObject parent, string name) where T : Component => Boot.Ui<T>(parent, name);

        /// <summary>
        /// A component on a new object, given its inspector data before it wakes (a root object when parent is null).
        /// </summary>
        protected static T Build<T>(GameObject parent, string name, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent)
            {
                go.transform.SetParent(parent.transform);
            }
            T component = Inspector.Deserialize(go.AddComponent<T>());
            foreach ((string field, object value) in fields)
            {
                component.Set(field, value);
            }
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// A button whose onClick the scene wires to call (a call with an argument, as the inspector's static argument).
        /// </summary>
        protected static Button Button(GameObject parent, string name, UnityAction call)
        {
            Button button = Boot.LabelledButton(parent, name);
            if (call.Target is UnityEngine.Object)
            {
                UnityEventTools.AddPersistentListener(button.onClick, call);
            }
            else
            {
                button.onClick.AddListener(call);
            }
            return button;
        }

        protected static void Click(Component target)
        {
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Engine.Step();
        }

        protected static void PointerEnter(Component target) =>
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);

        /// <summary>
        /// A message the engine sends by name, such as OnApplicationFocus.
        /// </summary>
        protected static void Message(Component target, string message, params object[] args) =>
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);

        protected static void Phrases(string language, params (string name, string text)[] phrases)
        {
            foreach ((string name, string text) in phrases)
            {
                LeanLocalization.AddPhrase(language, name, text);
            }
            LeanLocalization.UpdateTranslations();
        }

        protected static void Press(ButtonControl key)
        {
            key.Press();
            Engine.Step();
            key.Release();
        }

        protected static Keyboard Keys => Keyboard.current;

        protected static Gamepad AddGamepad() => InputSystem.AddDevice<Gamepad>();

        /// <summary>
        /// The options page of the settings canvas (its audio menu), as the boot scene holds it.
        /// </summary>
        protected sealed class Options
        {
            public Slider Music, Effect, Shop, Bard, FontSize;
            public Toggle Fullscreen, DamageNumbers, Screenshake, ReducedUI, ClassicTooltips, BigCursor, PauseOutFocus, HideNick, RestoreSteam;
            public Button NextResolution, PrevResolution, NextVsync, PrevInput, Zoom, AdvancedTooltips, OpenLanguages;
            public ToggleController ZoomMarker;
            public Image AdvancedMarker;
            public Texture2D BigCursorTexture;
        }

        protected Options FindOptions()
        {
            GameObject page = (GameObject)Inspector.Get(Scene.Get<AudioMenuOpener>(), "audioMenu");
            T Find<T>(string name) => page.transform.Find(name).GetComponent<T>();
            return new Options
            {
                Music = Find<Slider>("Music"), Effect = Find<Slider>("Effect"), Shop = Find<Slider>("Shop"), Bard = Find<Slider>("Bard"),
                FontSize = Find<Slider>("Font Size"), Fullscreen = Scene.Get<ScreenResolution>().ToggleFullScreen,
                DamageNumbers = Find<Toggle>("Damage Numbers"), Screenshake = Find<Toggle>("Screenshake"), ReducedUI = Find<Toggle>("Reduced UI"),
                ClassicTooltips = Find<Toggle>("Classic Tooltips"), BigCursor = Find<Toggle>("Bigger Cursor"), PauseOutFocus = Find<Toggle>("Pause Out Of Focus"),
                HideNick = Find<Toggle>("Hide Nick"), RestoreSteam = Find<Toggle>("Restore Steam"), NextResolution = Find<Button>("Next Resolution"),
                PrevResolution = Find<Button>("Prev Resolution"), NextVsync = Find<Button>("Next Vsync"), PrevInput = Find<Button>("Prev Input"),
                Zoom = Find<Button>("Zoom"), AdvancedTooltips = Find<Button>("Advanced Tooltips"), OpenLanguages = Find<Button>("Languages"),
                ZoomMarker = Find<ToggleController>("Zoom Marker"), AdvancedMarker = Find<Image>("Advanced Check"),
                BigCursorTexture = (Texture2D)Inspector.Get(Find<SetBiggerCursorOnActive>("Cursor Option"), "bigCursorTexture")
            };
        }

        /// <summary>
        /// The menu's options button: it opens the pause canvas with its options page.
        /// </summary>
        protected Options OpenOptions()
        {
            Options options = FindOptions();
            Click(Button(new GameObject("Menu Canvas"), "Options", PauseMenu.Instance.StartedPauseScreen));
            Engine.RunFrames(2);
            return options;
        }
    }
}
