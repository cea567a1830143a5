/*
 * ShopTest boots the game into a new run and hooks BuildScene onto scene loading. After that, each
 * load of "Shop Rework" gets a ShopScene built by hand with the references its components read.
 * EnterShop loads the scene and waits for BuildScene to fill Shop and for the party slots to
 * switch on. The input helpers queue their event calls on the static Pointer.pending, and the
 * Pointer component on the built EventSystem runs them in its Update while Pointer.Run advances
 * frames. ShopScene builds every object under an inactive root, wires the fields through Set
 * chains and then activates the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Object = UnityEngine.Object;

namespace Tests.Shop
{
    /// <summary>
    /// A booted game with a new campaign run and the "Shop Rework" scene as its scene file would hold it, built whenever
    /// it is loaded.
    /// </summary>
    public abstract class ShopTest : GameTest
    {
        /// <summary>
        /// Shop is set by BuildScene when the shop scene loads and cleared by LeaveShop and
        /// SaveAndReload. EnterShop waits for it to be non-null.
        /// </summary>
        protected ShopScene Shop;

        protected ShopTest()
        {
            SteamManager.ClientRunning = false;
            // A fixed seed makes the rolls, and so the offers the tests assert on, repeat from run
            // to run.
            UnityEngine.Random.InitState(11);
            StartGame();
            // The new campaign is started only after StartGame has waited for the save to finish
            // loading.
            ContinueGame.NewGameStatic();
            ZonesManager.Instance.SetCurrentZone(ZoneId.Forest);
        }

        public override void Dispose()
        {
            // SceneManager.sceneLoaded is a static event, so the handler is removed here to keep
            // later tests from calling into this disposed fixture.
            SceneManager.sceneLoaded -= BuildScene;
            base.Dispose();
        }

        /// <summary>
        /// Fails if any captured log line starts with "Exception:", and uses all such lines,
        /// joined, as the failure message.
        /// </summary>
        protected void AssertClean() => Xunit.Assert.False(Log.Any(l => l.StartsWith("Exception:")), string.Join("\n", Log.Where(l => l.StartsWith("Exception:"))));

        protected static ShopData Data => ShopData.Instance;

        protected static List<HeroDataRework> Party => PartyData.Instance.HeroesRework;

        /// <summary>
        /// First throws InvalidOperationException when no item in the list has that name, so a
        /// misspelled name fails the test at once.
        /// </summary>
        protected static ItemData Item(string name) => ItemManager.Instance.itemList.First(x => x.Name == name);

        protected static HeroDataRework Hero(string id) => HeroDataManager.Instance.GetHeroByID(id);

        protected static SynergyData Synergy(string id) => Synergies.SynergyManager.Instance.GetSynergyByID(id);

        /// <summary>
        /// Enters the shop between fights on the given map layer (0 is the first shop of the run).
        /// </summary>
        protected void OpenShop(int layer = 1)
        {
            // The layer is written through MapGlobalInfo's load path, with a JSON object holding
            // only actualLayer.
            MapGlobalInfo.LoadSavableData(new JObject { ["actualLayer"] = layer });
            EnterShop();
        }

        /// <summary>
        /// Leaves for the map, as the shop's Play button does.
        /// </summary>
        protected void LeaveShop()
        {
            // LoadScene in its default single mode unloads the shop scene. Shop is cleared after
            // two frames so that any later use of the old scene fails.
            SceneManager.LoadScene("Map");
            Engine.RunFrames(2);
            Shop = null;
        }

        /// <summary>
        /// Saves, reboots the game on the same save folder and opens the shop again, as quitting and continuing does.
        /// </summary>
        protected void SaveAndReload()
        {
            // Saving has to happen before the reset. The handler is removed because StartGame
            // subscribes it again, which keeps a single subscription.
            WickedSaveManager.Instance.SaveAll();
            SceneManager.sceneLoaded -= BuildScene;
            Engine.Reset();
            Boot.ReloadDomain();
            Shop = null;
            StartGame();
            EnterShop();
        }

        /// <summary>
        /// Boots on the boot scene, with the inspector data it holds, and waits for the save to load.
        /// </summary>
        private void StartGame()
        {
            BootScene game = Boot.BuildBootScene();
            // The handler is added after the boot scene is built and before the wait, so any shop
            // scene loaded from then on is built.
            SceneManager.sceneLoaded += BuildScene;
            Engine.RunUntil(() => game.Get<WickedSaveManager>().DoneLoading, 600);
            Engine.RunFrames(2);
        }

        /// <summary>
        /// Loads the shop scene and reaches for the mouse, as a player does.
        /// </summary>
        private void EnterShop()
        {
            SceneManager.LoadScene("Shop Rework");
            // Build switches the party slots off before activating the root, so waiting for all of
            // them to be active lets the party cell owner finish switching them on.
            Engine.RunUntil(() => Shop != null && Shop.Party.All(x => x.gameObject.activeInHierarchy), 30);
            // Moves the mouse by (200, 100) from where it is and lets two frames pass so the input
            // system reads the new position.
            UnityEngine.InputSystem.Mouse.current.position.Set(UnityEngine.InputSystem.Mouse.current.position.ReadValue() + new Vector2(200, 100));
            Engine.RunFrames(2);
        }

        /// <summary>
        /// A mouse drag as the event system delivers it: press, begin drag, release on the source, drop on the
        /// target (or its nearest parent that takes drops), end drag.
        /// </summary>
        protected static void Drag(Component from, Component to, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            // The whole sequence runs inside one Pointer.Run, so it is delivered within one
            // frame's Update.
            Pointer.Run(() =>
            {
                var data = new PointerEventData(EventSystem.current) { button = button, pointerPress = from.gameObject };
                ExecuteEvents.Execute(from.gameObject, data, ExecuteEvents.pointerDownHandler);
                // pointerDrag is set before beginDrag so that the handlers see a drag in progress,
                // as they do with the event system.
                data.pointerDrag = from.gameObject;
                data.dragging = true;
                ExecuteEvents.Execute(from.gameObject, data, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(from.gameObject, data, ExecuteEvents.pointerUpHandler);
                // A handler that clears pointerDrag during pointer-up cancels the drag, and then
                // neither drop nor end-drag is sent. The test uses Unity's object-to-bool
                // conversion, so a destroyed source also counts as cancelled.
                if (data.pointerDrag)
                {
                    // ExecuteHierarchy walks up from the target to the first object with a drop
                    // handler, so drops can aim at a child of the real receiver.
                    ExecuteEvents.ExecuteHierarchy(to.gameObject, data, ExecuteEvents.dropHandler);
                    ExecuteEvents.Execute(from.gameObject, data, ExecuteEvents.endDragHandler);
                }
            });
        }

        protected static void Hover(Component target)
        {
            Pointer.Run(() => ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler));
            // Three more frames pass after the enter event so that whatever it shows has time to
            // appear.
            Engine.RunFrames(3);
        }

        protected static void Click(Component target)
        {
            // Only the click event is sent, with no down or up. Button reacts to it only for the
            // left button, which is why the button is set.
            Pointer.Run(() => ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }, ExecuteEvents.pointerClickHandler));
        }

        protected static float Stat(Component unit, string key) => unit.GetComponent<AttributeController>().GetAttribute(key).Value;

        protected static void GiveTokens(SynergyData synergy, int count) => ShopData.Instance.AddTokens((synergy, count));

        /// <summary>
        /// Sums the counts of every token entry whose tierGO is this synergy, giving 0 when there
        /// is none.
        /// </summary>
        protected static int Tokens(SynergyData synergy) => ShopData.Instance.GetTokens().Where(x => x.tierGO == synergy).Sum(x => x.count);

        /// <summary>
        /// Puts a shop hero for sale in a cell, as a roll would.
        /// </summary>
        protected ShopHero Offer(string heroId, int cell = 0)
        {
            // The template hero is copied under ShopData's transform, so the template is never
            // sold or changed.
            HeroDataRework hero = Object.Instantiate(Hero(heroId), ShopData.Instance.transform);
            // The cell's previous hero is swapped out of LockedHeroes so that the list keeps
            // matching the cells. List.Remove returns false and does nothing when the old hero is
            // not in the list.
            ShopData.Instance.LockedHeroes.Remove(Shop.Heroes[cell].HeroDataL);
            ShopData.Instance.LockedHeroes.Add(hero);
            Shop.Heroes[cell].SetHero(hero);
            return Shop.Heroes[cell];
        }

        protected ShopItem OfferItem(string name, int cell = 0)
        {
            // Works like Offer for item cells, keeping LockedItems matched to what the cells show.
            ItemData item = Object.Instantiate(Item(name), ShopData.Instance.transform);
            ShopData.Instance.LockedItems.Remove(Shop.Items[cell].ItemDataL);
            ShopData.Instance.LockedItems.Add(item);
            Shop.Items[cell].SetItem(item);
            return Shop.Items[cell];
        }

        /// <summary>
        /// Buys a hero into an empty party slot through the shop, with the gold it costs.
        /// </summary>
        protected HeroDataRework Recruit(string heroId, int slot)
        {
            ShopHero offer = Offer(heroId);
            // The gold added equals the hero's cost, so the purchase made by the drag leaves gold
            // where it was. The hero is read back from the party data, not from the cell.
            ShopData.Instance.ChangeGold(ShopSellPoint.HeroGoldCost(offer.HeroDataL));
            Drag(offer, Shop.Party[slot]);
            return Party[slot];
        }

        private void BuildScene(Scene scene, LoadSceneMode mode)
        {
            // Every scene other than "Shop Rework", such as Map, is ignored.
            if (scene.name == "Shop Rework")
            {
                Shop = ShopScene.Build();
            }
        }

        /// <summary>
        /// The input module's part: pointer events are delivered during a frame's Update, as the EventSystem does.
        /// </summary>
        public sealed class Pointer : MonoBehaviour
        {
            /// <summary>
            /// The action is static, so the one Pointer in the active scene picks it up no matter
            /// which test queued it.
            /// </summary>
            private static Action pending;

            public static void Run(Action events)
            {
                pending = events;
                // ShopScene.Build puts the Pointer on the scene's EventSystem object. If no active
                // Pointer is running, the action stays pending and nothing is delivered.
                Engine.RunFrames(3);
            }

            private void Update()
            {
                Action events = pending;
                // pending is cleared before the invoke so that each queued action runs once, even
                // across the three frames Run advances.
                pending = null;
                events?.Invoke();
            }
        }

    }

    /// <summary>
    /// The shop scene's objects, built inactive with their inspector references, then switched on as a loaded
    /// scene is.
    /// </summary>
    public sealed class ShopScene
    {
        /// <summary>
        /// Party holds five slot cells, with index 4 being the king's slot. Heroes and Items hold
        /// three cells each, and Bag holds ten.
        /// </summary>
        public readonly List<PartyHero> Party = new List<PartyHero>();
        public readonly List<ShopHero> Heroes = new List<ShopHero>();
        public readonly List<ShopItem> Items = new List<ShopItem>();
        public readonly List<PartyItem> Bag = new List<PartyItem>();
        public ShopSellerController Seller;
        public ShopSellVisual Maw;
        public ShopTokenPanel TokenPanel;
        public LockSwapper Lock;
        public Button Roll;
        public ShopkeeperController Keepers;
        public SynergyStrip Strip;
        public GameObject SynergyTab;
        public Transform SynergyList;
        public ShrineVisual ShrineVisual;
        public List<Button> Deities;
        public Button DeityContinue;
        public CookerController Cooker;
        public SmithController Smith;
        public MerchantController Merchant;
        public GameObject Root;

        /// <summary>
        /// Holds inactive template objects that other components are given as prefabs. It is
        /// replaced on every Build.
        /// </summary>
        private static GameObject prefabs;

        public static ShopScene Build()
        {
            var shop = new ShopScene();
            prefabs = new GameObject("Scene Prefabs");
            // The holder is inactive so that templates placed under it never run their own
            // scripts.
            prefabs.SetActive(false);

            var root = shop.Root = new GameObject("Shop Canvas");
            // The root stays inactive while components are added, so their Awake and OnEnable run
            // only once every reference has been set, at the SetActive(true) below.
            root.SetActive(false);
            root.AddComponent<Canvas>();
            var camera = Boot.Child(root, "Main Camera");
            // The tag lets Camera.main find this camera.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var eventSystem = Boot.Child(root, "EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<ShopTest.Pointer>();

            // Party: four slots around the king, switched on by the cell owner one per frame.
            var partyOwner = Boot.Child(root, "Party").AddComponent<ShopPartyCellOwner>();
            // The order sets each slot's index: UP is 0, LEFT 1, DOWN 2, RIGHT 3 and KING 4.
            PartyHero.SlotPosition[] positions = { PartyHero.SlotPosition.UP, PartyHero.SlotPosition.LEFT, PartyHero.SlotPosition.DOWN, PartyHero.SlotPosition.RIGHT, PartyHero.SlotPosition.KING };
            for (int i = 0; i < positions.Length; i++)
            {
                shop.Party.Add(PartySlot(partyOwner.gameObject, i, positions[i]));
            }
            partyOwner.HeroSlots = new List<PartyHero>(shop.Party);

            // Sellers.
            var heroSeller = Boot.Child(root, "Hero Seller").AddComponent<ShopSellerHeroes>();
            for (int i = 0; i < 3; i++)
            {
                shop.Heroes.Add(ShopHeroCell(heroSeller.gameObject, i));
            }
            // The hero seller takes a list copy and the item seller takes an array, each holding
            // the same cells the tests reach through Shop.
            heroSeller.cells = new List<ShopHero>(shop.Heroes);
            var itemSeller = Boot.Child(root, "Item Seller").AddComponent<ShopSellerItems>();
            for (int i = 0; i < 3; i++)
            {
                shop.Items.Add(ShopItemCell(itemSeller.gameObject, "Item Cell " + i));
            }
            itemSeller.cells = shop.Items.ToArray();

            var controllerGo = Boot.Child(root, "Seller Controller");
            var lockButton = Boot.Ui<Button>(controllerGo, "Lock Button");
            shop.Lock = Boot.Ui<LockSwapper>(lockButton.gameObject, "Lock").Set("spriteRenderer", Boot.Ui<Image>(lockButton.gameObject, "Lock Image"))
                .Set("translatedTooltip", Boot.Ui<TranslatedTooltip>(lockButton.gameObject, "Tooltip")).Set("bounceOnTrigger", lockButton.gameObject.AddComponent<BounceOnTrigger>());
            shop.Roll = Boot.Ui<Button>(controllerGo, "Roll Button");
            shop.Roll.gameObject.AddComponent<BounceOnTrigger>();
            var unlock = Boot.Ui<BounceOnTrigger>(controllerGo, "Unlock Button");
            shop.Seller = Inspector.Deserialize(controllerGo.AddComponent<ShopSellerController>()).Set("shopHeroes", heroSeller).Set("shopItems", itemSeller)
                .Set("lockController", shop.Lock).Set("unlockButton", unlock.gameObject).Set("rollButton", shop.Roll.gameObject)
                .Set("rollCostText", Boot.Ui<TextMeshProUGUI>(controllerGo, "Roll Cost"));
            // Persistent listeners are the kind a scene file stores. The editor-only API adds them
            // so that the buttons call Reroll and Press the way the scene would.
            UnityEditor.Events.UnityEventTools.AddPersistentListener(shop.Roll.onClick, shop.Seller.Reroll);
            UnityEditor.Events.UnityEventTools.AddPersistentListener(lockButton.onClick, shop.Lock.Press);

            // The Maw and the sell point, the bag, the tokens, the drag visual and the side tooltip.
            var mawGo = Boot.Child(root, "Maw");
            mawGo.AddComponent<Image>();
            mawGo.AddComponent<BounceOnHover>();
            mawGo.AddComponent<BounceOnTrigger>();
            var feedback = Boot.Child(prefabs, "Token Feedback");
            feedback.AddComponent<Data.TokenFeedback>();
            // Both the sell point and the sell visual sit on the Maw object, so drops aimed at Maw
            // reach both.
            Inspector.Deserialize(mawGo.AddComponent<ShopSellPoint>()).Set("tokenFeedbackPrefab", feedback);
            shop.Maw = Inspector.Deserialize(mawGo.AddComponent<ShopSellVisual>());

            var bag = Boot.Child(root, "Bag").AddComponent<ShopBag>();
            for (int i = 0; i < 10; i++)
            {
                shop.Bag.Add(PartyItemCell(bag.gameObject, "Bag Cell " + i));
            }
            // The bag component takes its cells by name, as a copy of the list the tests index.
            bag.Set("cells", new List<PartyItem>(shop.Bag));

            shop.TokenPanel = Boot.Ui<ShopTokenPanel>(root, "Token Panel").Set("tokenDisplayPrefab", TokenDisplayPrefab());

            var dragger = Boot.Child(root, "Dragger");
            Inspector.Deserialize(dragger.AddComponent<DraggerContainer>()).Set("heroImage", Boot.Ui<Image>(dragger, "Hero")).Set("heroFrame", Boot.Child(dragger, "Hero Frame"))
                .Set("itemImage", Boot.Ui<Image>(dragger, "Item")).Set("itemFrame", Boot.Ui<ShopItemCellBorder>(dragger, "Item Frame")).Set("tokenImage", Boot.Ui<Image>(dragger, "Token"));

            SideTooltip(root);
            Shopkeepers(shop, root);

            Boot.Child(root, "Navigation").AddComponent<TagButtonDynamicNavigationManager>();
            var strip = Boot.Child(root, "Synergy Strip");
            // The strip's UI Toolkit tree is built under the document root as an element named
            // "synergy-strip" with a "rows" child.
            var document = strip.AddComponent<UIDocument>();
            var stripElement = new VisualElement { name = "synergy-strip" };
            stripElement.Add(new VisualElement { name = "rows" });
            document.rootVisualElement.Add(stripElement);
            shop.Strip = strip.AddComponent<SynergyStrip>();
            shop.SynergyTab = Boot.Child(root, "Synergy Tab", false);
            var display = Boot.Child(prefabs, "Synergy Display");
            display.AddComponent<Button>();
            var pips = Enumerable.Range(0, 4).Select(i => Boot.Ui<Image>(display, "Node " + i)).ToList();
            Inspector.Deserialize(display.AddComponent<UI.SynergyDisplay>()).Set("icon", Boot.Ui<Image>(display, "Icon")).Set("iconShade", Boot.Ui<Image>(display, "Shade"))
                .Set("nodes", pips).Set("nodeColors", Enumerable.Range(0, 4).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToList()).Set("nameSynergy", Boot.Ui<TextMeshProUGUI>(display, "Name"));
            shop.SynergyList = Boot.Child(shop.SynergyTab, "List").transform;
            // The synergy window creates its displays under List from the inactive display
            // template.
            Inspector.Deserialize(shop.SynergyTab.AddComponent<UI.SynergyWindow>()).Set("container", shop.SynergyList).Set("synergyDisplayPrefab", display.GetComponent<UI.SynergyDisplay>());

            var shrine = Boot.Child(root, "Shrine");
            Inspector.Deserialize(shrine.AddComponent<ShrineController>()).Set("shrinePivot", Boot.Child(shrine, "Pivot"));
            shop.ShrineVisual = Boot.Ui<ShrineVisual>(shrine, "Altar").Set("fireGameObject", Boot.Child(shrine, "Fire")).Set("particleBoxControl", Boot.Ui<ParticleBoxControl>(shrine, "Box"));
            var overlay = Boot.Ui<ShrineOverlay>(root, "Shrine Overlay");
            shop.Deities = Enumerable.Range(0, 4).Select(i => Boot.Ui<Button>(overlay.gameObject, "Deity " + i)).ToList();
            var deities = new List<DeityController>();
            foreach (Button button in shop.Deities)
            {
                var deity = button.gameObject.AddComponent<DeityController>();
                // Each deity's Index is its position in Deities, from 0 to 3.
                deity.Index = shop.Deities.IndexOf(button);
                deity.selectedOverlay = Boot.Child(button.gameObject, "Selected", false);
                UnityEditor.Events.UnityEventTools.AddPersistentListener(button.onClick, deity.Toggle);
                deities.Add(deity);
            }
            shop.DeityContinue = Boot.Ui<Button>(overlay.gameObject, "Continue");
            // The continue button gets a runtime listener because a lambda cannot be stored as a
            // persistent listener.
            shop.DeityContinue.onClick.AddListener(() => overlay.Close(true));
            overlay.Set("deities", deities).Set("panel", Boot.Child(overlay.gameObject, "Panel", false)).Set("title", Boot.Ui<TextMeshProUGUI>(overlay.gameObject, "Title"))
                .Set("continueButton", shop.DeityContinue);

            var cursor = Boot.Child(prefabs, "Cursor");
            var options = Boot.Child(cursor, "Options");
            options.AddComponent<CanvasGroup>();
            options.AddComponent<VerticalLayoutGroup>();
            var option = Boot.Child(prefabs, "Option");
            Boot.Ui<Image>(option, "Icon");
            Boot.Ui<TextMeshProUGUI>(option, "Text");
            // The controller cursor is built from templates under the prefab holder, with its
            // options under the Options layout.
            Boot.Ui<ControllerCursorSelector>(root, "Cursor Selector").Set("pointerRef", Inspector.Deserialize(cursor.AddComponent<CursorController>())
                .Set("optionEntryRef", option).Set("optionEntryParent", options.transform));

            foreach (PartyHero slot in shop.Party)
            {
                // The slots go inactive so that the party cell owner is the one to switch them on
                // after activation.
                slot.gameObject.SetActive(false);
            }
            root.SetActive(true);
            return shop;
        }

        /// <summary>
        /// The shopkeepers' tab: Cooker (one token cooks the food of its synergy), Smith and Merchant, a page each.
        /// </summary>
        private static void Shopkeepers(ShopScene shop, GameObject root)
        {
            var go = Boot.Child(root, "Shopkeepers");
            GameObject Page(string name) => Boot.Child(go, name);
            List<ItemData> items = ItemManager.Instance.itemList;

            var cookerGo = Boot.Child(Page("Cooker Page"), "Cooker");
            var foods = new List<SynergyFood>();
            foreach (string id in BootAssets.SynergyIds)
            {
                // Every synergy id maps to Apple except tough, which maps to Pie. First throws if
                // either item is missing from the list.
                foods.Add(new SynergyFood { Synergy = Synergies.SynergyManager.Instance.GetSynergyByID(id), Food = items.First(x => x.Name == (id == "tough" ? "Pie" : "Apple")) });
            }
            shop.Cooker = Inspector.Deserialize(cookerGo.AddComponent<CookerController>()).Set("slotsGroup", Boot.Ui<CanvasGroup>(cookerGo, "Slots")).Set("itemImage", CellImage(cookerGo))
                .Set("itemSlot", PartyItemCell(cookerGo, "Food")).Set("imageSlots", new List<Image> { Boot.Ui<Image>(cookerGo, "Token") }).Set("synergyFoodList", foods)
                .Set("cookingFx", Boot.Child(prefabs, "Cooking Fx")).Set("numberOfItemsToTrigger", 1);
            shop.Cooker.autoBtn = Boot.Ui<Button>(cookerGo, "Auto");

            var smithGo = Boot.Child(Page("Smith Page"), "Smith");
            var entryGo = Boot.Child(smithGo, "Entry");
            entryGo.AddComponent<Button>();
            var entry = Inspector.Deserialize(entryGo.AddComponent<SmithEntryItem>()).Set("cellImage", CellImage(entryGo)).Set("cellBorder", Boot.Ui<ShopItemCellBorder>(entryGo, "Border"));
            var ready = Boot.Ui<Button>(smithGo, "Ready");
            shop.Smith = Inspector.Deserialize(smithGo.AddComponent<SmithController>()).Set("itemImage", CellImage(smithGo)).Set("entryItemSlot", entry)
                .Set("itemSlot", PartyItemCell(smithGo, "Exit")).Set("smithFx", Boot.Child(prefabs, "Smith Fx")).Set("progressSlider", Boot.Ui<Slider>(smithGo, "Progress"))
                .Set("progressSliderObject", Boot.Child(smithGo, "Progress Object")).Set("readyButton", ready.gameObject);
            // The entry slot and the smith refer to each other, so the entry is given the smith
            // only after the smith exists.
            entry.Set("smithController", shop.Smith);
            shop.Smith.autoBtn = Boot.Ui<Button>(smithGo, "Auto");
            // The Ready button calls UpgradeItemDirect through a persistent listener.
            UnityEditor.Events.UnityEventTools.AddPersistentListener(ready.onClick, shop.Smith.UpgradeItemDirect);

            var merchantGo = Boot.Child(Page("Merchant Page"), "Merchant");
            shop.Merchant = Inspector.Deserialize(merchantGo.AddComponent<MerchantController>()).Set("itemOutput", ShopItemCell(merchantGo, "Output"))
                .Set("outputObject", Boot.Child(merchantGo, "Output Object", false)).Set("merchantFx", Boot.Child(prefabs, "Merchant Fx"))
                .Set("courtain", Boot.Ui<Image>(merchantGo, "Curtain")).Set("bouncer", merchantGo.AddComponent<BounceOnTrigger>());
            shop.Merchant.autoBtn = Boot.Ui<Button>(merchantGo, "Auto");

            // The keeper controller gets the three keepers in the order Cooker, Smith, Merchant.
            shop.Keepers = Inspector.Deserialize(go.AddComponent<ShopkeeperController>())
                .Set("shopkeepers", new List<ShopkeeperBase> { shop.Cooker, shop.Smith, shop.Merchant });
        }

        /// <summary>
        /// The book's hero and item pool pages, as the shop's Crownpendium holds them.
        /// </summary>
        public (HeroPool heroes, ItemPool items) OpenPools()
        {
            // The book is built only on request and stays inactive until its pools are wired. It
            // is then activated, with two frames for the pools to set up.
            var book = Boot.Child(Root, "Crownpendium", false);
            Boot.Child(book, "Pages");
            Inspector.Deserialize(book.AddComponent<CrowpendiumController>()).CurrentHeroDisplay = Boot.Ui<Image>(book, "Display");

            var heroCell = Boot.Child(prefabs, "Hero Cell");
            heroCell.AddComponent<Button>();
            Inspector.Deserialize(heroCell.AddComponent<HeroCellPool>()).Set("icon", Boot.Ui<Image>(heroCell, "Icon")).Set("bg", Boot.Ui<Image>(heroCell, "Bg"))
                .Set("selectedPointer", Boot.Ui<Image>(heroCell, "Pointer")).Set("selectedButton", Boot.Ui<Image>(heroCell, "Selected"))
                .Set("synergyTooltip", Boot.Ui<SynergyTooltip>(heroCell, "Synergy 1")).Set("synergyTooltip2", Boot.Ui<SynergyTooltip>(heroCell, "Synergy 2"));
            var heroes = Inspector.Deserialize(Boot.Child(book, "Hero Pool").AddComponent<HeroPool>()).Set("heroCell", heroCell)
                .Set("cellsPanel", Boot.Child(book, "Hero Cells"));

            var itemCell = Boot.Child(prefabs, "Item Cell");
            itemCell.AddComponent<Button>();
            itemCell.AddComponent<ScrollButtonSelector>();
            Inspector.Deserialize(itemCell.AddComponent<ItemCellPool>()).Set("icon", Boot.Ui<Image>(itemCell, "Icon")).Set("bg", Boot.Ui<Image>(itemCell, "Bg"));
            var items = Inspector.Deserialize(Boot.Child(book, "Item Pool").AddComponent<ItemPool>()).Set("itemCell", itemCell)
                .Set("cellsPanel", Boot.Child(book, "Item Cells")).Set("title", Boot.Ui<TextMeshProUGUI>(book, "Item Title"));
            book.SetActive(true);
            Engine.RunFrames(2);
            return (heroes, items);
        }

        /// <summary>
        /// Builds a party slot cell with its index, its place around the king, three item cells, a
        /// tier display and its effects.
        /// </summary>
        private static PartyHero PartySlot(GameObject parent, int index, PartyHero.SlotPosition position)
        {
            var go = Boot.Child(parent, "Party Hero " + index);
            go.AddComponent<Button>();
            var slot = Inspector.Deserialize(go.AddComponent<PartyHero>());
            slot.Index = index;
            slot.myPositionSlot = position;
            slot.heroItems = HeroItems(go);
            slot.particleBox = Boot.Ui<ParticleBoxControl>(go, "Particle Box");
            slot.animationFeedback = Boot.Ui<BounceOnTrigger>(go, "Bounce");
            // The synergy particle effect is taken from the prefab holder, so it is a template
            // that is not active in the scene.
            slot.Set("cellImage", CellImage(go)).Set("heroTier", Tier(go)).Set("particleTrigger", go.AddComponent<ParticleBoxTrigger>())
                .Set("synergyParticleEffect", Boot.Ui<ParticleSystem>(prefabs, "Synergy Particles"));
            slot.CanEvolveIcon = Boot.Ui<Image>(go, "Can Evolve");
            return slot;
        }

        private static ShopHeroItems HeroItems(GameObject parent)
        {
            var items = Boot.Ui<ShopHeroItems>(parent, "Items");
            var cells = Boot.Ui<CanvasGroup>(items.gameObject, "Cells");
            var list = new List<PartyItem>();
            for (int i = 0; i < 3; i++)
            {
                list.Add(PartyItemCell(cells.gameObject, "Item " + i));
            }
            // The three item cells sit under a Cells canvas group, with a separate Miniatures
            // group.
            return items.Set("itemCellsRework", list).Set("cellsParent", cells).Set("miniatureParent", Boot.Ui<CanvasGroup>(items.gameObject, "Miniatures"));
        }

        private static PartyItem PartyItemCell(GameObject parent, string name)
        {
            var go = Boot.Child(parent, name);
            go.AddComponent<Button>();
            return Inspector.Deserialize(go.AddComponent<PartyItem>()).Set("cellImage", CellImage(go)).Set("cellBorder", Boot.Ui<ShopItemCellBorder>(go, "Border"));
        }

        private static ShopHero ShopHeroCell(GameObject parent, int index)
        {
            var go = Boot.Child(parent, "Hero Cell " + index);
            go.AddComponent<Button>();
            var cell = Inspector.Deserialize(go.AddComponent<ShopHero>());
            cell.leftSingergyIcon = Boot.Ui<Image>(go, "Left Synergy");
            cell.rightSinergyIcon = Boot.Ui<Image>(go, "Right Synergy");
            // A shop hero cell has cost and lock displays that party slots lack, plus two synergy
            // icons.
            return cell.Set("cellImage", CellImage(go)).Set("cellCost", Cost(go)).Set("cellLocker", Locker(go))
                .Set("particleTrigger", go.AddComponent<ParticleBoxTrigger>());
        }

        /// <summary>
        /// This is public, unlike the other cell builders, so code outside ShopScene can also build
        /// a shop item cell.
        /// </summary>
        public static ShopItem ShopItemCell(GameObject parent, string name)
        {
            var go = Boot.Child(parent, name);
            go.AddComponent<Button>();
            return Inspector.Deserialize(go.AddComponent<ShopItem>()).Set("cellImage", CellImage(go)).Set("cellCost", Cost(go)).Set("cellLocker", Locker(go))
                .Set("particleTrigger", go.AddComponent<ParticleBoxTrigger>());
        }

        private static ShopItemCellImage CellImage(GameObject parent)
        {
            return Boot.Ui<ShopItemCellImage>(parent, "Cell Image").Set("itemImage", Boot.Ui<Image>(parent, "Image")).Set("petImage", Boot.Ui<Image>(parent, "Pet"));
        }

        private static ShopSellerCost Cost(GameObject parent) => Boot.Ui<ShopSellerCost>(parent, "Cost").Set("costText", Boot.Ui<TextMeshProUGUI>(parent, "Cost Text"));

        private static ShopLockedIcon Locker(GameObject parent) => Boot.Ui<ShopLockedIcon>(parent, "Locker").Set("lockImage", Boot.Ui<Image>(parent, "Lock Image"));

        private static ShopHeroTier Tier(GameObject parent)
        {
            var sprites = new[] { Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero) };
            // The same three sprites serve both as tier sprites and as tier token sprites.
            return Boot.Ui<ShopHeroTier>(parent, "Tier").Set("tierSprites", sprites).Set("tierTokensSprites", sprites).Set("tierTokenPrefab", Boot.Ui<Image>(prefabs, "Tier Token"))
                .Set("tierImage", Boot.Ui<Image>(parent, "Tier Image")).Set("tierTokenParent", Boot.Child(parent, "Tier Tokens").transform).Set("levelUpFX", Boot.Child(prefabs, "Level Up FX"));
        }

        private static ShopTokenDisplay TokenDisplayPrefab()
        {
            var go = Boot.Child(prefabs, "Token Display");
            go.AddComponent<Button>();
            return Inspector.Deserialize(go.AddComponent<ShopTokenDisplay>()).Set("quantityText", Boot.Ui<TextMeshProUGUI>(go, "Quantity")).Set("image", Boot.Ui<Image>(go, "Image"))
                .Set("particleTrigger", go.AddComponent<ParticleBoxTrigger>());
        }

        private static void SideTooltip(GameObject root)
        {
            var go = Boot.Child(root, "Side Tooltip");
            var tooltip = Inspector.Deserialize(go.AddComponent<SideToolTipManager>());
            // The tooltip gets its own hero item cells, built as for a party slot, plus a canvas
            // group on them.
            var bag = HeroItems(go);
            bag.gameObject.AddComponent<CanvasGroup>();
            tooltip.Set("heroItemBag", bag).Set("Panel", Boot.Child(go, "Panel", false))
                .Set("TabButtons", Enumerable.Range(0, 4).Select(i => Boot.Ui<Button>(go, "Tab " + i)).ToList());
            tooltip.Tabs = new List<SideToolTipScrollView> { Boot.Ui<SideToolTipScrollView>(go, "Tab View") };
            tooltip.MainProfile = Boot.Ui<RectTransform>(go, "Main Profile").gameObject.AddComponent<ScrollRect>();
            tooltip.MainProfile.content = Boot.Ui<RectTransform>(tooltip.MainProfile.gameObject, "Content");
            foreach (string view in new[] { "Skills", "StatView", "Pets" })
            {
                var scroll = Boot.Ui<RectTransform>(go, view).gameObject.AddComponent<ScrollRect>();
                scroll.content = Boot.Ui<RectTransform>(scroll.gameObject, "Content");
                // Skills, StatView and Pets are set by reflection on public fields of those exact
                // names. A missing field gives null from GetField and fails on SetValue.
                typeof(SideToolTipManager).GetField(view).SetValue(tooltip, scroll);
            }
            tooltip.levelBarDisplay = Boot.Ui<LevelBarUI>(go, "Level Bar");
            tooltip.levelBarDisplay.AutoLevel = Boot.Ui<Button>(go, "Auto Level");
            tooltip.levelBarDisplay.Set("LevelDisplay", Boot.Ui<TextMeshProUGUI>(go, "Level Text"));
            tooltip.title = Boot.Ui<TextMeshProUGUI>(go, "Title");
            tooltip.sinergy = Boot.Ui<TextMeshProUGUI>(go, "Synergy");
            tooltip.description = Boot.Ui<TextMeshProUGUI>(go, "Description");
            tooltip.smalText = Boot.Ui<TextMeshProUGUI>(go, "Small");
            tooltip.HpText = Boot.Ui<TextMeshProUGUI>(go, "Hp");
            tooltip.DefenseText = Boot.Ui<TextMeshProUGUI>(go, "Defense");
            tooltip.statusParent = Boot.Ui<RectTransform>(go, "Status");
            tooltip.LockedToggle = Boot.Ui<Toggle>(go, "Locked");
            tooltip.canLevelUpIcon = Boot.Child(go, "Can Level Up");
            var cell = Boot.Ui<TooltipCell>(prefabs, "Skill Cell");
            // The skill cell template lives under the prefab holder, with its title and
            // description texts.
            tooltip.SkillPreset = cell.Set("title", Boot.Ui<TextMeshProUGUI>(cell.gameObject, "Title")).Set("description", Boot.Ui<TextMeshProUGUI>(cell.gameObject, "Description"));
            tooltip.statusPrefab = Boot.Ui<TextMeshProUGUI>(prefabs, "Status Cell").gameObject;
            tooltip.Set("CloseButton", Boot.Ui<Button>(go, "Close")).Set("Bag", Boot.Child(go, "Bag")).Set("FlavorText", Boot.Ui<TextMeshProUGUI>(go, "Flavor"))
                .Set("hotkeyIndicator", Boot.Child(go, "Hotkey"));
        }
    }
}
