/*
 * Spawns a copy of an entity at the target's or the activator's position. The copy is tied to the
 * owner's team, or to the team cached at load time, can receive the loader's attributes, and then
 * has the child effects run on it. LoadAttributes caches the loader's team, party position and
 * level, and writes that level onto the referenced entity's AttributeController. DirectInvoke can
 * also be called directly with a position; a null owner then falls back to the cached team and
 * position.
 */
using System.Collections.Generic;
using UnityEngine;

public class InvokeAtTargetEffect : EffectBase
{
    [SerializeField] private List<EffectBase> effects = new();
    [SerializeField] private EntityController summonedEntityRef;
    [SerializeField] private bool allowInvokeOnActivator = false;
    [SerializeField] private bool copyAttributes = false;
    private Dictionary<string, AttributeValue> copiedAttributes = new();
    private int team;
    private int position;
    private AttributeController attributeController;

    /// <summary>
    /// Added to the spawn position before it is clamped to the screen.
    /// </summary>
    public Vector3 SummonOffset { get; set; }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // Needs an entity to spawn, plus either a target or, when allowed, an activator to take
        // the position from.
        if (!summonedEntityRef || (!target && (!allowInvokeOnActivator || !activator))) return;
        Vector3 invokePos = target ? target.transform.position : activator.transform.position;
        DirectInvoke(invokePos, owner, activator);
    }

    public void DirectInvoke(Vector3 invokePos, EntityController owner = null, GameObject activator = null)
    {
        if (!summonedEntityRef) return;
        // The clamped result is 2D, so any z in invokePos or SummonOffset is dropped.
        Vector2 spawnPos = CombatSpawner.Instance.ClampToScreen(invokePos + SummonOffset);
        EntityController entity = Instantiate(summonedEntityRef, spawnPos, Quaternion.identity, null);
        // Without an owner, team and position come from the last LoadAttributes. If that call
        // found no EntityController, they keep their zero defaults.
        if(owner) entity.LinkTeam(owner);
        else
        {
            entity.SetTeam(team);
            entity.DefinePartyDataPosition(position);
        }

        AttributeController entityAttributes = entity.GetComponent<AttributeController>();
        // The controller reference saved at load time takes priority. The copied dictionary is
        // used only when that reference is missing or destroyed.
        if (entityAttributes && copyAttributes)
        {
            if (attributeController)
            {
                entityAttributes.SetNewOwner(attributeController);
            }
            else
            {
                entityAttributes.CloneAttributes(copiedAttributes);
            }
        }
            
        // If the referenced entity is saved inactive, its components first enable after the team
        // and attributes above are in place.
        entity.gameObject.SetActive(true);

        effects.ForEach(x => x.Activate(entity, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        if (!summonedEntityRef) return;
        effects.ForEach(x => x.LoadAttributes(attributeController));

        EntityController entityController = attributeController?.gameObject.GetComponentPlugged<EntityController>();
        if (!entityController) return;
        team = entityController.Team;
        position = entityController.GetPartyDataPosition();

        AttributeController cloneAttributeController = summonedEntityRef.GetComponent<AttributeController>();
        if (!cloneAttributeController) return;
        // Writes to the referenced entity itself, so copies made from it later start at this
        // level.
        cloneAttributeController.SetLevel(attributeController.GetLevel());

        if (!copyAttributes) return;
        this.attributeController = attributeController;
        // A snapshot taken at load time, used only when the live controller reference is gone.
        copiedAttributes = attributeController.GetAttributeValues();
    }

    public void SetSummonedEntity(EntityController newEntity)
    {
        summonedEntityRef = newEntity;
    }
}
