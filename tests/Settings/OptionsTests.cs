/*
 * Drives each control on the options page as a player would, by clicks and slider values. Each
 * test checks the engine or game state the control changes, then checks the choice again after
 * Restart, which restarts the program over the same data folder. OpenOptions finds the page's
 * widgets and opens the page from a menu button. Build and ClassicSign assemble components a scene
 * would hold, keeping the objects inactive until their inspector fields are set. Each test ends
 * with AssertRanClean, which fails if any exception was logged.
 */
using Audio;
using BRAVETOR.Utilities;
using Lean.Localization;
using Steamworks;
using UnityEngine.UIElements;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Xunit;

namespace Tests.Settings
{
    public class OptionsTests : SettingsTest
    {
        /// <summary>
        /// The volume is read from the music manager's AudioSource, so the tests see what is
        /// playing rather than a stored number.
        /// </summary>
        private static float MusicSourceVolume => MusicManager.GetInstance().GetComponent<AudioSource>().volume;

        [Fact]
        public void VolumeSlidersSetEachChannelAndTheMusicAndAreKeptAfterARestart()
        {
            Start();
            Options options = OpenOptions();
            // Before any change the page shows the defaults: 0.2 for music and 0.1 for bard.
            Assert.Equal(0.2f, options.Music.value);
            Assert.Equal(0.1f, options.Bard.value);

            options.Music.value = 0.5f;
            options.Effect.value = 0.7f;
            options.Shop.value = 0.3f;
            options.Bard.value = 0.9f;
            // Setting a slider's value fires its change event, so the music source and each
            // AudioVolumes channel follow without a frame step.
            Assert.Equal(0.5f, MusicSourceVolume);
            Assert.Equal(0.7f, AudioVolumes.GetVolumeByType(VolumeType.EffectVolume));
            Assert.Equal(0.3f, AudioVolumes.GetVolumeByType(VolumeType.ShopVolume));
            Assert.Equal(0.9f, AudioVolumes.GetVolumeByType(VolumeType.BardVolume));

            Restart();
            Assert.Equal(0.5f, MusicSourceVolume);
            Assert.Equal(0.7f, AudioVolumes.EffectVolume);
            options = OpenOptions();
            Assert.Equal(0.5f, options.Music.value);
            Assert.Equal(0.9f, options.Bard.value);
            AssertRanClean();
        }

        [Fact]
        public void ResolutionFullscreenAndVsyncApplyToTheScreenAndAreKeptAfterARestart()
        {
            Phrases("EN", ("60 fps", "60 FPS"), ("Default", "Uncapped"));
            Start();
            Options options = OpenOptions();
            var resolution = Scene.Get<ScreenResolution>();
            Assert.Equal("1920x1080", resolution.resolutionText.text);
            Assert.Equal("Uncapped", ((TMPro.TMP_Text)Inspector.Get(Scene.Get<VsyncFpsType>(), "display")).text);

            // The list starts on 1920x1080. Prev goes up to 2560x1440, and two Next clicks come
            // back through 1920x1080 down to 1280x720, so Next moves toward smaller sizes.
            Click(options.PrevResolution);
            Assert.Equal((2560, 1440), (Screen.width, Screen.height));
            Click(options.NextResolution);
            Click(options.NextResolution);
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal("1280x720", resolution.resolutionText.text);
            Assert.True(options.Fullscreen.isOn);
            Click(options.Fullscreen);
            Assert.False(Screen.fullScreen);
            // One step from Uncapped turns vsync off (count 0) and caps the frame rate at 60, and
            // the display switches to the 60 fps phrase.
            Click(options.NextVsync);
            Assert.Equal((0, 60), (QualitySettings.vSyncCount, Application.targetFrameRate));
            Assert.Equal("60 FPS", ((TMPro.TMP_Text)Inspector.Get(Scene.Get<VsyncFpsType>(), "display")).text);

            Restart();
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal((0, 60), (QualitySettings.vSyncCount, Application.targetFrameRate));
            options = OpenOptions();
            Assert.False(options.Fullscreen.isOn);
            AssertRanClean();
        }

