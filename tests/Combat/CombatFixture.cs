using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Tests.Combat
{
    /// <summary>
    /// A booted game with a run in progress, the unit prefabs and data a zone would hold, and the "Combat" scene as
    /// the scene file would hold it, built when LevelLoader loads it.
    /// </summary>
    public abstract class CombatTest : GameTest
    {
        protected readonly BootScene Game;
        protected readonly Transform Prefabs;
        protected readonly ZoneData Zone;
        protected CombatScene Scene;
        protected Action<CombatScene> OnSceneBuilt;

        protected CombatTest()
        {
            UnityEngine.Random.InitState(7);
            Game = Boot.BuildBootScene();
            Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 600);
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            Prefabs = holder.transform;
            Zone = Game.Assets.Zones[0];
            SceneManager.sceneLoaded += BuildScene;
        }

        public override void Dispose()
        {
            SceneManager.sceneLoaded -= BuildScene;
            CombatSpawner.OnBeforeCombatEnd = null;
            CombatSpawner.OnEnemySpawn = null;
            base.Dispose();
        }

        protected string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Exceptions logged by the game, leaving out the duel server's public data fetch, which has no server here.
        /// </summary>
        protected IEnumerable<string> Exceptions => Log.Where(l => l.StartsWith("Exception:") && !l.Contains("DuelServerComs.FetchPublicData"));

        // ---- prefabs -------------------------------------------------------------------------------------------

        /// <summary>
        /// A fighting unit of the boot's make, with its own health and tags.
        /// </summary>
        protected Health Unit(string name, float hp, params string[] tags)
        {
            Health unit = Game.Assets.Unit(name);
            unit.GetComponent<EntityController>().Tags.AddRange(tags);
            return unit.Set("max", hp).Set("hpPerLevel", 0f).Set("screenShakeOnDeath", false);
        }

        /// <summary>
        /// A weak enemy that runs at the closest foe and hits it.
        /// </summary>
        protected Health Goblin(float hp = 10, float damage = 1)
        {
            var goblin = Unit("Goblin", hp);
            BootAssets.Melee(goblin, damage, 1f, 1.5f);
            Part<PetKitingMovement>(goblin);
            return goblin;
        }

        /// <summary>
        /// A hero that stands its ground and hits hard whatever comes in reach.
        /// </summary>
        protected Health Fighter(float damage = 100, float range = 2f)
        {
            var fighter = Unit("Fighter", 50, "hero");
            BootAssets.Melee(fighter, damage, 0.5f, range);
            return fighter;
        }

        /// <summary>
        /// A camera over the current scene, for tests that place units by hand.
        /// </summary>
        protected static void Arena()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.orthographicSize = 5.5f;
            camera.transform.position = new Vector3(0, 0, -10);
        }

        /// <summary>
        /// Puts a unit on the field for a team, as the spawners do.
        /// </summary>
        protected static Health Spawn(Health prefab, Vector2 position, int team)
        {
            var unit = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
            unit.GetComponent<EntityController>().SetTeam(team);
            return unit;
        }

        protected static List<EntityController> Units(int team) =>
            UnityEngine.Object.FindObjectsOfType<EntityController>().Where(e => e.Type == EntityType.Unit && e.Team == team && !e.GetComponent<HeroDataRework>()).ToList();

        protected static T Part<T>(Component unit, string name = null) where T : Component => BootAssets.Part<T>(unit, name);

        protected static SmartProjectile SmartArrow(float damage) => BootAssets.SmartArrow("SmartArrow", damage);

        /// <summary>
        /// The lego way to shoot: the closest enemy in range gets a smart arrow, every recovery seconds.
        /// </summary>
        protected TargetClosestLegoSkill SmartShooter(Health unit, SmartProjectile arrow, float recovery, float range = 6f)
        {
            var skill = Part<TargetClosestLegoSkill>(unit).Set("range", range).Set("recovery", new AttributeValue(recovery));
            return skill.Set("effects", new List<EffectBase> { skill.gameObject.AddComponent<SmartShootEffect>().Set("smartProjectileRef", arrow) });
        }

        /// <summary>
        /// An item-like part that lends its effects to every hit of its unit.
        /// </summary>
        protected T OnHit<T>(Health unit) where T : EffectBase
        {
            var effect = Part<T>(unit);
            effect.gameObject.AddComponent<OnHitRegisterer>().Set("effectList", new List<EffectBase> { effect });
            return effect;
        }

        /// <summary>
        /// A hero of the roster (or a new one) whose combat and shadow prefab is the given unit.
        /// </summary>
        protected HeroDataRework Hero(string id, Health unit)
        {
            var hero = Game.Assets.Heroes.FirstOrDefault(h => h.ID == id) ?? Game.Assets.Hero(id, Game.Assets.Synergies[0], Game.Assets.Synergies[11]);
            hero.HeroPrefab = unit;
            hero.ShadowHeroPrefab = unit;
            return hero;
        }

        /// <summary>
        /// A new run's party: the boot's king with the health a case gives it, then heroes by slot, as the first shop
        /// leaves it.
        /// </summary>
        protected void SetParty(float kingHp, params HeroDataRework[] heroes)
        {
            Game.Assets.Heroes.First(h => h.ID == "king").HeroPrefab.Set("max", kingHp).Set("hpPerLevel", 0f);
            PartyData.Instance.SetUp();
            for (int i = 0; i < heroes.Length; i++)
            {
                PartyData.Instance.AddHeroToParty(UnityEngine.Object.Instantiate(heroes[i]), i);
            }
        }

        /// <summary>
        /// Puts an enemy in the zone's sheet under the given keys.
        /// </summary>
        protected void Enemy(Health prefab, params string[] keys)
        {
            Zone.EnemySheet.Add(new EnemyKeyPair { Enemy = prefab, Keys = keys.ToList() });
        }

        protected static TextAsset Wave(string text) => new TextAsset(text) { name = text.Split('\n')[0] };

        /// <summary>
        /// Gives one of the boot's stages the waves a case fights.
        /// </summary>
        protected static void Stage(StageData stage, int randomCount, IEnumerable<TextAsset> start, IEnumerable<TextAsset> random = null, IEnumerable<TextAsset> end = null)
        {
            stage.ForcedWavesStart = start.ToList();
            stage.RandomWavesCount = randomCount;
            stage.RandomWaves = (random ?? new TextAsset[0]).ToList();
            stage.ForcedWavesEnd = (end ?? new TextAsset[0]).ToList();
        }

        /// <summary>
        /// Makes the zone current, as the zone picker does, so CombatManager takes its stages and sheet.
        /// </summary>
        protected void EnterZone()
        {
            ZonesManager.Instance.SetCurrentZone(Zone);
        }

        /// <summary>
        /// Enters a fight as MapProgress.PrepareRoomData does for a combat node, and runs until the scene is up.
        /// </summary>
        protected void StartFight(CombatDifficulties difficulty)
        {
            CombatManager.Instance.LoadSpawn(difficulty);
            GoToCombat();
        }

        protected void GoToCombat()
        {
            LevelLoader.Instance.GoToScene(CombatManager.Instance.CombatNameZone);
            Engine.RunUntil(() => Scene != null, 600);
        }

        // ---- the combat scene ----------------------------------------------------------------------------------

        private void BuildScene(Scene loaded, LoadSceneMode mode)
        {
            if (!loaded.name.StartsWith("Combat")) return;
            Scene = new CombatScene(this);
            foreach (GameObject root in Scene.Roots) root.SetActive(true);
            OnSceneBuilt?.Invoke(Scene);
        }

        public sealed class CombatScene
        {
            public readonly List<GameObject> Roots = new List<GameObject>();
            public readonly Camera Camera;
            public readonly CombatSpawner Spawner;
            public readonly PartyFormation Formation;
            public readonly TMP_Text WaveText;
            public readonly BossHPAux BossBar;

            internal CombatScene(CombatTest test)
            {
                Camera = Root("Main Camera").AddComponent<Camera>();
                Camera.gameObject.tag = "MainCamera";
                Camera.orthographicSize = 5.5f;
                Camera.transform.position = new Vector3(0, 0, -10);

                var formationGo = Root("Formation");
                Formation = formationGo.AddComponent<PartyFormation>();
                // Front, left, back and right of the king, who faces right.
                Formation.Formation = new[] { new Vector2(1, 0), new Vector2(0, 1), new Vector2(-1, 0), new Vector2(0, -1) }
                    .Select((p, i) => { var t = Child(formationGo.transform, "Slot" + i).transform; t.localPosition = p; return t; }).ToArray();
                Root("PartyController").AddComponent<PartyController>().Set("formation", Formation);

                var hud = Root("CombatCanvas");
                WaveText = Child(hud.transform, "WaveText").AddComponent<TextMeshProUGUI>();
                var counter = Child(hud.transform, "WaveCounter").AddComponent<WaveCounter>()
                    .Set("nodePrefab", Child(test.Prefabs, "Node").AddComponent<Image>())
                    .Set("nodeImages", Enumerable.Range(0, 5).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray())
                    .Set("nodeParent", Child(hud.transform, "Nodes").transform)
                    .Set("nodeTypeText", Child(hud.transform, "NodeType").AddComponent<TextMeshProUGUI>())
                    .Set("difficultyKey", new[] { "Normal", "Elite", "Boss", "Event" });
                var display = Child(hud.transform, "StageDisplay").AddComponent<StageDisplay>().Set("waveText", WaveText).Set("waveCounter", counter);

                Root("EndCombatToken").AddComponent<EndCombatToken>();
                Root("DeathTriggerManager").AddComponent<DeathTriggerManager>();
                Root("SunClock").AddComponent<SunClockManager>();
                BossBar = BossHPBar(hud.transform, "BossBar");
                Child(hud.transform, "BossHP").AddComponent<BossHPManager>().Set("mainBar", BossBar)
                    .Set("miniBars", new List<BossHPAux> { BossHPBar(hud.transform, "Mini0"), BossHPBar(hud.transform, "Mini1") });
                var endScreen = EndScreenPrefab(test.Prefabs);
                var spawner = Root("CombatSpawner");
                AttributeController Stats(string name) => Child(spawner.transform, name).AddComponent<AttributeController>();
                Spawner = spawner.AddComponent<CombatSpawner>()
                    .Set("endLevelScreen", endScreen).Set("endLevelScreenDuel", endScreen).Set("alertDuration", 0.5f)
                    .Set("spawnColor", Color.red).Set("spawnFX", SpawnMarker(test.Prefabs)).Set("stageDisplay", display)
                    .Set("attributeControllerNana", Stats("Nana")).Set("attributeControllerHero", Stats("Hero"))
                    .Set("attributeControllerMiniboss", Stats("Miniboss")).Set("lootboxReference", test.Game.Assets.Items.First(x => x.Name == "Lootbox"));
            }

            private GameObject Root(string name)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                Roots.Add(go);
                return go;
            }

            private static BossHPAux BossHPBar(Transform hud, string name)
            {
                var bar = Child(hud, name);
                bar.SetActive(false);
                return bar.AddComponent<BossHPAux>().Set("barFill", Child(bar.transform, "Fill").AddComponent<Image>())
                    .Set("text1", Child(bar.transform, "Name").AddComponent<TextMeshProUGUI>())
                    .Set("text2", Child(bar.transform, "Shadow").AddComponent<TextMeshProUGUI>());
            }

            private static FadeAndDie SpawnMarker(Transform prefabs)
            {
                var go = Child(prefabs, "SpawnMarker");
                go.AddComponent<SpriteRenderer>();
                return go.AddComponent<FadeAndDie>();
            }

            /// <summary>
            /// The results screen: a title, five hero cards (the king's last), income rows and the buttons.
            /// </summary>
            private static EndCombatHudController EndScreenPrefab(Transform prefabs)
            {
                var go = Child(prefabs, "EndCombatHud");
                var canvas = Child(go.transform, "Canvas");
                canvas.AddComponent<Canvas>();
                var cards = Enumerable.Range(0, 5).Select(i =>
                {
                    var card = Child(canvas.transform, "Hero" + i);
                    var items = Enumerable.Range(0, 3).Select(j =>
                    {
                        var slot = Child(card.transform, "Item" + j);
                        return slot.AddComponent<EndCombatHudHeroItem>().Set("itemImage", slot.AddComponent<Image>())
                            .Set("itemBg", Child(slot.transform, "Bg").AddComponent<Image>());
                    }).ToList();
                    card.AddComponent<EndCombatHudHero>().Set("heroImage", Child(card.transform, "Image").AddComponent<Image>())
                        .Set("itemSlots", items);
                    return card;
                }).ToList();
                var incomeSlots = Enumerable.Range(0, 6).Select(i => Child(canvas.transform, "Income" + i).transform).ToList();
                var income = Child(canvas.transform, "Income").AddComponent<EndCombatHudIncomeControl>().Set("incomeSlots", incomeSlots);
                var gold = Child(prefabs, "GoldRow");
                gold.AddComponent<EndCombatHudGoldIncome>().Set("goldTextIncome", Boot.Ui<TextMeshProUGUI>(gold, "Income"))
                    .Set("goldTextTotal", Boot.Ui<TextMeshProUGUI>(gold, "Total")).Set("itemImage", Boot.Ui<Image>(gold, "Bag"));
                var item = Child(prefabs, "ItemRow");
                item.AddComponent<EndCombatHudItemIncome>().Set("itemName", Boot.Ui<TextMeshProUGUI>(item, "Name"))
                    .Set("itemImage", Boot.Ui<Image>(item, "Image")).Set("itemImageBg", Boot.Ui<Image>(item, "Bg"));
                var trophy = Child(prefabs, "TrophyRow");
                trophy.AddComponent<EndCombatHudTrophyIncome>().Set("trophyName", Boot.Ui<TextMeshProUGUI>(trophy, "Name"))
                    .Set("trophyImage", Boot.Ui<Image>(trophy, "Image"));
                var screen = go.AddComponent<EndCombatHudController>();
                var continueButton = Child(canvas.transform, "Continue").AddComponent<Button>();
                UnityEditor.Events.UnityEventTools.AddPersistentListener(continueButton.onClick, screen.EndLevel);
                return screen
                    .Set("mainText", Child(canvas.transform, "Title").AddComponent<TextMeshProUGUI>())
                    .Set("characterDisplays", cards).Set("incomeList", income).Set("goldPrefab", gold).Set("itemPrefab", item)
                    .Set("tokenPrefab", gold).Set("trophyPrefab", trophy)
                    .Set("continueButton", continueButton)
                    .Set("loopButton", Child(canvas.transform, "Loop").AddComponent<Button>());
            }
        }

        /// <summary>
        /// The results screen on show, once a fight has ended.
        /// </summary>
        protected static EndCombatHudController ResultsScreen => UnityEngine.Object.FindFirstObjectByType<EndCombatHudController>();

        /// <summary>
        /// Clicks a button as the player would.
        /// </summary>
        protected static void Click(Component button)
        {
            UnityEngine.EventSystems.ExecuteEvents.Execute(button.gameObject, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        }

        protected static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
