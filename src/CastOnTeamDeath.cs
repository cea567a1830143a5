/*
 * Reacts to each entity death broadcast by DeathTriggerManager. Skill entities, deaths that fail
 * the team test and entities with a banned tag are ignored. For the rest it tries nextSkill, if
 * one is set, then runs every effect on the dying entity with this object as owner and activator.
 */
using System.Collections.Generic;
using UnityEngine;
public class CastOnTeamDeath : MonoBehaviour
{
    [SerializeField]
    private int dyingTeam = 2;
    [SerializeField]
    private bool invert;
    [SerializeField]
    private List<string> bannedTags = new List<string>();
    [SerializeField]
    private BaseSkill nextSkill;
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();
    private EntityController entityController;
    private AttributeController attributeController;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private bool started;

    private void Start()
    {
        // Subscribed in Start for the first enable; OnEnable subscribes again after a later re-enable.
        DeathTriggerManager.Instance.OnEntityDie+=Activate;
        started = true;
    }
    private void OnEnable()
    {
        if (started)
            DeathTriggerManager.Instance.OnEntityDie += Activate;
    }
    private void OnDisable()
    {
        DeathTriggerManager.Instance.OnEntityDie -= Activate;
    }

    private void Activate(EntityController dyingEntity)
    {
        if (dyingEntity.Type == EntityType.Skill)
            return;
        // With dyingTeam 2 and invert false, a team-2 death gives (true == false), so it proceeds,
        // while a team-1 death gives (false == false) and returns. Setting invert flips this to
        // react only to the other teams.
        if ((dyingEntity.Team == dyingTeam) == invert) return;

        foreach (string tag in bannedTags) {
            if (dyingEntity.Tags.Contains(tag))
                return;
        }
        nextSkill?.TrySkill(out _);

        foreach (EffectBase effect in effects)
        {
            // Effects are loaded from this object's attributes only when Awake found an
            // AttributeController; otherwise they run with whatever values they already hold.
            if (attributeController)
                effect.LoadAttributes(attributeController);
            effect.Activate(dyingEntity, entityController, gameObject);
        }
    }
}