        [Fact]
        public void DisplayTogglesSwitchTheirOptionAndAreKeptAfterARestart()
        {
            // A player who had switched the Steam restore (on by default) off.
            PlayerPrefs.SetInt("SteamRestore", 0);
            Start();
            // The Steam achievement is set while the restore is off. After RestoreSteam is
            // switched on, the asserts expect the game's own achievement and the forest zone to
            // follow it.
            SteamUserStats.SetAchievement("ACHIEVEMENT_" + (int)AchievementCodes.Boss1);
            var cursor = Scene.Get<GlobalCursor>();
            var small = (Image)Inspector.Get(cursor, "cursorImage");
            var big = (Image)Inspector.Get(cursor, "bigCursorImage");
            // The Maw resizer starts at scale 0.8 because reduced UI is on after the first run;
            // once ReducedUI is clicked off, the scale is back to 1.
            var maw = Build<ShopUIResizer>(new GameObject("Shop"), "Maw", ("type", ShopUIResizerType.Maw));
            Options options = OpenOptions();
            Assert.True(GlobalOptions.DamageNumbers && GlobalOptions.Screenshake && GlobalOptions.CombatZoom);
            Assert.Equal(0.8f, maw.transform.localScale.x, 3);

            // Each control is clicked once, which flips it from its starting state: damage
            // numbers, screenshake, zoom and reduced UI go off, and the rest go on.
            foreach (Selectable option in new Selectable[] { options.DamageNumbers, options.Screenshake, options.Zoom, options.ReducedUI,
                options.AdvancedTooltips, options.ClassicTooltips, options.BigCursor, options.PauseOutFocus, options.HideNick, options.RestoreSteam })
            {
                Click(option);
            }
            // Font size is a slider, so it is set rather than clicked.
            options.FontSize.value = 1f;
            Assert.False(GlobalOptions.DamageNumbers || GlobalOptions.Screenshake || GlobalOptions.CombatZoom);
            Assert.False(options.ZoomMarker.state);
            Vector3 camera = Camera.main.transform.position;
            // With screenshake off, the shake request leaves the camera in place even after three
            // frames have run.
            HelperExtras.Shake(5f, 1f, 0.5f);
            Engine.RunFrames(3);
            Assert.Equal(camera, Camera.main.transform.position);
            Assert.Equal(1f, maw.transform.localScale.x);
            Assert.True(TooltipManager.Instance.showAdvancedTooltips && options.AdvancedMarker.enabled);
            // With classic tooltips on, the reworked shop's scene name routes to the classic shop
            // scene.
            Assert.Equal(ClassicTooltips.ShopScene, ClassicTooltips.RouteScene("Shop Rework"));
            Assert.Same(options.BigCursorTexture, Cursor.texture);
            Assert.True(big.gameObject.activeSelf);
            Assert.False(small.gameObject.activeSelf);
            // The hide-nick toggle is stored as the HidePlayerNickOnDuel option.
            Assert.True(PauseGenericToogleOption.GetOption("HidePlayerNickOnDuel"));
            Assert.True(AchievementManager.GetAchievement(AchievementCodes.Boss1).Completed);
            Assert.Equal(ZoneStates.Beaten, ZonesManager.Instance.GetZoneStatus(ZoneId.Forest));
            Assert.Equal(1f, SliderFontSize.currentValue);

            // Pausing when the window loses focus, now on, opens the pause menu from the game.
            PauseMenu.Instance.Pause();
            // Pausing by itself leaves the audio menu closed, so the later assert shows the focus
            // loss opened it.
            Assert.False(AudioMenuOpener.IsOpen);
            // The engine's focus message is invoked by reflection with false, as sent when the
            // window loses focus.
            Message(PauseMenu.Instance, "OnApplicationFocus", false);
            Assert.True(AudioMenuOpener.IsOpen);

            Restart();
            options = OpenOptions();
            Assert.False(GlobalOptions.DamageNumbers || GlobalOptions.Screenshake || GlobalOptions.CombatZoom);
            Assert.False(options.DamageNumbers.isOn || options.Screenshake.isOn || options.ReducedUI.isOn);
            Assert.True(options.ClassicTooltips.isOn && options.BigCursor.isOn && options.PauseOutFocus.isOn && options.HideNick.isOn && options.RestoreSteam.isOn);
            // Advanced tooltips is a button, not a toggle, so its kept state is read from
            // TooltipManager.
            Assert.True(TooltipManager.Instance.showAdvancedTooltips && GlobalOptions.PauseOutFocus);
            Assert.Equal(1f, options.FontSize.value);
            AssertRanClean();
        }

