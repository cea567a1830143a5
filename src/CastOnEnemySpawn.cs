/*
 * Applies a list of effects, with this object's entity as owner, to each unit spawned on the
 * opposing side. In duel mode it listens to the matching duel spawner from Start until OnDestroy.
 * Otherwise it listens to the static combat spawn event from OnEnable until OnDisable, so only one
 * of the two subscriptions is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class CastOnEnemySpawn : MonoBehaviour
{
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();
    private EntityController entityController;
    private AttributeController attributeController;
    private DuelSpawner duelSpawner;

    private void Awake()
    {
        this.entityController = this.gameObject.GetComponentPlugged<EntityController>();
        this.attributeController = this.gameObject.GetComponentPlugged<AttributeController>();
    }

    /// <summary>
    /// In duel mode the hookup happens in Start, covering heroes already spawned before subscribing
    /// to later spawns; it is unsubscribed in OnDestroy.
    /// </summary>
    private void Start()
    {
        if (!DuelProgressManager.IsGameModeDuel)
            return;
        // The boolean argument picks the spawner according to whether this entity's original team
        // differs from 1.
        DuelSpawner duelSpawner = DuelSpawnerHub.GetDuelSpawner(this.entityController.OriginalTeam != 1);
        duelSpawner.GetSpawnedHeroList().ForEach((System.Action<EntityController>) (x => this.Cast(x)));
        // Removal in OnDestroy uses a new delegate to the same method, which C# matches by target
        // and method.
        duelSpawner.OnUnitSpawn += new System.Action<EntityController>(this.Cast);
        this.duelSpawner = duelSpawner;
    }

    private void OnDestroy()
    {
        if (this.duelSpawner == null)
            return;
        this.duelSpawner.OnUnitSpawn -= new System.Action<EntityController>(this.Cast);
        this.duelSpawner = null;
    }

    private void OnEnable()
    {
        if (DuelProgressManager.IsGameModeDuel)
            return;
        CombatSpawner.OnEnemySpawn += new System.Action<EntityController>(this.Cast);
    }

    private void OnDisable()
    {
        if (DuelProgressManager.IsGameModeDuel)
            return;
        // The event is static, so removing the handler here stops it from holding this component
        // while disabled.
        CombatSpawner.OnEnemySpawn -= new System.Action<EntityController>(this.Cast);
    }

    private void Cast(EntityController enemyEntity)
    {
        this.effects.ForEach((System.Action<EffectBase>) (x =>
        {
            // Attributes are reloaded before each activation so effects use the caster's current
            // stats.
            x.LoadAttributes(this.attributeController);
            x.Activate(enemyEntity, this.entityController, this.gameObject);
        }));
    }
}
