/*
 * Applies a configured list of effects to every hero the party spawns. Awake caches this object's
 * entity and attribute controllers. Start subscribes Cast to the party's spawn event, and
 * OnDestroy unsubscribes it. Cast passes the spawned hero as the target and this object as owner
 * and activator.
 */
using System.Collections.Generic;
using UnityEngine;

public class CastOnHeroSpawn : MonoBehaviour
{
    [SerializeField] List<EffectBase> effects = new List<EffectBase>();
    private EntityController entityController;
    private AttributeController attributeController;
    
    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    void Start()
    {
        // The handler is added here and removed when this object is destroyed.
        PartyController.Instance.OnHeroSpawn += Cast;
    }

    private void OnDestroy()
    {
        // Skips the unsubscribe when the party singleton is already gone by the time this object
        // is destroyed.
        if (PartyController.Instance != null)
            PartyController.Instance.OnHeroSpawn -= Cast;
    }

    private void Cast(EntityController target)
    {
        // Every effect is loaded from the attribute controller before the first one is activated.
        effects.ForEach((x) => x.LoadAttributes(attributeController));

        effects.ForEach((x) => x.Activate(target, entityController, gameObject));
    }
}