        [Fact]
        public void OnADesktopTheFirstRunWritesThePcDefaultsOnceAndTheMobileHelpersKeepToTheScreen()
        {
            Start();
            // A first desktop run writes 1 for SteamDeckFirstTry, 1 for reduced UI and 0 for the
            // extra tooltip size.
            Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("SteamDeckFirstTry"), PlayerPrefs.GetInt(ReducedUIToogle.PrefKey),
                PlayerPrefs.GetInt(PauseGenericToogleOption.TooltipSizeExtraPref)));
            var canvas = new GameObject("Combat Canvas").AddComponent<Canvas>();
            var safeArea = Build<SafeAreaHandler>(canvas.gameObject, "Safe Area");
            safeArea.gameObject.AddComponent<RectTransform>();
            var joystick = Build<MobileVirtualJoystick>(canvas.gameObject, "Joystick", ("joystickBase", Ui<RectTransform>(canvas.gameObject, "Base")),
                ("joystickHandle", Ui<RectTransform>(canvas.gameObject, "Handle")));
            MobileVirtualJoystick.moveVirtualJoystick = Vector2.one;
            Engine.RunFrames(2);
            // On a desktop the safe area covers the whole screen (anchors 0 to 1), and the
            // joystick's canvas is disabled even though a move was fed in.
            Assert.Equal((Vector2.zero, Vector2.one), (((RectTransform)safeArea.transform).anchorMin, ((RectTransform)safeArea.transform).anchorMax));
            Assert.False(canvas.enabled);

            // Setting reduced UI to 0 before the restart shows the first-run defaults are written
            // only once, since the second run keeps the 0.
            PlayerPrefs.SetInt(ReducedUIToogle.PrefKey, 0);
            Restart();
            Assert.False(ReducedUIToogle.IsEnabled);
            AssertRanClean();
        }
    
        /// <summary>
        /// The menu's classic switch: its UI Toolkit sign, with the elements its document holds, over the menu screen.
        /// </summary>
        private static VisualElement ClassicSign(NavigationManager menuScreen)
        {
            // The object stays inactive until the element tree is built and menuScreen is set, so
            // ClassicMenuToggle finds its named elements when it wakes.
            var go = new GameObject("Classic Switch");
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            VisualElement root = go.AddComponent<UIDocument>().rootVisualElement;
            var card = new VisualElement { name = "mt-card" };
            root.Add(card);
            var plank = new VisualElement { name = "mt-plank" };
            card.Add(plank);
            foreach (string name in new[] { "mt-plank-left", "mt-plank-right", "mt-box", "mt-check", "mt-dissolve", "mt-window" })
            {
                plank.Add(new VisualElement { name = name });
            }
            plank.Add(new Label { name = "mt-label" });
            Inspector.Deserialize(go.AddComponent<ClassicMenuToggle>()).Set("menuScreen", menuScreen);
            go.SetActive(true);
            return root;
        }

        [Fact]
        public void TheClassicSignSwitchesTheClassicLookAndIsOutOfReachWhileAScreenCoversTheMenu()
        {
            Phrases("PT", ("menuOptionClassicShop", "Loja clássica"));
            Start();
            var menu = new GameObject("Main Menu").AddComponent<NavigationManager>();
            menu.FirstNavegationScreen = true;
            VisualElement root = ClassicSign(menu);
            // One step lets the toggle fill in its label and plank visibility.
            Engine.Step();
            var label = root.Q<Label>("mt-label");
            VisualElement plank = root.Q<VisualElement>("mt-plank");
            Assert.Equal("CLASSIC SHOP", label.text);
            Assert.Equal(Visibility.Visible, root.Q<VisualElement>("mt-plank-left").style.visibility.value);

            // A click on the plank turns the classic preference on. After one second the left
            // plank is hidden.
            plank.SendEvent(new ClickEvent());
            Assert.True(ClassicTooltips.Preference);
            Engine.RunSeconds(1f);
            Assert.Equal(Visibility.Hidden, root.Q<VisualElement>("mt-plank-left").style.visibility.value);
            // The label follows a language change and shows the phrase in capitals: Loja clássica
            // becomes LOJA CLÁSSICA.
            LeanLocalization.SetCurrentLanguageAll("PT");
            Assert.Equal("LOJA CLÁSSICA", label.text);

            // A second NavigationManager stands for a screen opened over the menu. After a step
            // the sign's root is not displayed, and a click leaves the preference as it was.
            new GameObject("Profile").AddComponent<NavigationManager>();
            Engine.Step();
            Assert.Equal(DisplayStyle.None, root.style.display.value);
            plank.SendEvent(new ClickEvent());
            Assert.True(ClassicTooltips.Preference);

            Restart();
            // The preference outlives the restart, so the reworked shop's scene still routes to
            // the classic shop.
            Assert.Equal(ClassicTooltips.ShopScene, ClassicTooltips.RouteScene("Shop Rework"));
            AssertRanClean();
        }
    }
}
