/*
 * Xunit settings tests on input and navigation, built on SettingsTest. They send real key, mouse
 * and gamepad input through Press, AddGamepad and device controls, and build small scene objects
 * by hand: screens with close buttons, input states that log what reaches them, a pause menu with
 * its buttons, and shop places with hotkey badges. Each test then checks the input state stack,
 * the back button manager, the pause menu, the last device used, or which hotkey badges show. Each
 * test starts with Start and ends with AssertRanClean.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Tests.Settings
{
    public class InputTests : SettingsTest
    {
        /// <summary>
        /// A screen's input state: it takes the actions it was given and records what reached it.
        /// </summary>
        private sealed class ScreenState : InputStateBase
        {
            /// <summary>
            /// Events records, in order, "enter", the name of each action received, and "exit".
            /// </summary>
            public readonly List<string> Events = new List<string>();
            /// <summary>
            /// Takes is the one action this state handles; ReceiveInput returns false for every
            /// other action.
            /// </summary>
            public InputAction Takes;

            public ScreenState(GameObject gameObject) : base(gameObject)
            {
            }

            public override void Enter() => Events.Add("enter");

            public override bool ReceiveInput(InputAction inputAction)
            {
                Events.Add(inputAction.name);
                // The match is by reference against Takes; true means the action was handled here.
                return inputAction == Takes;
            }

            public override void Exit() => Events.Add("exit");
        }

        /// <summary>
        /// Shorthand for the input manager's PlayerControls.
        /// </summary>
        private static PlayerControls Controls => InputManager.PlayerControls;

        /// <summary>
        /// A menu screen with its first button and its close button (which the back action presses), as the scene holds it.
        /// </summary>
        private static NavigationManager Screen(string name, bool first, bool active = true)
        {
            // The object is created inactive so its fields are set before Unity runs the
            // components' enable callbacks, which only run on an active object.
            var go = new GameObject(name);
            go.SetActive(false);
            var screen = go.AddComponent<NavigationManager>();
            screen.FirstNavegationScreen = first;
            screen.initialSelectedButton = Boot.LabelledButton(go, "First").gameObject;
            // The close button calls CloseScreen; its BackButtonHandler lets the back action press
            // it through BackButtonManager.
            screen.CloseBtn = Button(go, "Close", screen.CloseScreen);
            screen.CloseBtn.gameObject.AddComponent<BackButtonHandler>();
            go.SetActive(active);
            return screen;
        }

        [Fact]
        public void TheMoveSchemeCyclesAndEscapeClosesTheTopScreenThenAsksToQuit()
        {
            // The InputOption4 and QuitGame phrases are given known English texts so the label and
            // dialog can be compared.
            Phrases("EN", ("InputOption4", "Tank with the pad"), ("QuitGame", "Quit the game?"));
            Start();
            var scheme = (TMP_Text)Inspector.Get(Scene.Get<InputTypeManager>(), "inputDisplay");
            int announced = -1;
            InputTypeManager.OnInputTypeChange += type => announced = type;
            Options options = OpenOptions();
            // One click on PrevInput sets scheme 3; the change event reports 3 and the label shows
            // the InputOption4 phrase.
            Click(options.PrevInput);
            Assert.Equal((3, 3, "Tank with the pad"), (InputTypeManager.Instance.inputType, announced, scheme.text));
            PauseMenu.Instance.Pause();

            // EndGameOnTrigger is present so confirming the quit dialog sets Engine.QuitRequested.
            new GameObject("Quit").AddComponent<EndGameOnTrigger>();
            NavigationManager menu = Screen("Main Menu", true);
            // Profile opens over Main Menu, the first screen; after four frames the focus is on
            // Profile's first button.
            NavigationManager profile = Screen("Profile", false);
            Engine.RunFrames(4);
            Assert.Equal(profile.initialSelectedButton, EventSystem.current.currentSelectedGameObject);
            // Escape closes the screen on top and gives the focus back; from the base screen it asks to quit.
            Press(Keys.escapeKey);
            Engine.RunFrames(5);
            Assert.False(ConfirmScreenManager.instance.IsScreenOpen());
            Assert.Equal(new[] { menu }, NavigationManager.OpenedScreens);
            Assert.Equal(menu.initialSelectedButton, EventSystem.current.currentSelectedGameObject);
            Press(Keys.escapeKey);
            Engine.RunFrames(5);
            // With only the base screen open, Escape opens the confirm dialog with the QuitGame
            // text.
            Assert.Equal("Quit the game?", ConfirmScreenManager.instance.messageText.text);
            Click(ConfirmScreenManager.instance.confirmButton);
            Assert.True(Engine.QuitRequested);

            // The chosen scheme is still 3 after a restart.
            Restart();
            Assert.Equal(3, InputTypeManager.Instance.inputType);
            AssertRanClean();
        }
    
        [Fact]
        public void OnlyTheTopInputStateGetsAnActionAndWhatItDeclinesGoesToThePassthroughs()
        {
            Start();
            // Only the lower state takes Cancel; the top state has it as its father.
            var under = new ScreenState(new GameObject("Bag")) { Takes = Controls.ShopActions.Cancel };
            var top = new ScreenState(new GameObject("Item")) { FatherState = under };
            InputManager.AddState(under);
            InputManager.AddState(top);
            var passed = new List<string>();
            InputManager.PassthroughFuncs.Add(action =>
            {
                passed.Add(action.name);
                return true;
            });
            Press(Keys.escapeKey);
            // Escape reaches only the top state, which declines Cancel; the lower state never sees
            // it even though it would take it, and the passthrough gets it.
            Assert.Equal(new[] { "enter", "Cancel" }, top.Events);
            Assert.Equal(new[] { "enter" }, under.Events);
            Assert.Equal(new[] { "Cancel" }, passed);

            // While the selection is locked, only a strong state goes on the stack; another just marks its object.
            InputManager.LockSelected = true;
            var weak = new ScreenState(new GameObject("Weak"));
            InputManager.AddState(weak);
            Assert.Empty(weak.Events);
            Assert.Same(weak.GameObject, InputManager.SelectedGameObject);
            InputManager.LockSelected = false;

            // Removing the top state removes its fathers too, each leaving once.
            InputManager.RemoveCurrentState();
            // After RemoveCurrentState, a second RemoveState on the same state logs no second
            // exit.
            InputManager.RemoveState(top);
            Assert.Equal(new[] { "enter", "Cancel", "exit" }, top.Events);
            Assert.Equal(new[] { "enter", "exit" }, under.Events);
            passed.Clear();
            Press(Keys.escapeKey);
            // With the stack empty, Cancel still goes to the passthroughs.
            Assert.Equal(new[] { "Cancel" }, passed);
            AssertRanClean();
        }

        [Fact]
        public void InAClassicShopTheStickPressIsTheKingShortcutInsteadOfTheShopkeeperOne()
        {
            Start();
            Gamepad pad = AddGamepad();
            // With the classic preference on, the shop scene is loaded before the state is added.
            ClassicTooltips.Preference = true;
            var state = new ScreenState(new GameObject("Shop"));
            SceneManager.LoadScene(ClassicTooltips.ShopScene);
            Engine.RunFrames(2);
            InputManager.AddState(state);
            Press(pad.rightStickButton);
            Keys.altKey.Press();
            // Holding alt counts as the advanced key in the shop.
            Assert.True(ClassicInput.AdvancedHeld);
            Keys.altKey.Release();
            // With the pad in use, holding the advanced key opens the tooltip.
            Assert.Equal(new[] { "enter", "King", "OpenTooltip" }, state.Events);

            // In "Menu" the same input gives the shopkeeper shortcut, and alt does not count as
            // advanced.
            SceneManager.LoadScene("Menu");
            Engine.RunFrames(2);
            // The state is added again after the scene load and its log cleared, so only the
            // menu's actions are compared.
            InputManager.AddState(state);
            state.Events.Clear();
            Press(pad.rightStickButton);
            Keys.altKey.Press();
            Assert.False(ClassicInput.AdvancedHeld);
            Keys.altKey.Release();
            Assert.Equal(new[] { "SetShopKeeper_King" }, state.Events);
            AssertRanClean();
        }

        [Fact]
        public void ThePadTakesTheDeviceAndOnlyARealMouseMoveTakesItBack()
        {
            Start();
            // The private hotkey sprite table is read so the pad's submit icon can be compared
            // with the label's image.
            var icons = (Dictionary<DeviceType, Dictionary<HotkeyType, Sprite>>)Inspector.Get(InputManager.Instance, "hotkeyDeviceDictionary");
            Sprite padSubmit = icons[DeviceType.GamepadGeneric][HotkeyType.Submit];
            var label = new GameObject("Submit Label").AddComponent<TextMeshProUGUI>();
            // The label shows the Submit hotkey; it is disabled and given the pad icon while the
            // pad leads.
            label.gameObject.AddComponent<ClassicHotkeyLabel>().Set("hotkeyType", HotkeyType.Submit);
            var seen = new List<DeviceType>();
            InputManager.OnDeviceChange += seen.Add;
            Gamepad pad = AddGamepad();
            Mouse mouse = Mouse.current;

            Press(pad.buttonSouth);
            Assert.Equal(DeviceType.GamepadGeneric, InputManager.LastDeviceUsed);
            // The cursor hides while the pad leads; the bigger cursor, switched on meanwhile, shows when the mouse is back.
            var bigCursor = (Image)Inspector.Get(GlobalCursor.Instance, "bigCursorImage");
            pad.leftStick.Set(Vector2.up);
            Engine.Step();
            // Moving the left stick hides the cursor container.
            Assert.False(bigCursor.transform.parent.gameObject.activeSelf);
            GlobalCursor.Instance.SetBigCursor(true);
            Assert.False(label.enabled);
            Assert.Same(padSubmit, label.GetComponentInChildren<Image>(true).sprite);
            // A 20-pixel mouse move leaves the pad as the last device; a further 100-pixel move
            // switches it to Mouse and enables the label again.
            mouse.position.Set(mouse.position.ReadValue() + new Vector2(20f, 0f));
            Assert.True(InputManager.IsLastDeviceGamepad);
            mouse.position.Set(mouse.position.ReadValue() + new Vector2(100f, 0f));
            Assert.Equal(DeviceType.Mouse, InputManager.LastDeviceUsed);
            Assert.True(label.enabled);
            Engine.Step();
            // The big cursor, switched on while the pad led, is active one step after the mouse
            // takes over.
            Assert.True(bigCursor.gameObject.activeInHierarchy);

            // A key leaves the mouse in charge, except a move key of the shop.
            Press(Keys.cKey);
            Assert.True(InputManager.IsLastDeviceMouse);
            Press(Keys[Key.LeftArrow]);
            // The change event fires once per switch, so the C key, which keeps the mouse, adds
            // nothing; the left arrow adds Keyboard.
            Assert.Equal(new[] { DeviceType.GamepadGeneric, DeviceType.Mouse, DeviceType.Keyboard }, seen);
            AssertRanClean();
        }

        [Fact]
        public void TheBackActionPressesTheNewestUsableCloseButtonUnlessTheTutorialLocksIt()
        {
            Start();
            // Two seconds are run before the screens are built.
            Engine.RunSeconds(2);
            // Three screens are opened, with the newest one's close button disabled, so InvokeLast
            // presses the bag's button and closes only the bag.
            NavigationManager shop = Screen("Shop", false), bag = Screen("Bag", false), tooltip = Screen("Tooltip", false);
            tooltip.CloseBtn.interactable = false;
            Assert.True(BackButtonManager.Instance.InvokeLast());
            Assert.Equal((true, false, true), (shop.gameObject.activeSelf, bag.gameObject.activeSelf, tooltip.gameObject.activeSelf));

            WickedSaveManager.CurrentGameMode = "Tutorial";
            // In tutorial mode, with the lock set, InvokeLast returns false and the shop stays
            // open.
            BackButtonManager.Locked = true;
            Assert.False(BackButtonManager.Instance.InvokeLast());
            Assert.True(shop.gameObject.activeSelf);
            BackButtonManager.Locked = false;
            // InvokeAll presses the remaining close buttons and leaves no member registered.
            BackButtonManager.Instance.InvokeAll();
            Assert.False(shop.gameObject.activeSelf || BackButtonManager.Instance.HasMembers());

            // A screen still open when "Menu" loads is no longer registered after one step.
            Screen("Profile", false);
            SceneManager.LoadScene("Menu");
            Engine.Step();
            Assert.False(BackButtonManager.Instance.HasMembers());
            AssertRanClean();
        }
    
        [Fact]
        public void ThePadsStartPausesWithThePartyPanelAndLeadsToTheCompendiumAndAchievements()
        {
            Start();
            Gamepad pad = AddGamepad();
            // The compendium canvas, the achievement list and the hero panel are private fields
            // read through Inspector.
            var compendium = (GameObject)Inspector.Get(CompendiumController.Instance, "canvas");
            var achievements = (GameObject)Inspector.Get(AchievementManager.Instance, "achievementList");
            var heroPanel = (GameObject)Inspector.Get(AudioMenuOpener.Instance, "heroPanel");
            List<GameObject> slots = heroPanel.GetComponent<PauseMenuHeroPanel>().heroList;
            var pauseMenu = new GameObject("Pause Buttons");
            // The Party button only activates the hero panel; the other two call the pause menu's
            // own start methods.
            Button party = Button(pauseMenu, "Party", () => heroPanel.SetActive(true));
            Button compendiumButton = Button(pauseMenu, "Compendium", PauseMenu.Instance.StartedCompendiumScreen);
            Button achievementsButton = Button(pauseMenu, "Achievements", PauseMenu.Instance.StartedAchievementScreen);

            // In the menu there is no king, so the party panel hides itself.
            Press(pad.startButton);
            Engine.RunFrames(2);
            // The start button pauses into the main state with the menu open and time stopped.
            Assert.Equal((MenuState.main, true, 0f), (PauseMenu.Instance.GetMyState(), AudioMenuOpener.IsOpen, Time.timeScale));
            Click(party);
            Assert.False(heroPanel.activeSelf);
            Press(pad.startButton);
            Engine.RunFrames(2);
            Assert.Equal((MenuState.closed, 1f), (PauseMenu.Instance.GetMyState(), Time.timeScale));

            // In a run the king's slot shows its body, a hero's slot the hero and its items: one open below level 2.
            var king = new GameObject("King");
            king.SetActive(false);
            king.AddComponent<KingController>();
            king.AddComponent<AttributeController>();
            king.AddComponent<EntityController>();
            var body = king.AddComponent<SpriteRenderer>();
            body.sprite = BootAssets.Sprite("King Body");
            Inspector.Deserialize(king.AddComponent<GraphicsContainer>()).BodySpriteRenderer = body;
            king.SetActive(true);
            HeroDataRework archer = Object.Instantiate(HeroDataManager.Instance.GetHeroByID("archer"));
            ItemData item = ItemManager.Instance.itemList[0];
            archer.AddItem(item);
            // The party holds four entries with the archer second; the panel's fifth slot belongs
            // to the king.
            PartyData.Instance.HeroesRework = new List<HeroDataRework> { null, archer, null, null };
            Press(pad.startButton);
            Engine.RunFrames(2);
            Click(party);
            Assert.True(heroPanel.activeSelf);
            // Only the archer's slot and the king's slot are shown.
            Assert.Equal(new[] { false, true, false, false, true }, slots.ConvertAll(slot => slot.activeSelf));
            Assert.Same(body.sprite, slots[4].GetComponent<Image>().sprite);
            Assert.Same(archer.Sprite, slots[1].GetComponent<Image>().sprite);
            // The archer's three item cells show the item's sprite and then "Locked Item" twice.
            Assert.Equal(new[] { item.Sprite.name, "Locked Item", "Locked Item" },
                slots[1].GetComponentsInChildren<EndCombatHudHeroItem>().Select(cell => cell.transform.Find("Icon").GetComponent<Image>().sprite.name));

            Click(compendiumButton);
            // The compendium replaces the pause menu and the hero panel; start then closes it and
            // time runs again.
            Assert.Equal((MenuState.compendiumItems, false, true, false), (PauseMenu.Instance.GetMyState(), AudioMenuOpener.IsOpen, compendium.activeSelf, heroPanel.activeSelf));
            Press(pad.startButton);
            Engine.RunFrames(2);
            Assert.Equal((MenuState.closed, false, 1f), (PauseMenu.Instance.GetMyState(), compendium.activeSelf, Time.timeScale));
            Press(pad.startButton);
            Engine.RunFrames(2);
            Click(achievementsButton);
            // The achievements screen also stops time, and start closes it.
            Assert.Equal((MenuState.achievements, true, 0f), (PauseMenu.Instance.GetMyState(), achievements.activeSelf, Time.timeScale));
            Press(pad.startButton);
            Engine.RunFrames(2);
            Assert.Equal((MenuState.closed, false, 1f), (PauseMenu.Instance.GetMyState(), achievements.activeSelf, Time.timeScale));
            AssertRanClean();
        }
    
        /// <summary>
        /// A shop place that takes items, with its hotkey badges for the mouse and the pad.
        /// </summary>
        private sealed class ItemPlace : MonoBehaviour, IHotkeyObject
        {
            /// <summary>
            /// This place takes only objects named "Item", and its hotkey action is Sell.
            /// </summary>
            public bool HotkeyCanReceive(GameObject selectedObject) => selectedObject.name == "Item";

            public InputAction GetHotkeyAction() => InputManager.PlayerControls.ShopActions.Sell;
        }

        [Fact]
        public void PickingSomethingUpShowsTheBadgesOfThePlacesThatTakeItForTheDeviceInUse()
        {
            Start();
            var place = new GameObject("Maw");
            // The place is wired while inactive; the HotkeyController gets the mouse badge and the
            // pad badge as its two images.
            place.SetActive(false);
            place.AddComponent<ItemPlace>();
            GameObject mouseBadge = Boot.Child(place, "Mouse Badge"), padBadge = Boot.Child(place, "Pad Badge");
            Inspector.Deserialize(place.AddComponent<HotkeyController>()).Set("hotKeyMouseImage", mouseBadge).Set("hotKeyImage", padBadge);
            place.SetActive(true);
            Engine.Step();
            var item = new GameObject("Item");
            // The mouse is moved so it is the last device used before any badge is shown.
            Mouse.current.position.Set(Mouse.current.position.ReadValue() + new Vector2(100f, 50f));
            Assert.Equal(new[] { place.GetComponent<ItemPlace>() }, HotkeyManager.GetHotkeysOfType<ItemPlace>());

            HotkeyManager.ShowHotkeyObjects(item);
            // An item shows the mouse badge only; an object named "Hero" shows no badge.
            Assert.Equal((true, false), (mouseBadge.activeSelf, padBadge.activeSelf));
            HotkeyManager.HideHotkeyObjects();
            HotkeyManager.ShowHotkeyObjects(new GameObject("Hero"));
            Assert.False(mouseBadge.activeSelf || padBadge.activeSelf);

            // After a stick move from a new pad, the same item shows the pad badge instead.
            AddGamepad().leftStick.Set(Vector2.up);
            HotkeyManager.ShowHotkeyObjects(item);
            Assert.Equal((false, true), (mouseBadge.activeSelf, padBadge.activeSelf));

            // With the option off no badge shows; a place switched off is no longer asked.
            HotkeyManager.HideHotkeyObjects();
            // Setting the ShopHotkeys option to 0 hides every badge, and deactivating the place
            // removes it from the hotkey list.
            PlayerPrefs.SetInt(PauseGenericToogleOption.ShopHotkeys, 0);
            HotkeyManager.ShowHotkeyObjects(item);
            Assert.False(mouseBadge.activeSelf || padBadge.activeSelf);
            place.SetActive(false);
            Assert.Empty(HotkeyManager.GetHotkeysOfType<ItemPlace>());
            AssertRanClean();
        }
    }
}
