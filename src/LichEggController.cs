/*
 * Turns kills into lich summons. Each death that is not a skill and not a pet adds one kill, up to
 * requiredKills, and updates the casting bar. SummonRoutine polls every 0.2 s and spawns once the
 * bar is full and the entity has the "LichPhylacterySelf" buff. The spawn path depends on the
 * mode: a duel copy built from the hero card, a player lich that follows the party follow point,
 * or an enemy shadow. A static registry lets only one player egg exist per party position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LichEggController : MonoBehaviour
{
    [SerializeField]
    private LichPointFollowerSetter lichPrefab;

    [SerializeField]
    private EntityController shadowEnemyPrefab;

    [SerializeField]
    private EntityController duelPrefab;

    [SerializeField]
    private int requiredKills = 15;
    /// <summary>
    /// Radius of the ring of player liches around the follow point.
    /// </summary>
    private float lichOffsetDistance = 0.75f;

    /// <summary>
    /// Only player liches are tracked here; duel and enemy spawns are not.
    /// </summary>
    private List<LichPointFollowerSetter> liches = new();

    private int currentKills;
    private EntityController entity;
    private CastingBar castingBar;
    private Transform followPoint;
    private BuffController buffController;
    private DuelSpawner duelSpawner;

    /// <summary>
    /// Shared by all instances: player eggs register in Awake and unregister in OnDisable.
    /// </summary>
    private static List<LichEggController> lichEggControllers = new List<LichEggController>();

    /// <summary>
    /// -1 as partyDataPosition means the entity has no party slot.
    /// </summary>
    private bool IsPlayer => !DuelProgressManager.IsGameModeDuel && !(entity.partyDataPosition == -1);

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();

        if (IsPlayer)
        {
            // A second egg for the same party position destroys its whole entity and keeps the
            // earlier one.
            if(lichEggControllers.Find(x => x.entity.partyDataPosition == entity.partyDataPosition))
            {
                Destroy(entity.gameObject);
                return;
            }
            lichEggControllers.Add(this);
        }

        castingBar = gameObject.GetComponentPlugged<CastingBar>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private void Start()
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            duelSpawner = DuelSpawnerHub.GetDuelSpawner(entity.OriginalTeam);
        }

        // Every instance subscribes here and unsubscribes in OnDisable.
        DeathTriggerManager.Instance.OnEntityDie += UnitDeath;

        if (IsPlayer)
        {
            followPoint = PartyController.Instance.GetFollowPoint(entity.partyDataPosition);
        }

        StartCoroutine(SummonRoutine());
    }

    private void OnDisable()
    {
        DeathTriggerManager.Instance.OnEntityDie -= UnitDeath;

        if (IsPlayer)
        {
            lichEggControllers.Remove(this);
        }
    }

    private IEnumerator SummonRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);

            if(buffController.TryGetBuff("LichPhylacterySelf", out _))
            {
                // Each spawn resets currentKills to 0, so the next spawn needs another full bar.
                if (currentKills >= requiredKills)
                {
                    SpawnLich();
                }
            }
        }
    }

    private void UnitDeath(EntityController dyingEntity)
    {
        // Skill entities never count.
        if(dyingEntity.Type == EntityType.Skill)
        {
            return;
        }

        // Pets do not add kills but can still end the egg in a duel.
        if (dyingEntity.IsOfTag("pet"))
        {
            DuelCheck();
            return;
        }

        // Kills stop at requiredKills. Further deaths are ignored, including the duel check.
        if(currentKills >= requiredKills)
        {
            return;
        }

        currentKills++;
        DuelCheck();
        UpdateCastingBar();
    }

    private void UpdateCastingBar()
    {
        // For example, 9 of 15 kills gives 0.6 and a white bar; 15 of 15 gives 1 and a green bar.
        float percentageFull = ((float)currentKills / (float)requiredKills);
        castingBar.SetValue(percentageFull);

        if (percentageFull >= 1f)
        {
            castingBar.SetColor(Color.green);
        }
        else
        {
            castingBar.SetColor(Color.white);
        }
    }

    private void LichDie(Health health)
    {
        // Drops the lich whose Health died, then re-spreads the rest.
        liches = liches.Where(lich => lich.LichHealth != health).ToList();
        UpdateLichPositions();
    }

    private void DebugSpawn()
    {
        SpawnLich();
    }

    private void SpawnLich()
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            SpawnDuelLich();
            return;
        }

        // Outside duels, a party position selects the player path; -1 falls through to the enemy
        // path.
        if (entity.partyDataPosition != -1)
        {
            SpawnPlayerLich();
            return;
        }

        SpawnEnemyLich();
    }

    private void SpawnPlayerLich()
    {
        currentKills = 0;
        UpdateCastingBar();

        LichPointFollowerSetter lichPoint = Instantiate(lichPrefab, transform.position, Quaternion.identity);
        lichPoint.Movement.SetTarget(followPoint);

        // Finds the party pairing whose Item1 matches this position and takes its Item2 as the
        // hero data.
        var heroData = PartyController.Instance.PartyPairingList.Where(x => x.Item1 == entity.partyDataPosition).FirstOrDefault().Item2;

        // Player liches are always put on team 1.
        lichPoint.Entity.SetTeam(1, true);
        lichPoint.Entity.DefinePartyDataPosition(entity.partyDataPosition);

        var lichAttributeController = lichPoint.GetComponent<AttributeController>();
        lichAttributeController.CloneAttributes(heroData.GetComponent<AttributeController>());
        // The lich copies the hero's attributes at one level lower.
        lichAttributeController.SetLevel(heroData.Level - 1);

        liches.Add(lichPoint);

        // This subscription lets LichDie remove the lich from the ring.
        lichPoint.LichHealth.OnDiedEvent += LichDie;

        UpdateLichPositions();
    }

    private void SpawnEnemyLich()
    {
        currentKills = 0;
        UpdateCastingBar();

        Instantiate(shadowEnemyPrefab, transform.position, Quaternion.identity);
    }

    private void SpawnDuelLich()
    {
        currentKills = 0;
        UpdateCastingBar();

        EntityController lich = Instantiate(duelPrefab, transform.position, Quaternion.identity);

        var heroCard = duelSpawner.GetHeroCardAtPosition(entity.partyDataPosition);

        lich.SetTeam(entity.OriginalTeam, true);
        lich.DefinePartyDataPosition(entity.partyDataPosition);

        var lichAttributeController = lich.GetComponent<AttributeController>();
        // Armor grows by 2 for each level above 1: hero card level 4 gives level 3 and +6 armor.
        lichAttributeController.SetLevel(heroCard.Level - 1);
        lichAttributeController.AddAttributeValue("armor", new AttributeValue(2 * (heroCard.Level - 1), 0));

        // Extra hp is half the starting flat hp, with no multiplier: starting flat 200 adds 100.
        var heroHpAtt = lichAttributeController.GetStartingKeyValues().Where(x => x.Key == "hp").FirstOrDefault();
        var duelLichHp = heroHpAtt != null ? new AttributeValue(heroHpAtt.Value) : new AttributeValue();
        duelLichHp.Flat /= 2;
        duelLichHp.Mult = 0;
        lichAttributeController.AddAttributeValue("hp", duelLichHp);

        foreach (var item in heroCard.Items)
        {
            if(item == null)
            {
                continue;
            }

            var itemData = ItemManager.Instance.GetItemByID(item);

            if(itemData == null)
            {
                // Item IDs with no ItemData are logged and skipped.
                print("Item not found: " + item);
                continue;
            }

            itemData.EquipItemDuel(lich);
        }
    }

    /// <summary>
    /// Spreads the liches evenly around a circle, 360 / count degrees apart. Each offset is the
    /// normalized direction of a point on the circle, scaled to lichOffsetDistance.
    /// </summary>
    private void UpdateLichPositions()
    {
        // With 3 liches the angles are 0, 120 and 240. With none left, the division gives
        // infinity, but the loop never runs.
        float angle = 360f / liches.Count;

        for (int i = 0; i < liches.Count; i++)
        {
            var posAngle = angle * i;

            // The factor 5 cancels out after normalization; only the direction is used.
            float x = 5 * Mathf.Cos(posAngle * Mathf.Deg2Rad);  // X coordinate
            float y = 5 * Mathf.Sin(posAngle * Mathf.Deg2Rad);  // Y coordinate

            Vector3 aux = new Vector3(x, y);
            liches[i].Movement.SetOffset(aux.normalized * lichOffsetDistance);
        }
    }

    /// <summary>
    /// In a duel, while kills are below the requirement, the egg dies once its DuelSpawner has no
    /// registered Unit entities left.
    /// </summary>
    private void DuelCheck()
    {
        if (!DuelProgressManager.IsGameModeDuel) return;

        if (currentKills >= requiredKills)
        {
            return;
        }

        var units = duelSpawner.GetRegisteredEntities().Where(x => x != null).Select(x => x.GetComponent<EntityController>()).Where(x => x.Type == EntityType.Unit);
        if (units.IsEmpty())
        {
            // Passing null means no killer is recorded.
            entity.GetComponent<Health>().Die(null);
        }
    }
}
