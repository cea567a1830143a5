/*
 * Spawns a copy of invokedEntityRef at invokeDistance from the owner. It goes toward the target,
 * or in a random direction when there is no target or the target is the owner. The point is
 * clamped to the screen, and the new entity is linked to the owner's team before it is activated.
 * The follow-up effects then run on the new entity.
 */
using System.Collections.Generic;
using UnityEngine;

public class InvokeDirectionalEffect : EffectBase
{
    [SerializeField]
    private EntityController invokedEntityRef;
    [SerializeField]
    private float invokeDistance = 1f;
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();
    
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!owner)
            return;

        Vector3 direction;

        if (!target || target == owner)
        {
            // Normalizing below turns this random point into a unit direction, but a zero vector
            // normalizes to zero and places the spawn on the owner.
            direction = UnityEngine.Random.insideUnitCircle;
        }
        else
        {
            direction = target.transform.position - owner.transform.position;
        }

        InvokeAtPosition(owner.transform.position + direction.normalized * invokeDistance, owner, activator);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {

    }

    /// <summary>
    /// Public, so callers can spawn at a given position and skip the direction logic.
    /// </summary>
    public void InvokeAtPosition(Vector3 position, EntityController owner, GameObject activator)
    {
        Vector2 clampedPos = CombatSpawner.Instance.ClampToScreen(position);
        EntityController entity = Instantiate(invokedEntityRef, clampedPos, Quaternion.identity);

        entity.LinkTeam(owner);
        // SetActive(true) runs after LinkTeam, so the team is set before the entity is activated.
        entity.gameObject.SetActive(true);

        effects.ForEach(x => x.Activate(entity, owner, activator));
    }

}
