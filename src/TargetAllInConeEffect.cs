using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs its effects on every enemy of the owner within radius and inside a cone of angle degrees
/// that points from the activator (or the owner) at the target.
/// </summary>
public class TargetAllInConeEffect : EffectBase
{
    [SerializeField] private float radius = 3f;
    [SerializeField] private float angle = 60f;
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();

    public float GetRadius()
    {
        return radius;
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !owner)
        {
            return;
        }

        Vector2 origin = activator ? activator.transform.position : owner.transform.position;
        Vector2 direction = ((Vector2)target.transform.position - origin).normalized;
        float minDot = Mathf.Cos(angle / 2f * Mathf.Deg2Rad);

        if (!TargetSelectionHelper.GetAllUnitsInRadius(origin, radius, out List<EntityController> units, owner.Team))
        {
            return;
        }

        foreach (var unit in units)
        {
            Vector2 toUnit = (Vector2)unit.transform.position - origin;

            // A unit standing on the origin counts as inside the cone.
            if (toUnit != Vector2.zero && Vector2.Dot(direction, toUnit.normalized) < minDot)
            {
                continue;
            }

            foreach (var effect in effects)
            {
                effect.Activate(unit, owner, activator);
            }
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        foreach (var effect in effects)
        {
            effect.LoadAttributes(attributeController);
        }
    }
}
