/*
 * Boots the game to the menu and builds every scene of a run in code as SceneManager loads it, so
 * run tests can play through real scene changes. Start hooks BuildScene on sceneLoaded, and each
 * scene's build stores its key objects in the protected fields, which always point at the current
 * scene. Helpers then act as the player: NewRun, PickZone, StartRun, GoToMap, Enter, PlayRoom and
 * PlayTo chain clicks and frame runs, each ending once the next scene is up. Auto fills a
 * component's still-empty serialized engine references with child objects by reflection, so
 * builders set only the game's own references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRAVETOR.Levels;
using Lean.Localization;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Tests.Run
{
    /// <summary>
    /// A booted game at the menu, and every scene of the run built as its scene file would hold it when SceneManager
    /// loads it.
    /// </summary>
    public abstract class RunTest : GameTest
    {
        /// <summary>
        /// Booted scene from BuildBootScene, used to reach boot-time managers such as the save
        /// manager.
        /// </summary>
        protected BootScene Game;
        /// <summary>
        /// Inactive, persistent holder for templates: components under it never wake, and it
        /// outlives scene loads.
        /// </summary>
        protected Transform Prefabs;
        /// <summary>
        /// Applied to the boot data after the fixture's own changes and before the boot scene is
        /// built.
        /// </summary>
        private readonly Action<BootAssets> extraAssets;

        // The objects of the scene now active, as the scene holds them.
        protected Dictionary<string, GameModeButton> ModeButtons;
        /// <summary>
        /// Assigned by the scene builders and overwritten on each load, so a field from an earlier
        /// scene may point at destroyed objects.
        /// </summary>
        protected DifficultyPanel Difficulty;
        protected List<ZoneBehaviour> ZoneButtons;
        protected Button ZoneConfirm;
        protected ShopPlayButtonEnabler PlayEnabler;
        protected Button Play;
        protected MapGenerator Map;
        protected CombatSpawner Spawner;
        protected Button Leave;
        protected UglyGameReset Victory;

        /// <summary>
        /// xUnit makes a new instance per test, so every test starts from a freshly booted menu.
        /// </summary>
        protected RunTest(Action<BootAssets> assets = null)
        {
            extraAssets = assets;
            Start();
        }

        /// <summary>
        /// Quits and starts the program again on the same save folder, up to the menu.
        /// </summary>
        protected void Restart()
        {
            // The engine reset comes first, then the build scene list is set again, then Start
            // boots again and waits for the new menu, refreshing every scene field.
            Engine.Reset();
            Boot.SetBuildScenes();
            Start();
        }

        /// <summary>
        /// Boots, patches the assets and waits for the menu; Restart reuses it after a reset.
        /// </summary>
        private void Start()
        {
            Boot.ReloadDomain();
            // Every later scene load is built by BuildScene before the game's objects use it.
            SceneManager.sceneLoaded += BuildScene;
            // A fixed seed makes random draws, such as map layouts, repeat from run to run.
            UnityEngine.Random.InitState(11);
            // Cleared so the wait below ends only once the new menu has been built and has set it
            // again.
            ModeButtons = null;
            var holder = new GameObject("Run Prefabs");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            Prefabs = holder.transform;

            // Every fight ends by the spawner's own win path as soon as it starts: the zones' sheets hold no enemy and
            // the heroes no shadow for the stages' waves to name (the fights themselves are job 35's).
            var data = new BootAssets();
            foreach (ZoneData zone in data.Zones.Append(data.EventZone))
            {
                // Empty enemy sheets and no shadow prefabs leave the waves nothing to spawn, so
                // each fight ends by the spawner's own win path.
                zone.EnemySheet.Clear();
            }
            data.Heroes.ForEach(hero => hero.ShadowHeroPrefab = null);
            extraAssets?.Invoke(data);
            Game = Boot.BuildBootScene(data);
            LeanLocalization.AddPhrase("EN", "Level", "Level");
            LeanLocalization.AddPhrase("EN", "Boss", "Boss");

            // Waits up to 600 frames for the menu's buttons and for the save manager to finish
            // loading, then lets three more frames pass.
            Engine.RunUntil(() => ModeButtons != null && Game.Get<WickedSaveManager>().DoneLoading, 600);
            Engine.RunFrames(3);
        }

        protected static string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Fails with the exceptions the game logged (the duel server's login, not part of a run, aside).
        /// </summary>
        protected void RanClean()
        {
            // Only lines starting "Exception:" count, and those mentioning DuelServerComs are
            // ignored.
            var exceptions = Log.Where(l => l.StartsWith("Exception:") && !l.Contains("DuelServerComs")).ToList();
            Check(exceptions.Count == 0, string.Join("\n", exceptions));
        }

        protected static void Click(Component target)
        {
            // A pointer click on the object, so a Button's onClick fires with its persistent
            // listeners.
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// Runs frames until the scene is active and its objects have started.
        /// </summary>
        protected static void RunToScene(string scene)
        {
            // Fails after 900 frames without the scene; the four extra frames let its objects run
            // Start.
            Check(Engine.RunUntil(() => ActiveScene == scene, 900), $"scene {scene} not reached (at {ActiveScene})");
            Engine.RunFrames(4);
        }

        protected static void Check(bool condition, string message)
        {
            if (!condition) throw new Xunit.Sdk.XunitException(message);
        }

        // ---- the run's steps as the player takes them ----------------------------------------------------------

        /// <summary>
        /// Menu → mode → difficulty (confirmed) → "Zones Web".
        /// </summary>
        protected void NewRun(string mode, DifficultyOptions difficulty = DifficultyOptions.Normal)
        {
            Click(ModeButtons[mode]);
            // The panel gets up to 30 frames to open.
            Engine.RunUntil(() => Difficulty.IsScreenOpened(), 30);
            // The difficulty is set only when the current one differs.
            if (DifficultyManager.GetDifficultyEnum() != difficulty)
            {
                Difficulty.SetDifficulty((int)difficulty);
            }
            Click(Difficulty.ConfirmButton);
            RunToScene("Zones Web");
        }

        /// <summary>
        /// Picks a zone (first click selects, second confirms) → "Shop Rework First".
        /// </summary>
        protected void PickZone(ZoneId zone)
        {
            // First throws if no button holds that zone.
            var button = ZoneButtons.First(z => z.Data.zoneId == zone);
            Click(button);
            // One step between the clicks lets the first click's selection take effect before the
            // second confirms it.
            Engine.Step();
            Click(button);
            RunToScene("Shop Rework First");
        }

        /// <summary>
        /// The first hero of the shop: the party slot takes it and the purchase event fires, as buying it does (job 21).
        /// </summary>
        protected HeroDataRework BuyHero(string id, int slot = 0)
        {
            var hero = Object.Instantiate(HeroDataManager.Instance.GetHeroByID(id));
            // Slots map to tags 0 front, 1 left, 2 back, 3 right; slot 4 has no tag and throws.
            hero.GetComponent<EntityController>().Tags.Add(new[] { "front", "left", "back", "right" }[slot]);
            PartyData.Instance.AddHeroToParty(hero, slot);
            ShopSellerHeroes.OnBuyHero?.Invoke();
            return hero;
        }

        /// <summary>
        /// A new Normal campaign run in Forest up to the first shop, with these heroes bought into slots 0, 1, ...
        /// (null leaves a slot empty).
        /// </summary>
        protected void StartRun(params string[] heroes)
        {
            NewRun("Campaign");
            PickZone(ZoneId.Forest);
            for (int slot = 0; slot < heroes.Length; slot++)
            {
                // A null entry leaves that slot empty and keeps later heroes in their own slots.
                if (heroes[slot] != null)
                {
                    BuyHero(heroes[slot], slot);
                }
            }
        }

        protected void GoToMap()
        {
            Click(Play);
            RunToScene("Map");
            Engine.RunFrames(3);
        }

        protected List<MapNode> Nodes => Map.GetComponentsInChildren<MapNode>().ToList();

        /// <summary>
        /// Nodes the player can enter now, leaving out ones already visited.
        /// </summary>
        protected List<MapNode> Enterable => Nodes.Where(n => n.CanEnter && !n.Visited).ToList();

        /// <summary>
        /// Clicks a node to select it, then again to enter it.
        /// </summary>
        protected static void Enter(MapNode node)
        {
            Click(node);
            Engine.Step();
            Click(node);
        }

        /// <summary>
        /// The fight's end screen, once the spawner has won the fight by its own path.
        /// </summary>
        protected EndCombatHudController WinFight()
        {
            EndCombatHudController screen = null;
            // The assignment inside the predicate keeps the found screen; the Unity Object
            // converts to false while none exists, for up to 120 frames.
            Engine.RunUntil(() => screen = Object.FindFirstObjectByType<EndCombatHudController>(), 120);
            Check(screen, "no end screen");
            return screen;
        }

        protected static InteractionNodeController Room => Object.FindFirstObjectByType<InteractionNodeController>();

        /// <summary>
        /// Hovers a board slot's option button, then clicks it.
        /// </summary>
        protected static void ChooseOption(int slot)
        {
            var option = ((List<GameObject>)Inspector.Get(Room, "nodeOptionContainers"))[slot];
            // The option is hovered before it is clicked, as a player's pointer would do.
            ExecuteEvents.Execute(option, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Click(option.transform);
        }

        /// <summary>
        /// Enters a node and plays its room to its end, back to the shop: a fight is won, the king's option taken or
        /// the chest opened.
        /// </summary>
        protected void PlayRoom(MapNode node)
        {
            Enter(node);
            // Up to 300 frames for the map to give way to the room's scene.
            Check(Engine.RunUntil(() => ActiveScene != "Map", 300), "node not entered");
            Engine.RunFrames(4);
            // StartsWith also matches zone combat scenes such as "Combat Frost".
            if (ActiveScene.StartsWith("Combat"))
            {
                Click((Button)Inspector.Get(WinFight(), "continueButton"));
            }
            else if (ActiveScene == "InteractionNode")
            {
                // A treasure room is played by opening its chest; any other room by taking board
                // option 0.
                if (InteractionManager.currentInteraction == Interaction.Treasure)
                {
                    Click(Room.transform.Find("Chest"));
                }
                else
                {
                    ChooseOption(0);
                }
                Click(Leave);
            }
            RunToScene("Shop Rework");
        }

        /// <summary>
        /// Plays the first enterable node, room after room, until a node of the type can be entered.
        /// </summary>
        protected MapNode PlayTo(NodeTypes type)
        {
            // At most 14 rooms: each pass returns a node of the type if one is enterable, else
            // plays the first enterable node and goes back to the map.
            for (int i = 0; i < 14; i++)
            {
                MapNode node = Enterable.FirstOrDefault(n => n.Type == type);
                if (node)
                {
                    return node;
                }
                PlayRoom(Enterable.First());
                GoToMap();
            }
            throw new Xunit.Sdk.XunitException("no " + type + " node reached");
        }

        // ---- inspector data ------------------------------------------------------------------------------------

        /// <summary>
        /// Gives a component's empty serialized engine references (texts, images, buttons, objects) a child each, as
        /// the prefab holds them; references to the game's own types are set by the caller.
        /// </summary>
        private static T Auto<T>(T component) where T : Component
        {
            // Walks from the component's type up through its base types, stopping at the first
            // type from UnityEngine.Object's own assembly, so only the game's declared fields are
            // visited.
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skips fields that are neither public nor [SerializeField], and fields
                    // already holding a live object.
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(component) as Object)
                    {
                        continue;
                    }
                    // TMP_Text fields get a TextMeshProUGUI.
                    Type type = f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : f.FieldType;
                    if (type == typeof(GameObject))
                    {
                        f.SetValue(component, Boot.Child(component.gameObject, f.Name));
                    }
                    else if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly && !type.IsAbstract)
                    {
                        GameObject child = Boot.Child(component.gameObject, f.Name);
                        // Transform cannot be added as a component, so the child's own transform
                        // is used.
                        f.SetValue(component, type == typeof(Transform) ? child.transform : child.AddComponent(type));
                    }
                }
            }
            // Deserialize runs after the references are filled.
            return Inspector.Deserialize(component);
        }

        private static Button UiButton(GameObject parent, string name, params UnityAction[] persistent)
        {
            var button = Boot.Ui<Button>(parent, name);
            // The button gets an Image and a "Text" child, and each call becomes a persistent
            // onClick listener, the way one set in a scene file is stored.
            button.gameObject.AddComponent<Image>();
            Boot.Ui<TextMeshProUGUI>(button.gameObject, "Text");
            foreach (UnityAction call in persistent)
            {
                UnityEventTools.AddPersistentListener(button.onClick, call);
            }
            return button;
        }

        private static LoadSceneOnTrigger SceneLink(GameObject go, string scene)
        {
            // LoadSceneOnTrigger with sceneTarget set; builders wire its GoToScene to a button's
            // click.
            var link = go.AddComponent<LoadSceneOnTrigger>();
            link.sceneTarget = scene;
            return link;
        }

        // ---- the scenes ----------------------------------------------------------------------------------------

        private void BuildScene(Scene scene, LoadSceneMode mode)
        {
            var roots = new List<GameObject>();
            // Each root is created inactive and activated only after the whole scene is built, so
            // every Awake and OnEnable sees its references already set.
            GameObject Root(string name)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                roots.Add(go);
                return go;
            }

            Root("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            // Every scene gets a camera and an EventSystem; Click builds its pointer events from
            // EventSystem.current.
            Root("EventSystem").AddComponent<EventSystem>();
            // The scene name goes through BaseScene before matching; combat scenes fall to the
            // default case and are matched by prefix.
            switch (ClassicTooltips.BaseScene(scene.name))
            {
                case "Menu":
                    BuildMenu(Root("Menu Canvas"));
                    break;
                case "Zones Web":
                    BuildZones(Root("World"));
                    break;
                case "Shop Rework First":
                // Both shop scenes get the same build.
                case "Shop Rework":
                    BuildShop(Root("Shop"));
                    break;
                case "Map":
                    BuildMap(Root("Map Canvas"));
                    break;
                case "InteractionNode":
                    BuildInteraction(Root("Interaction"));
                    break;
                case "VictoryScreen":
                    BuildVictory(Root("Victory"));
                    break;
                default:
                    if (scene.name.StartsWith("Combat"))
                    {
                        BuildCombat(Root("Combat"));
                    }
                    break;
            }
            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
        }

        private void BuildMenu(GameObject canvas)
        {
            var modes = Boot.Child(canvas, "Game Modes");
            // Marks the mode screen as the first navigation screen of the menu.
            modes.AddComponent<NavigationManager>().FirstNavegationScreen = true;
            Auto(modes.AddComponent<ChangeGameMode>());

            var scroll = Boot.Child(canvas, "Mode Scroll");
            var content = Boot.Child(scroll, "Content").AddComponent<RectTransform>();
            ModeButtons = new Dictionary<string, GameModeButton>();
            // These ids are the keys of ModeButtons and the mode names that NewRun takes.
            foreach (string id in new[] { "Tutorial", "Campaign", "Duel", "JKJK", "Loop" })
            {
                var go = Boot.Child(content.gameObject, id);
                go.AddComponent<RectTransform>();
                var button = go.AddComponent<GameModeButton>();
                button.gameModeID = id;
                UnityEventTools.AddPersistentListener(go.AddComponent<Button>().onClick, button.Select);
                // Filling ModeButtons is what ends Start's wait for the menu.
                ModeButtons[id] = button;
            }
            var magnetic = Auto(scroll.AddComponent<MagneticScroll>());
            magnetic.scrollRect = scroll.AddComponent<ScrollRect>();
            magnetic.content = content;

            var difficulty = Boot.Child(canvas, "Difficulty");
            var panel = Boot.Child(difficulty, "Panel", false);
            // One toggler per difficulty modifier, each keyed by its option.
            var togglers = Enum.GetValues<DifficultyModifierOptions>().Select(option =>
            {
                var toggler = Inspector.Deserialize(Boot.Child(panel, option.ToString()).AddComponent<DifficultyToggler>()).Set("ModifierKey", option);
                toggler.myToggle = toggler.gameObject.AddComponent<Toggle>();
                return toggler;
            }).ToList();
            Difficulty = difficulty.AddComponent<DifficultyPanel>().Set("panel", panel).Set("togglers", togglers);
            Difficulty.ConfirmButton = UiButton(difficulty, "Confirm");
            // Auto runs after the explicit sets, so only references still empty get children.
            Auto(Difficulty);
            canvas.AddComponent<CanContinueController>();
        }

        private void BuildZones(GameObject root)
        {
            var world = root.AddComponent<WorldManager>();
            ZoneConfirm = UiButton(root, "Continue");
            ZoneConfirm.gameObject.AddComponent<BounceOnHover>();
            var newGame = ZoneConfirm.gameObject.AddComponent<ContinueGame>();
            // Listeners run in the order added: NewGame first, then AdvanceToShop.
            UnityEventTools.AddPersistentListener(ZoneConfirm.onClick, newGame.NewGame);
            UnityEventTools.AddPersistentListener(ZoneConfirm.onClick, world.AdvanceToShop);
            var tooltip = Boot.Child(root, "Tooltip", false);
            tooltip.AddComponent<RectTransform>();
            ZoneButtons = new List<ZoneBehaviour>();
            // One button per zone in ZonesManager's private list; PickZone looks them up by zone
            // id.
            foreach (ZoneData data in (List<ZoneData>)Inspector.Get(ZonesManager.Instance, "zones"))
            {
                var go = Boot.Child(root, data.Name);
                var zone = Auto(go.AddComponent<ZoneBehaviour>());
                zone.Data = data;
                UnityEventTools.AddPersistentListener(go.AddComponent<Button>().onClick, zone.SelectZone);
                ZoneButtons.Add(zone);
            }
            var pedestal = Auto(BootAssets.Prefab("Hero Pedestal").AddComponent<HeroPedestal>());
            Auto(world.Set("zones", ZoneButtons).Set("button", ZoneConfirm)
                .Set("tooltip", Auto(tooltip.AddComponent<ZoneTooltip>()).Set("heroesDisplayPrefab", pedestal)));
        }

        private void BuildShop(GameObject root)
        {
            root.AddComponent<NavigationManager>().FirstNavegationScreen = true;
            var heroes = root.AddComponent<ShopSellerHeroes>();
            var items = root.AddComponent<ShopSellerItems>();
            // The shop controller gets its two sellers before any of the three is filled by Auto.
            Auto(root.AddComponent<ShopSellerController>().Set("shopHeroes", heroes).Set("shopItems", items));
            Auto(heroes);
            Auto(items);
            Play = UiButton(root, "Play");
            Boot.Child(Play.gameObject, "Feedback").AddComponent<MoreMountains.Feedbacks.MMF_Player>();
            var onward = UiButton(root, "Continue");
            // The second link to the map starts hidden; PlayEnabler receives both buttons.
            onward.gameObject.SetActive(false);
            UnityEventTools.AddPersistentListener(Play.onClick, SceneLink(Play.gameObject, "Map").GoToScene);
            UnityEventTools.AddPersistentListener(onward.onClick, SceneLink(onward.gameObject, "Map").GoToScene);
            Auto(Boot.Child(root, "Level").AddComponent<LevelIndicator>());
            PlayEnabler = Auto(Boot.Child(root, "Play Enabler").AddComponent<ShopPlayButtonEnabler>()
                .Set("button", Play).Set("continueButton", onward).Set("tooltip", root.AddComponent<TranslatedTooltip>()));
        }

        private void BuildMap(GameObject canvas)
        {
            // The node template lives under the inactive holder, so only the copies the generator
            // makes ever wake.
            var node = Boot.Child(Prefabs.gameObject, "Map Node");
            node.AddComponent<RectTransform>();
            Boot.Child(node, "Icon").AddComponent<SpriteRenderer>();
            var button = node.AddComponent<Button>();
            var mapNode = Auto(node.AddComponent<MapNode>().Set("bounceOnHover", node.AddComponent<BounceOnHover>()));
            UnityEventTools.AddPersistentListener(button.onClick, mapNode.Click);
            // eliteInterface is created by Auto, then hidden.
            mapNode.eliteInterface.SetActive(false);
            ((GameObject)Inspector.Get(mapNode, "defaultNodeIcon")).AddComponent<SpriteRenderer>();
            // Twelve empty sprites for the generator's node icons.
            mapNode.Set("sprites", Enumerable.Range(0, 12).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray());
            var mark = Boot.Child(Prefabs.gameObject, "Current Mark");
            // The current-position mark carries the tag "Marker".
            mark.tag = "Marker";

            var go = Boot.Child(canvas, "Map");
            go.AddComponent<RectTransform>();
            Map = go.AddComponent<MapGenerator>().Set("nodePrefab", mapNode).Set("actualMark", mark)
                .Set("navigationManager", canvas.AddComponent<NavigationManager>())
                .Set("mapLine", Boot.Child(Prefabs.gameObject, "Line").AddComponent<LineRenderer>())
                .Set("deactivatedLine", Boot.Child(Prefabs.gameObject, "Line Off").AddComponent<LineRenderer>())
                .Set("markedX", Boot.Child(Prefabs.gameObject, "X")).Set("lineContainer", Boot.Child(canvas, "Lines"))
                .Set("continueButton", UiButton(canvas, "Continue")).Set("backButton", UiButton(canvas, "Back"))
                .Set("optionsButton", UiButton(canvas, "Options"));
            ((Button)Inspector.Get(Map, "continueButton")).gameObject.AddComponent<CanvasGroup>();
            // Auto fills what is left, after the generator's template and line references are set.
            Auto(Map);
        }

        private void BuildCombat(GameObject root)
        {
            Boot.Child(root, "Party").AddComponent<PartyController>();
            Boot.Child(root, "Death Triggers").AddComponent<DeathTriggerManager>();
            Boot.Child(root, "Token").AddComponent<EndCombatToken>();
            // The end screen is a template under the holder: five hero cards, each with three item
            // slots.
            var screen = Boot.Child(Prefabs.gameObject, "End Combat Hud");
            Boot.Child(screen, "Canvas").AddComponent<Canvas>();
            var cards = Enumerable.Range(0, 5).Select(i =>
            {
                var card = Auto(Boot.Child(screen, "Hero " + i).AddComponent<EndCombatHudHero>());
                card.Set("itemSlots", Enumerable.Range(0, 3).Select(j => Auto(Boot.Child(card.gameObject, "Item " + j).AddComponent<EndCombatHudHeroItem>())).ToList());
                return card.gameObject;
            }).ToList();
            var hud = screen.AddComponent<EndCombatHudController>().Set("characterDisplays", cards)
                .Set("incomeList", Auto(Boot.Child(screen, "Income").AddComponent<EndCombatHudIncomeControl>()));
            Auto(hud);
            // The continue button comes from Auto; it is read back to wire EndLevel, and the loop
            // button is hidden until the game shows it.
            var continueButton = (Button)Inspector.Get(hud, "continueButton");
            UnityEventTools.AddPersistentListener(continueButton.onClick, hud.EndLevel);
            ((Button)Inspector.Get(hud, "loopButton")).gameObject.SetActive(false);

            // First throws if the item list has no "Lootbox".
            var lootbox = ItemManager.Instance.itemList.First(i => i.Name == "Lootbox");
            // The same screen serves both the normal and the duel end of a fight.
            Spawner = Auto(root.AddComponent<CombatSpawner>().Set("endLevelScreen", hud).Set("endLevelScreenDuel", hud).Set("lootboxReference", lootbox)
                .Set("stageDisplay", Boot.Child(root, "Stage").AddComponent<StageDisplay>())
                .Set("attributeControllerNana", Boot.Child(root, "Nana").AddComponent<AttributeController>())
                .Set("attributeControllerHero", Boot.Child(root, "Hero").AddComponent<AttributeController>())
                .Set("attributeControllerMiniboss", Boot.Child(root, "Miniboss").AddComponent<AttributeController>()));
        }

        private void BuildInteraction(GameObject root)
        {
            root.AddComponent<InteractionManager>().Set("bardInteraction", InteractionPrefab("Bard", true))
                .Set("treasureInteraction", InteractionPrefab("Treasure", false));
            var display = Boot.Child(Prefabs.gameObject, "Token").AddComponent<ShopTokenDisplay>()
                .Set("quantityText", Boot.Ui<TextMeshProUGUI>(Prefabs.gameObject, "Quantity"));
            Boot.Child(root, "Tokens").AddComponent<ShopTokenPanel>().Set("tokenDisplayPrefab", display);
            Leave = UiButton(root, "Leave");
            // Leave loads the shop, which ends every room in PlayRoom.
            UnityEventTools.AddPersistentListener(Leave.onClick, SceneLink(Leave.gameObject, "Shop Rework").GoToScene);
        }

        /// <summary>
        /// The bard (options read from the drawn interaction) or the chest (its own rewards): five board slots and
        /// five option buttons, in board order center, front, right, back, left.
        /// </summary>
        private GameObject InteractionPrefab(string name, bool bard)
        {
            // Built under the holder as a template; every board option starts inactive, each with
            // three images, and each of the five slots holds six sprite renderers.
            var go = Boot.Child(Prefabs.gameObject, name);
            Boot.Child(go, "Canvas").AddComponent<Canvas>();
            var options = Enumerable.Range(0, 5).Select(i =>
            {
                var option = UiButton(go, "Option " + i).gameObject;
                for (int j = 0; j < 3; j++)
                {
                    Boot.Child(option, "Image " + j).AddComponent<Image>();
                }
                option.SetActive(false);
                return option;
            }).ToList();
            var slots = Enumerable.Range(0, 5).Select(i =>
            {
                var slot = Boot.Child(go, "Slot " + i);
                for (int j = 0; j < 6; j++)
                {
                    Boot.Child(slot, "Sprite " + j).AddComponent<SpriteRenderer>();
                }
                return slot;
            }).ToList();
            // Each income template is a filled component on its own object under the holder.
            GameObject Income<T>(string prefab) where T : Component => Auto(Boot.Child(Prefabs.gameObject, prefab).AddComponent<T>()).gameObject;
            var controller = go.AddComponent<InteractionNodeController>();
            for (int i = 0; i < options.Count; i++)
            {
                // Each selector knows its controller and its index, and every option's click calls
                // InteractionOptionSelected.
                options[i].AddComponent<InteractionHeroSelector>().Set("owner", controller).Set("index", i);
                UnityEventTools.AddPersistentListener(options[i].GetComponent<Button>().onClick, controller.InteractionOptionSelected);
            }
            UiButton(go, "Chest", controller.OpenChest);
            // The controller gets five empty option and result texts, six loot positions, the four
            // income templates and five tier sprites; only the bard loads outside info.
            Auto(controller.Set("performLoadExternalInfo", bard)
                .Set("nodeOptions", Enumerable.Repeat("", 5).ToList()).Set("nodeDescriptionResults", Enumerable.Repeat("", 5).ToList())
                .Set("nodeOptionContainers", options).Set("partyCharacterSlots", slots)
                .Set("lootPositions", Enumerable.Range(0, 6).Select(i => Boot.Child(go, "Loot " + i)).ToList())
                .Set("goldIncomePrefab", Income<EndCombatHudGoldIncome>("Gold Income"))
                .Set("tokenIncomePrefab", Income<EndCombatHudTokenIncome>("Token Income"))
                .Set("itemIncomePrefab", Income<EndCombatHudItemIncome>("Item Income"))
                .Set("heroIncomePrefab", Income<EndCombatHudHeroIncome>("Hero Income"))
                .Set("tiers", Enumerable.Range(0, 5).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToList()));
            if (!bard)
            {
                // Only the chest gets a preset trigger: "king", with a single reward.
                controller.Set("selectedTriggers", new List<InteractionNodeTriggerRework>
                {
                    new InteractionNodeTriggerRework { Trigger = "king", Rewards = { BootAssets.Reward("GoldPool 4 8") } }
                });
            }
            return go;
        }

        private void BuildVictory(GameObject root)
        {
            var row = Boot.Child(Boot.Child(root, "Timer Box"), "Timer Row");
            var timer = Boot.Ui<TextMeshProUGUI>(row, "Timer");
            var lose = Boot.Child(root, "Lose", false);
            Boot.Ui<TextMeshProUGUI>(lose, "Text");
            var toMenu = UiButton(root, "Continue");
            UnityEventTools.AddPersistentListener(toMenu.onClick, SceneLink(toMenu.gameObject, "Menu").GoToScene);
            // The victory screen's continue button loads the menu; the screen also gets the timer,
            // the lose text and five hero images.
            Victory = Auto(root.AddComponent<UglyGameReset>().Set("bossFightTimer", timer).Set("loseText", lose).Set("continueButton", toMenu)
                .Set("heroes", Enumerable.Range(0, 5).Select(i => Boot.Ui<Image>(root, "Hero " + i)).ToList()));
        }
    }
}
