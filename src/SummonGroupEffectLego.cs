/*
 * Keeps a group of summons alive, one slot per prefab in entitiesToSpawn. Each activation fully
 * heals every living summon and replaces every missing or destroyed one with a fresh copy near the
 * caster. New summons take the caster's team, level and party data position, and are briefly
 * rooted, disarmed and hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonGroupEffectLego : EffectBase
{
    [SerializeField]
    private List<EntityController> entitiesToSpawn = new List<EntityController>();
    [SerializeField]
    private FadeAndDie spawnPrefab;
    [SerializeField]
    private List<EntityController> armyRef = new List<EntityController>();

    private EntityController entityController;
    private AttributeController attributeController;
    private GraphicsContainer graphicsContainer;

    private void Awake ()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        // Any serialized content is discarded; slot x tracks the summon of entitiesToSpawn[x] and
        // is null until first spawned.
        armyRef.Clear();
        foreach (EntityController entity in entitiesToSpawn)
        {
            armyRef.Add(null);
        }
    }

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        for (int x = 0; x < armyRef.Count; x++)
        {
            // Unity's null check treats a destroyed summon as empty, so it gets replaced.
            if (armyRef[x])
            {
                HealSummon(armyRef[x]);
            }
            else
            {
                // Random point within 2 units of the caster, clamped to the screen.
                Vector2 dotSummon = CombatSpawner.Instance.ClampToScreen(((Vector2)transform.position) + Random.insideUnitCircle * 2f);
                SummonDelay(x, dotSummon);
            }
        }
    }

    private void SummonDelay (int index, Vector2 summonPosition)
    {
        FadeAndDie newSpawn = Instantiate(spawnPrefab, summonPosition, Quaternion.identity, null);
        newSpawn.SetUp(graphicsContainer.MainColor, false);
        // A spawn marker tinted with the caster's main colour is placed at the same point.
        newSpawn.Activate(0.5f, 1f);

        // Random.value is in [0, 1], so the stun lasts 0.5 to 0.7 s.
        float durationStun = 0.5f + Random.value * 0.2f;

        EntityController summon = Instantiate(entitiesToSpawn[index], summonPosition, Quaternion.identity, null);
        summon.gameObject.SetActive(true);
        summon.LinkTeam(entityController);
        summon.GetComponent<AttributeController>().SetLevel(attributeController.GetLevel());
        summon.DefinePartyDataPosition(entityController.GetPartyDataPosition());

        BuffController buffController = summon.GetComponent<BuffController>();
        buffController.ReceiveBuff(new RootBuff() { Duration = durationStun, HardStop = true }, entityController);
        buffController.ReceiveBuff(new DisarmBuff() { Duration = durationStun }, entityController);
        buffController.ReceiveBuff(new HideBuff() { Duration = durationStun }, entityController);

        // Storing the summon makes later activations heal it instead of summoning again.
        armyRef[index] = summon;
    }

    private void HealSummon (EntityController summonEntity)
    {
        if (!summonEntity.TryGetComponent(out Health summonHealth))
        {
            return;
        }

        // The heal amount equals the summon's maximum health.
        DamagePayload healPayload = new DamagePayload(summonHealth.GetMax(), null);
        summonHealth.TakeHeal(healPayload);
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
    }
}
