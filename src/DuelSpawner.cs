/*
 * Spawns one duel side and reports the duel result when that side is wiped out. In a normal round
 * it spawns a hero at each party position from DuelPartyData's player list for team 1, or the
 * enemy list otherwise. It applies level, armor, health and item bonuses to each hero. A nana
 * round instead spawns stacks of stage creatures given by the hub's spawn data. Every spawned
 * unit's Health is tracked, and its death event drives the win or loss call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAVETOR.Utilities;
using UnityEngine;

public class DuelSpawner : MonoBehaviour {
    [SerializeField] private int team = 1;
    private readonly List<Health> aliveEntities = new List<Health>();
    /// <summary>
    /// Four slots indexed by position, read by tooltips. The nana round does not write to this list
    /// or to heroesCardList.
    /// </summary>
    private readonly List<EntityController> spawnedHeroesList = new List<EntityController> {
        null,
        null,
        null,
        null
    };
    private readonly List<DuelHeroCard> heroesCardList = new List<DuelHeroCard> {
        null,
        null,
        null,
        null
    };

    public Action<Health> OnUnitDeath;
    public Action<EntityController> OnUnitSpawn;

    public bool NanaRound = false;
    
    [ContextMenu("Spawn")]
    public void Spawn() {
        if (NanaRound) {
            SpawnNanas();
            return;
        }
        SpawnParty();
    }
    
    private void SpawnParty() {
        bool empty = true;
        foreach (PartyOrder order in (PartyOrder[]) Enum.GetValues(typeof(PartyOrder))) {
            var unit = SpawnAtPosition(order, true);
            if (unit != null) empty = false;
        }
        // An all-empty party still ends the duel, deferred through a coroutine rather than called
        // directly.
        if (empty) StartCoroutine(WickedExtensions.Wait1Frame(() => TeamDefeated(), 1));
    }

    private void SpawnNanas() {
        // The arena number cycles through five zones; for example, arena 7 gives index 2, which is
        // Deep. A negative remainder falls to the Forest default.
        var index = DuelServerComs.CurrentArena % 5;
        var zone = index switch {
            0 => ZoneId.Forest,
            1 => ZoneId.Frost,
            2 => ZoneId.Deep,
            3 => ZoneId.Koiland,
            4 => ZoneId.Dreek,
            _ => ZoneId.Forest
        };

        // Event overrides run after the zone choice: Halloween replaces the zone, and Xmas
        // replaces only the tank creature.
        if (EventSetter.Instance.Event == EventOptions.Halloween)
        {
            zone = ZoneId.Halloween;
        }

        List<(string, EntityController)> statList = CombatManager.GetInstance().GetStageNanasWithKey(zone);
        // FirstOrDefault yields null when the stage has no creature for that key.
        var minionNana = statList.Where(x => x.Item1 == "mn").Select(x => x.Item2).FirstOrDefault();
        var rangedNana = statList.Where(x => x.Item1 == "rn").Select(x => x.Item2).FirstOrDefault();
        var casterNana = statList.Where(x => x.Item1 == "cn").Select(x => x.Item2).FirstOrDefault();
        var tankNana = statList.Where(x => x.Item1 == "tn").Select(x => x.Item2).FirstOrDefault();

        if (EventSetter.Instance.Event == EventOptions.Xmas)
        {
            tankNana = XmasGoblinSpawner.GetGoblinReference();
        }

        var nanas = new List<EntityController>() {minionNana, rangedNana, casterNana, tankNana};
        
        for (var i = 0; i < DuelSpawnerHub.Instance.NanaSpawnData.Count; i++) {
            var stack = DuelSpawnerHub.Instance.NanaSpawnData[i];
            // Stack i uses nanas[i] and a fixed horizontal offset: -1, 3, 2, 0 for the first four.
            var horizontalPos = i switch {
                        0 => -1,
                        1 => 3,
                        2 => 2,
                        3 => 0,
                        _ => 0
                    };

            // Units are centered vertically around the spawner. A stack of 3 starts at 1 and steps
            // down by one, giving 1, 0, -1.
            float verticalpos = (stack - 1f) / 2f;
            const float verticalOffset = 1f;
            
            for (int j = 0; j < stack; j++) {
                EntityController managed = Instantiate(nanas[i], transform.position + new Vector3(horizontalPos, verticalpos), Quaternion.Euler(0f, 0f, 180f));
                // Creatures join team 2 whatever this spawner's team is.
                managed.SetTeam(2);
                var entityHealth = managed.GetComponent<Health>();
                RegisterEntity(entityHealth);
                managed.GetComponent<AttributeController>().AddFullAttributes(DuelSpawnerHub.Instance.NanaAttributeController);
                verticalpos -= verticalOffset;
            }
        }
    }

    /// <summary>
    /// Every tracked unit must pass through here so its death can count toward defeat.
    /// </summary>
    public void RegisterEntity(Health health) {
        aliveEntities.Add(health);
        health.OnDiedEvent += OnEntityDeath;
    }

    private void OnEntityDeath(Health health) {
        aliveEntities.Remove(health);
        OnUnitDeath?.Invoke(health);
        // The team loses only once the last tracked unit has died.
        if (!aliveEntities.IsEmpty()) return;
        TeamDefeated();
    }

    /// <summary>
    /// Returns the live list, not a copy, so it shrinks as units die.
    /// </summary>
    public List<Health> GetRegisteredEntities () {
        return aliveEntities;
    }

    /// <summary>
    /// Team 1 is the player, so its defeat is a loss; the defeat of any other team is a win.
    /// </summary>
    private void TeamDefeated() {
        if (team == 1)
            CombatSpawner.Instance.DuelLose();
        else
            CombatSpawner.Instance.DuelWin();
    }

    public EntityController GetSpawnedHeroAtPosition (int position) {
        return position < 0 || position >= spawnedHeroesList.Count ? null : spawnedHeroesList[position];
    }

    public List<EntityController> GetSpawnedHeroList () {
        return spawnedHeroesList;
    }

    public DuelHeroCard GetHeroCardAtPosition (int position) {
        return position < 0 || position >= heroesCardList.Count ? null : heroesCardList[position];
    }

    public EntityController SpawnAtPosition (int position, bool addPartyStats) {
        return SpawnAtPosition((PartyOrder) position, addPartyStats);
    }
    
    public EntityController SpawnAtPosition (PartyOrder position, bool addPartyStats) {
        int positionIndex = (int) position;

        var heroes = team == 1 ? DuelPartyData.Instance.PlayerHeroes : DuelPartyData.Instance.EnemyHeroes;
        var heroCard = heroes[positionIndex];
        // The card is recorded even when null, so an emptied slot clears what tooltips read.
        heroesCardList[positionIndex] = heroCard;
        if (heroCard == null) return null;
        var heroData = HeroDataManager.Instance.GetHeroByID(heroCard.ID);
        // Enemy slots add 180° to the angle, mirroring the layout. For example, enemy slot 1 uses
        // 270°. Heroes sit 1.5 units from the spawner along that direction.
        var directionVector = (Vector3) HelperExtras.GetNormalizedCircularPosition(90 * (positionIndex + (team == 1 ? 0 : 2)));
        var positionTag = position.ToString().ToLower();
        
        var instance = Instantiate(heroData.DuelPrefab, transform.position + directionVector.normalized * 1.5f,
            team == 1 ? Quaternion.identity : Quaternion.Euler(0f, 0f, 180f));
        
        instance.SetTeam(team);
        instance.DefinePartyDataPosition(positionIndex);
        // Copies the hero's base tags and adds the position name in lower case.
        instance.Tags = new List<string>(heroData.GetComponent<EntityController>().Tags) { positionTag };
        spawnedHeroesList[positionIndex] = instance;

        var health = instance.GetComponent<Health>();
        health.IsHero = true;
        RegisterEntity(health);

        var attController = instance.GetComponent<AttributeController>();
        // Level 1 means no level-ups. Armor grows by 2 per level above 1, so level 3 gets +4.
        attController.SetLevel(heroCard.Level - 1);
        attController.AddAttributeValue("armor", new AttributeValue(2 * (heroCard.Level - 1)));
        // Requires an "hp" entry among the starting values, otherwise First throws. The boost is
        // built from 1.5 times the base hp and then has the base hp taken off its Flat part; for
        // base 100 that is 150, with Flat lowered by 100.
        var baseHealth = attController.GetStartingKeyValues().Where(x => x.Key == "hp").First().Value;
        var healthBoost = new AttributeValue(baseHealth.Value * 1.5f);
        healthBoost.Flat -= baseHealth.Value;
        attController.AddAttributeValue("hp", healthBoost);

        // Only a level 3 cyclops uses the equip path that forges one basic item.
        if (heroCard.ID == "cyclops" && heroCard.Level == 3) {
            EquipItemsCyclops(addPartyStats, heroCard, instance, attController);
        } else {
            EquipItems(addPartyStats, heroCard, instance);
        }
        
        // Restores mutation values saved into Meta when the card was built.
        if (heroCard.ID == "biomancer") {
            if (heroCard.Meta["bioMut"] != null)
                attController.AddAttributeValue("KrasisMutation", new AttributeValue((int) heroCard.Meta["bioMut"]));
            if (heroCard.Meta["bioRegion"] != null)
                attController.AddAttributeValue("KrasisMutationZone", new AttributeValue((int) heroCard.Meta["bioRegion"]));
        }

        // Only the non-player team applies the skin stored on its card.
        if (team != 1) 
            instance.GetComponent<SkinController>().ChangeSkinOverride(heroCard.Skin);
        OnUnitSpawn?.Invoke(instance);
        return instance;
    }

    /// <summary>
    /// Skips null and unknown item IDs and swaps in duel overrides where an item has one. When
    /// addPartyStats is set, each item's returned stats are appended to this team's party stat
    /// list. An item's skill prefab is spawned under the hero and activated.
    /// </summary>
    private void EquipItems (bool addPartyStats, DuelHeroCard enemyCard, EntityController heroEntity) {
        foreach (var item in enemyCard.Items) {
            if (item == null) continue;
            var itemData = ItemManager.Instance.GetItemByID(item);
            if (itemData == null) {
                MonoBehaviour.print("Item not found: " + item);
                continue;
            }

            if (itemData.HasDuelOverride)
                itemData = itemData.DuelOverride;
            
            var dictList = itemData.EquipItemDuel(heroEntity);
            if (addPartyStats) {
                var destination = team == 1 ? DuelPartyData.Instance.PlayerPartyStats : DuelPartyData.Instance.EnemyPartyStats;
                destination.AddRange(dictList);
            }
            var skillGo = itemData.GetSkill();
            if (skillGo)
                MonoBehaviour.Instantiate(skillGo, heroEntity.transform).SetActive(true);
        }   
    }

    private void EquipItemsCyclops (bool addPartyStats, DuelHeroCard enemyCard, EntityController heroEntity, AttributeController characterAttributes) {
        var dataList = new List<ItemData>();
        foreach (var item in enemyCard.Items) {
            // Null and unknown entries are kept as null so indices stay aligned with the card's
            // Items.
            if (item == null) {
                dataList.Add(null);
                continue;
            }
            
            var itemData = ItemManager.Instance.GetItemByID(item);
            if (itemData == null) {
                MonoBehaviour.print("Item not found: " + item);
                dataList.Add(null);
                continue;
            }

            if (itemData.HasDuelOverride)
                itemData = itemData.DuelOverride;

            dataList.Add(itemData);
        }

        // One basic item is picked at random and equipped through the cyclops variant; -1 means
        // the hero has none.
        var basicIndex = -1;
        var basicItems = new List<int>();
        for (var i = 0; i < dataList.Count; i++) {
            if (dataList[i] == null) continue;
            if (dataList[i].IsBasic)
                basicItems.Add(i);
        }

        if (!basicItems.IsEmpty()) {
            basicIndex = basicItems.Random();
        }

        for (var itemIndex = 0; itemIndex < dataList.Count; itemIndex++) {
            var itemData = dataList[itemIndex];
            if (itemData == null) continue;
            var dictList = basicIndex == itemIndex ? itemData.EquipItemDuelCyclops(heroEntity) : itemData.EquipItemDuel(heroEntity);
            if (addPartyStats) {
                var destination = team == 1 ? DuelPartyData.Instance.PlayerPartyStats : DuelPartyData.Instance.EnemyPartyStats;
                destination.AddRange(dictList);
            }
            var skillGo = itemData.GetSkill();
            if (skillGo)
                MonoBehaviour.Instantiate(skillGo, heroEntity.transform).SetActive(true);
        }        
        // Stores the forged slot as 1-based, with 0 meaning none; for example, a basic item at
        // index 2 gives 3.
        characterAttributes.AddAttributeValue("cyclopsForged", new AttributeValue(basicIndex + 1));
    }
}
