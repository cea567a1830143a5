/*
 * Builds, in code, the startup scene a player run begins in, and can put the game's static state
 * back to how a fresh start leaves it. The type lists drive the build: each CoreChildren type
 * becomes an inactive child of the CoreManagers root, and each Persistent type gets an inactive
 * root of its own. The Savables list, in its own order, is handed to the save manager.
 * BuildBootScene creates every root inactive through BootScene.Root, fills the components' fields,
 * and only then switches the roots on in creation order, so each Awake runs with its references
 * already in place. ReloadDomain clears the statics of the game's assembly, reruns the type
 * initializers, and then calls the parameterless startup hooks again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Audio;
using BRAVETOR.Levels;
using Game.Notifications;
using Synergies;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the start: the build's scene list and the boot scene, built from the game's own classes.
/// </summary>
public static class Boot
{
    /// <summary>
    /// Prefix for the scenes kept under this folder; the other entries in Scenes are bare names.
    /// </summary>
    public const string ClassicFolder = "Assets/@/Scene/Classic/";

    /// <summary>
    /// Order matters: SetBuildScenes passes this array to Engine.SetBuildScenes exactly as it
    /// stands.
    /// </summary>
    public static readonly string[] Scenes =
    {
        "SplashScreen", "Menu", "Zones Web", "Shop Rework First", ClassicFolder + "Shop First Classic UI",
        "Shop Rework", ClassicFolder + "Shop Classic UI", "Map", "Combat", "Combat Deep", "Combat Deep Zone",
        "Combat Dreek", "Combat Frost", "Combat Frost Zone", "Combat Halloween", "Combat Koiland", "Combat Owl",
        "InteractionNode", "VictoryScreen", "Duel First", ClassicFolder + "Duel First Classic UI", "Duel Shop",
        ClassicFolder + "Duel Shop Classic UI", "Duel Combat", "Duel Victory Screen", "Shop Test"
    };

    // Savable managers in load order: what a later FirstLoad reads must be loaded before it.
    public static readonly Type[] Savables =
    {
        typeof(SaveVersion), typeof(AccountManager), typeof(SkinManager), typeof(RunStateManager), typeof(FunStuffProgression),
        typeof(EventSetter), typeof(DuelServerComs), typeof(DuelRankManager), typeof(DuelLeaderboardManager),
        typeof(DuelDatabase), typeof(DuelHistoryManager), typeof(QuestManager), typeof(SaveSnippetManager),
        typeof(AchievementManager), typeof(ZonesManager), typeof(DifficultyManager), typeof(HeroDataManager),
        typeof(ItemManager), typeof(BagData), typeof(PartyData), typeof(ShopData), typeof(InteractionNodeData),
        typeof(DuelProgressManager), typeof(MapProgress), typeof(DreekProgressController)
    };

    // Managers that keep themselves across scenes (their own DontDestroyOnLoad): root objects of the boot scene.
    public static readonly Type[] Persistent =
    {
        typeof(SynergyManager), typeof(ZonesManager), typeof(InputManager), typeof(InputTypeManager), typeof(SkinManager),
        typeof(ColorManager), typeof(DifficultyManager), typeof(NotificationAlertManager), typeof(WickedAudio),
        typeof(QuestManager), typeof(InteractionNodeData), typeof(CombatManager),
        typeof(ItemManager), typeof(CompendiumController), typeof(PartyData), typeof(ProgressManager),
        typeof(AchievementManager), typeof(DuelPartyData), typeof(EventSetter), typeof(GlobalCursor), typeof(TooltipManager),
        typeof(ShopData), typeof(TutorialFlow), typeof(GoldPerCombatLayer), typeof(WarningManager), typeof(HeroDataManager),
        typeof(LanguageManager), typeof(ConfirmScreenManager), typeof(LeanLocalizationGlobal),
        typeof(BackButtonManager), typeof(AndroidImmersiveMode), typeof(DebugQuickOptions), typeof(SaveManager),
        typeof(BRAVETOR.Utilities.Persistent), typeof(MapProgress), typeof(SoundManager), typeof(MusicManager)
    };

    // Save participants without a DontDestroyOnLoad of their own: inactive children that CoreManagers switches on.
    public static readonly Type[] CoreChildren =
    {
        typeof(BagData), typeof(SaveVersion), typeof(RunStateManager), typeof(FunStuffProgression), typeof(DuelServerComs),
        typeof(DuelDatabase), typeof(DuelRankManager), typeof(DuelProgressManager), typeof(DuelHistoryManager),
        typeof(DuelLeaderboardManager), typeof(SaveSnippetManager), typeof(AccountManager), typeof(DreekProgressController)
    };

    /// <summary>
    /// Forwards the scene list above unchanged.
    /// </summary>
    public static void SetBuildScenes()
    {
        Engine.SetBuildScenes(Scenes);
    }

    /// <summary>
    /// Unity's domain reload when play starts: every static field of the game's scripts back to its initial value, then
    /// the [RuntimeInitializeOnLoadMethod] methods again. A new process has this already; tests call it to start twice.
    /// </summary>
    public static void ReloadDomain()
    {
        // The assembly that declares WickedSaveManager is taken to be the game's scripts, and only
        // its types are reset.
        Assembly game = typeof(WickedSaveManager).Assembly;
        // Skips open generic types, which have no static fields that can be set without type
        // arguments, and any type whose name contains '<'. The result is materialized once, so all
        // three passes below walk the same types in the same order.
        var types = game.GetTypes().Where(t => !t.ContainsGenericParameters && !t.Name.Contains('<')).ToArray();
        foreach (Type type in types)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Constants cannot be written, and readonly statics are left for the initializer
                // rerun below to assign again.
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    // Value types get their default through Activator.CreateInstance, and
                    // reference types get null. For example, a static int counter holding 5
                    // becomes 0, and a static list becomes null until its initializer reruns.
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
        }
        // This pass runs only after every field has been cleared, so an initializer that reads
        // another type's statics sees the cleared values, not the old ones.
        foreach (Type type in types.Where(t => t.TypeInitializer != null))
        {
            // Reflection runs a type initializer once only; a call from emitted code runs it again.
            var rerun = new DynamicMethod("Reload", null, Type.EmptyTypes, type.Module, true);
            ILGenerator il = rerun.GetILGenerator();
            // The emitted code calls the static constructor directly, as an ordinary static method
            // taking no arguments.
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            rerun.Invoke(null, null);
        }
        foreach (Type type in types)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only parameterless hooks are called. They run after the initializers, so they
                // see freshly initialized statics.
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) && method.GetParameters().Length == 0)
                {
                    method.Invoke(null, null);
                }
            }
        }
    }

    /// <summary>
    /// Builds the boot scene: every object is made inactive, given its inspector data, then switched on in scene order,
    /// so each Awake finds its serialized references set.
    /// </summary>
    public static BootScene BuildBootScene(BootAssets assets = null)
    {
        // When no assets are passed, the default set is built. Tests pass their own so they can
        // add to it beforehand.
        assets ??= new BootAssets();
        // The scene keeps the assets, so a test can reach the prefabs the managers were given.
        var scene = new BootScene { Assets = assets };

        // The Main Camera tag lets Camera.main find this camera once its root is switched on.
        var camera = scene.Root("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        scene.Root("EventSystem").AddComponent<EventSystem>();

        scene.Add<ConnectionManager>(scene.Root("ConnectionManager"));
        // The save manager is kept in a local because it receives the savable list only after
        // every savable has been added.
        var saveManager = scene.Add<WickedSaveManager>(scene.Root("WickedSaveManager"));

        var core = scene.Root("CoreManagers");
        scene.Add<CoreManagers>(core);
        foreach (Type type in CoreChildren)
        {
            // The core root is inactive and so are its children. Each child's component is
            // registered under its type, so scene.Get can find it.
            scene.Add(type, Child(core, type.Name, false));
        }
        foreach (Type type in Persistent)
        {
            // Each persistent manager gets an inactive root named after its type.
            scene.Add(type, scene.Root(type.Name));
        }

        var splash = scene.Root("SplashScreen");
        // Ui creates its children active, but they stay inactive in the hierarchy until the splash
        // root is switched on.
        scene.Add<SplashScreen>(splash).Set("slider", Ui<Slider>(splash, "Slider")).Set("whatIsLoadingText", Ui<TextMeshProUGUI>(splash, "WhatIsLoading"));
        var levelLoader = scene.Add<LevelLoader>(scene.Root("LevelLoader"));
        levelLoader.transition = levelLoader.gameObject.AddComponent<Animator>();
        scene.Add<TermsOfService>(scene.Root("TermsOfService"));

        // The settings and pause canvas.
        var settings = scene.Root("Settings Canvas");
        settings.AddComponent<Canvas>();
        // The four menus are inactive children of the canvas. "Audio Menu" and "Hero Panel" are
        // looked up again by name further down, so renaming them here breaks those lookups.
        scene.Add<AudioMenuOpener>(settings).Set("audioMenu", Child(settings, "Audio Menu", false)).Set("inputMenu", Child(settings, "Input Menu", false))
            .Set("buttonsPanel", Child(settings, "Buttons Panel", false)).Set("heroPanel", Child(settings, "Hero Panel", false));
        var resolution = scene.Add<ScreenResolution>(settings);
        // Each tuple becomes one Resolutions entry in the listed order; for example, (1920, 1080)
        // becomes width 1920 and height 1080.
        resolution.gameResolutions = new (int Width, int Height)[] { (1920, 1080), (1280, 720), (1600, 900), (2560, 1440) }
            .Select(size => new ScreenResolution.Resolutions { width = size.Width, height = size.Height }).ToArray();
        resolution.resolutionText = Ui<TextMeshProUGUI>(settings, "Resolution");
        resolution.ToggleFullScreen = Ui<Toggle>(settings, "Fullscreen");
        scene.Add<VsyncFpsType>(settings).Set("display", Ui<TextMeshProUGUI>(settings, "Vsync"));
        var optionMenu = Child(settings, "Option Menu", false);
        optionMenu.AddComponent<CanvasGroup>();
        scene.Add<PauseMenu>(settings).optionMenu = optionMenu;

        scene.Get<SynergyManager>().Set("synergies", assets.Synergies.ToArray());
        scene.Get<HeroDataManager>().Set("allHeroPool", new List<HeroDataRework>(assets.Heroes)).Set("defaultHeroes", new List<HeroDataRework>(assets.DefaultHeroes));
        scene.Get<TutorialFlow>().Set("tutorialPrefab", assets.TutorialPrefab);
        scene.Get<EventSetter>().Event = EventOptions.None;
        var items = scene.Get<ItemManager>();
        items.itemList = new List<ItemData>(assets.Items);
        // Builds seven borders, "Rarity 0" to "Rarity 6". The colour array below is also seven
        // long, so the two index alike.
        items.rarityBorders = Enumerable.Range(0, 7).Select(i => BootAssets.Sprite("Rarity " + i)).ToArray();
        items.Set("rarityColor", Enumerable.Repeat(Color.white, 7).ToArray());
        items.Set("MerchantList", new List<ItemData>(assets.MerchantItems)).Set("CakesList", new List<ItemData>(assets.Cakes)).Set("HalloweenList", new List<ItemData>(assets.EventItems));
        // The skin manager is held in a local because its icons and borders are filled further
        // down.
        var skins = scene.Get<SkinManager>().Set("heroDataManager", scene.Get<HeroDataManager>());
        skins.HeroSkins = new Dictionary<string, List<SkinData>>(assets.HeroSkins);
        scene.Get<CombatManager>().heroThemedLevels = new List<EliteHeroInfo>(assets.ThemedLevels);
        var zones = scene.Get<ZonesManager>().Set("zones", new List<ZoneData>(assets.Zones));
        zones.EventZone = assets.EventZone;
        scene.Get<AchievementManager>().Achievements = new Dictionary<int, AchievementData>(assets.Achievements);

        var bag = scene.Get<BagData>();
        // The holders are created active, but they sit under inactive core children, so nothing
        // under them wakes before the core switches them on.
        bag.ItemHolder = Child(bag.gameObject, "Items").transform;
        var party = scene.Get<PartyData>();
        party.HeroHolder = Child(party.gameObject, "Heroes").transform;
        party.ItemHolder = Child(party.gameObject, "Items").transform;
        // FirstOrDefault gives null when the assets have no hero with ID "king".
        party.Set("kingPrefab", assets.Heroes.FirstOrDefault(h => h.ID == "king"));

        var compendium = scene.Get<CompendiumController>();
        var compendiumCanvas = Child(compendium.gameObject, "Canvas", false);
        compendiumCanvas.AddComponent<Canvas>();
        compendium.Set("canvas", compendiumCanvas).Set("itemPanel", Child(compendiumCanvas, "Items")).Set("itemBasePrefab", assets.CompendiumCell)
            .Set("continueButton", Ui<Button>(compendiumCanvas, "Continue")).Set("scrollRect", Ui<ScrollRect>(compendiumCanvas, "Scroll"));

        var tooltips = scene.Get<TooltipManager>();
        tooltips.listBase = Child(tooltips.gameObject, "List Base");
        tooltips.listBase.AddComponent<CanvasGroup>();
        tooltips.canvas = tooltips.gameObject.AddComponent<Canvas>();
        tooltips.moveContainer = Ui<RectTransform>(tooltips.gameObject, "Move Container").gameObject;
        tooltips.listContainerPrefab = assets.TooltipColumn;
        // A chained assignment: all four of these presets point at the same cell prefab, and the
        // next line does the same for the hero cells.
        tooltips.tooltipPresetBase = tooltips.tooltipPresetSkill = tooltips.tooltipPresetSkillLocked = tooltips.tooltipPresetBuff = assets.TooltipCell;
        tooltips.tooltipPresetHero = tooltips.tooltipPresetItem = tooltips.tooltipPresetPet = assets.TooltipHeroCell;

        // The warning popup: a body that navigates, a close button and a button per choice, with one sprite per ButtonColor.
        var warning = scene.Get<WarningManager>().gameObject;
        var messageBody = Child(warning, "Message Body", false);
        messageBody.AddComponent<NavigationManager>();
        var choices = new List<Button>();
        // Creates three choice buttons, named "Button 1" to "Button 3".
        for (int i = 1; i <= 3; i++)
        {
            choices.Add(LabelledButton(warning, "Button " + i));
        }
        scene.Get<WarningManager>().Set("message", Ui<TextMeshProUGUI>(warning, "Message")).Set("messageBody", messageBody)
            .Set("closeButton", LabelledButton(warning, "Close")).Set("buttons", choices)
            .Set("buttonSprites", new List<Sprite> { BootAssets.Sprite("Green"), BootAssets.Sprite("Red"), BootAssets.Sprite("Grey"), BootAssets.Sprite("Yellow") });

        var language = scene.Get<LanguageManager>();
        language.Set("panel", Child(language.gameObject, "Panel", false)).Set("title", Ui<TextMeshProUGUI>(language.gameObject, "Title"));
        language.languageSelected = Ui<TextMeshProUGUI>(language.gameObject, "Selected");

        var confirm = scene.Get<ConfirmScreenManager>();
        confirm.MessageBody = Child(confirm.gameObject, "Message Body", false);
        confirm.MessageBody.AddComponent<NavigationManager>();
        confirm.messageText = Ui<TextMeshProUGUI>(confirm.gameObject, "Message");
        confirm.confirmButton = LabelledButton(confirm.gameObject, "Confirm");
        confirm.cancelButton = LabelledButton(confirm.gameObject, "Cancel");
        confirm.closeButton = Ui<Button>(confirm.gameObject, "Close");

        // The confirm popup's cancel and close hide its body. The sounds, the music, and the saved volumes' loader.
        confirm.cancelButton.onClick.AddListener(() => confirm.MessageBody.SetActive(false));
        // Both listeners are runtime ones added with AddListener, unlike the persistent ones the
        // page below uses.
        confirm.closeButton.onClick.AddListener(() => confirm.MessageBody.SetActive(false));
        scene.Get<SoundManager>().Set("sounds", assets.Sounds.ToArray());
        scene.Get<AudioMenuOpener>().Set("sounds", assets.Sounds.ToArray());
        scene.Get<MusicManager>().Set("music", BootAssets.Clip("Music"));
        scene.Get<WickedAudio>().Set("audioKeyClips", new[] { "buyBig", "consume" }
            .Select(key => new WickedAudioAux { key = key, clips = new List<AudioClip> { BootAssets.Clip(key) } }).ToList());
        // AudioVolumes goes onto the settings root after the audio managers have been filled.
        scene.Add<AudioVolumes>(settings);

        // The settings canvas's options page: the volumes, the screen, input and language choices, the display options.
        var page = settings.transform.Find("Audio Menu").gameObject;
        // Each call creates a labelled button on the page and adds the call as a persistent
        // listener through the UnityEditor API, which is available only where the editor
        // assemblies are loaded.
        void Wired(string name, UnityEngine.Events.UnityAction call) =>
            UnityEditor.Events.UnityEventTools.AddPersistentListener(LabelledButton(page, name).onClick, call);
        // Indices 0 to 3 hold the Music, Effect, Shop and Bard sliders, in that order, as the next
        // line reads them.
        var volumes = new[] { "Music", "Effect", "Shop", "Bard" }.Select(name => Ui<Slider>(page, name)).ToArray();
        Ui<AudioPanelUI>(page, "Audio").Set("musicSlider", volumes[0]).Set("effectSlider", volumes[1]).Set("shopSlider", volumes[2]).Set("bardSlider", volumes[3]);
        // This option shares the toggle created for ScreenResolution, so both components act on
        // the same control.
        Ui<SetFullscreenToggleOnActivate>(page, "Fullscreen Option").Set("manager", resolution).Set("MyToggle", resolution.ToggleFullScreen);
        Wired("Next Resolution", resolution.NextResolution);
        Wired("Prev Resolution", resolution.PrevResolution);
        Wired("Next Vsync", scene.Get<VsyncFpsType>().NextVsyncOption);
        Wired("Prev Input", scene.Get<InputTypeManager>().PrevInput);
        // The language trigger component is added to the page itself, and its method becomes the
        // button's listener.
        Wired("Languages", page.AddComponent<LanguageChangeWithTrigger>().OpenLanguageMenu);
        Ui<SetDamageNumbersOnActivate>(page, "Damage Numbers Option").Set("myToggle", Ui<Toggle>(page, "Damage Numbers"));
        Ui<SetScrenshakeOnActivate>(page, "Screenshake Option").Set("myToggle", Ui<Toggle>(page, "Screenshake"));
        var zoomMarker = Ui<ToggleController>(page, "Zoom Marker").Set("marker", Ui<Image>(page, "Zoom Check"));
        // Set returns the component, so the button is wired to the Toggle method of the zoom
        // option after its state field has been given the value true.
        Wired("Zoom", Ui<SetZoomOnActivate>(page, "Zoom Option").Set("toggle", zoomMarker).Set("state", true).Toggle);
        Ui<ReducedUIToogle>(page, "Reduced UI Option").Set("myToggle", Ui<Toggle>(page, "Reduced UI"));
        Ui<SliderFontSize>(page, "Font Size Option").Set("mySlider", Ui<Slider>(page, "Font Size"));
        Wired("Advanced Tooltips", Ui<AdvancedTooltipsSettings>(page, "Advanced Option").Set("marker", Ui<Image>(page, "Advanced Check")).Toggle);
        Ui<ClassicTooltipsSettings>(page, "Classic Option").Set("toggle", Ui<Toggle>(page, "Classic Tooltips"));
        // The two cursor textures are blank, at 64 by 64 and 32 by 32.
        Ui<SetBiggerCursorOnActive>(page, "Cursor Option").Set("setBigCurtor_Toggle", Ui<Toggle>(page, "Bigger Cursor"))
            .Set("bigCursorTexture", new Texture2D(64, 64)).Set("defaultCursorTexture", new Texture2D(32, 32));
        Ui<PositivityMode>(page, "Focus Option").Set("myToggle", Ui<Toggle>(page, "Pause Out Of Focus"));
        // The option's key is a plain string, handed to the generic toggle.
        Ui<PauseGenericToogleOption>(page, "Hide Nick Option").Set("optionKey", "HidePlayerNickOnDuel").Set("genericToggle", Ui<Toggle>(page, "Hide Nick"));
        var restoreMarker = Ui<ToggleController>(page, "Restore Marker").Set("marker", Ui<Image>(page, "Restore Check"));
        Ui<RestoreSteamAchievementsMenuToogle>(page, "Restore Option").Set("myToggle", Ui<Toggle>(page, "Restore Steam")).Set("toggle", restoreMarker)
            .Set("state", true);

        // The unlock-reward popup, kept across scenes as a child of the core managers: one banner per rank bracket, one
        // trophy per rank. The achievement popup, spawned under its manager, and the manager's list.
        var rewards = scene.Add<RewardManager>(Child(core, "RewardManager", false));
        // The panel starts inactive.
        var rewardPanel = Child(rewards.gameObject, "Panel", false);
        // Builds sixteen banners, "Rank 0" to "Rank 15", and four trophies, "Trophy 0" to "Trophy
        // 3".
        rewards.Set("panel", rewardPanel).Set("displayIcon", Ui<Image>(rewardPanel, "Icon")).Set("displayName", Ui<TextMeshProUGUI>(rewardPanel, "Name"))
            .Set("displayDesc", Ui<TextMeshProUGUI>(rewardPanel, "Description")).Set("bounceTrigger", Ui<BounceOnTrigger>(rewardPanel, "Bounce"))
            .Set("rankBannersRef", Enumerable.Range(0, 16).Select(i => BootAssets.Sprite("Rank " + i)).ToList())
            .Set("trophies", Enumerable.Range(0, 4).Select(i => BootAssets.Sprite("Trophy " + i)).ToList()).Set("rewardSfx", BootAssets.Clip("Reward"));
        var achievements = scene.Get<AchievementManager>();
        achievements.Set("prefabNotification", assets.AchievementNotification).Set("achievementSpawn", Child(achievements.gameObject, "Spawn").transform)
            .Set("achievementList", Child(achievements.gameObject, "List", false));

        // The pause menu's party panel with a slot per party place, each with its three item cells; the move scheme's name;
        // each device's hotkey icons; the cursor's images under the child that follows the pointer.
        var heroPanel = settings.transform.Find("Hero Panel").gameObject;
        // Creates five slots, "Slot 0" to "Slot 4", each built by HeroSlot with its three item
        // cells.
        heroPanel.AddComponent<PauseMenuHeroPanel>().heroList = Enumerable.Range(0, 5).Select(i => HeroSlot(heroPanel, "Slot " + i)).ToList();
        scene.Get<InputTypeManager>().Set("inputDisplay", Ui<TextMeshProUGUI>(scene.Get<InputTypeManager>().gameObject, "Scheme"));
        // Builds one inner dictionary per DeviceType, holding one sprite per HotkeyType, named
        // after the device and then the key with a space between, so every pair has an entry.
        scene.Get<InputManager>().Set("hotkeyDeviceDictionary", Enum.GetValues<DeviceType>().ToDictionary(device => device,
            device => Enum.GetValues<HotkeyType>().ToDictionary(key => key, key => BootAssets.Sprite(device + " " + key))));
        var cursor = scene.Get<GlobalCursor>();
        var cursorImages = Ui<RectTransform>(cursor.gameObject, "Images");
        cursor.Set("ParentImage", cursorImages).Set("cursorImage", Ui<Image>(cursorImages.gameObject, "Cursor"))
            .Set("bigCursorImage", Ui<Image>(cursorImages.gameObject, "Big Cursor"));

        // The duels' week variants; the profile's icons and borders; Dreek's gods.
        scene.Get<DuelProgressManager>().Set("duelVariants", new List<DuelVariantCard>(assets.DuelVariants));
        // These are the skin manager's remaining lists, using the local kept when it was filled
        // above.
        skins.Icons = new List<IconData>(assets.Icons);
        skins.Borders = new List<IconData>(assets.Borders);
        scene.Get<DreekProgressController>().Set("redBlesses", new List<DreekBlessData>(assets.RedGods)).Set("blueBlesses", new List<DreekBlessData>(assets.BlueGods));

        // The list keeps the order of Savables. Each of those types was added earlier, either as a
        // core child or a persistent root, so every lookup succeeds.
        var savables = new List<Component>();
        foreach (Type type in Savables)
        {
            savables.Add(scene.Get(type));
        }
        saveManager.Set("savableComponents", savables);

        // Activation follows the Roots order: camera, event system, connection and save managers,
        // core, the persistent managers in array order, then the splash screen, loader, terms and
        // settings canvas. Each root's Awake calls run at its turn.
        foreach (GameObject root in scene.Roots)
        {
            root.SetActive(true);
        }
        // This step comes after activation because BootAssets.Interactions invokes
        // LoadInteractions on this component, which by now has woken.
        var interactions = scene.Get<InteractionNodeData>();
        interactions.Set("nodeDataRework", BootAssets.Interactions(interactions));
        return scene;
    }

    /// <summary>
    /// The active state is set before parenting. Under an inactive parent, the child stays inactive
    /// in the hierarchy whatever the flag says.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var child = new GameObject(name);
        child.SetActive(active);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// A pause party panel's slot: the hero's image and its three item cells, each an item on its rarity border.
    /// </summary>
    private static GameObject HeroSlot(GameObject panel, string name)
    {
        // The slot's root carries the hero's Image. The cells, named "Item 0" to "Item 2", are
        // added beneath it.
        GameObject slot = Ui<Image>(panel, name).gameObject;
        for (int i = 0; i < 3; i++)
        {
            var cell = Ui<EndCombatHudHeroItem>(slot, "Item " + i);
            cell.Set("itemBg", Ui<Image>(cell.gameObject, "Border")).Set("itemImage", Ui<Image>(cell.gameObject, "Icon"))
                .Set("defaultItemSprite", BootAssets.Sprite("Locked Item"));
        }
        return slot;
    }

    /// <summary>
    /// A button with its image and its label, as the game's buttons are built.
    /// </summary>
    public static Button LabelledButton(GameObject parent, string name)
    {
        // The image goes on the button's own object, and the label is added as a child text named
        // "Label".
        var button = Ui<Button>(parent, name);
        button.gameObject.AddComponent<Image>();
        Ui<TextMeshProUGUI>(button.gameObject, "Label");
        return button;
    }

    /// <summary>
    /// Creates an active child named after the field, adds T, and returns the component that
    /// Inspector.Deserialize gives back.
    /// </summary>
    public static T Ui<T>(GameObject parent, string name) where T : Component => Inspector.Deserialize(Child(parent, name).AddComponent<T>());
}

/// <summary>
/// What the boot scene holds, for the tests built on it.
/// </summary>
public sealed class BootScene
{
    /// <summary>
    /// Holds one component per type: a second Add for the same type replaces the first. Get throws
    /// KeyNotFoundException for a type that was never added.
    /// </summary>
    private readonly Dictionary<Type, Component> components = new Dictionary<Type, Component>();

    public BootAssets Assets { get; internal set; }
    /// <summary>
    /// The order of creation is the order BuildBootScene activates them in.
    /// </summary>
    public List<GameObject> Roots { get; } = new List<GameObject>();

    public T Get<T>() where T : Component => (T)Get(typeof(T));

    public Component Get(Type type) => components[type];

    /// <summary>
    /// Each root starts inactive, so components added to it do not run Awake until the root is
    /// switched on.
    /// </summary>
    internal GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        Roots.Add(go);
        return go;
    }

    internal T Add<T>(GameObject go) where T : Component => (T)Add(typeof(T), go);

    /// <summary>
    /// Registers the component that Deserialize returns and hands it back, which lets callers chain
    /// calls straight after Add.
    /// </summary>
    internal Component Add(Type type, GameObject go) => components[type] = Inspector.Deserialize(go.AddComponent(type));
}
