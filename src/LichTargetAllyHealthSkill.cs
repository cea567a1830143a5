/*
 * Skill that gathers same-team units within a radius and picks one as the target. It skips units
 * with the banned tag and units without Health. Units below the health threshold are also skipped.
 * It then runs its effects on the chosen unit, and it reports failure when no unit qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LichTargetAllyHealthSkill : BaseSkill
{
    [SerializeField] private string bannedTag = "king";
    [SerializeField] private float radius = 8f;
    [SerializeField] private float hpThreshold = 0.3f;
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();

    private EntityController entityController;
    private AttributeController attributeController;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0;

        if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position,
            radius, out List<EntityController> targetEntities, entityController.Team))
        {
            return false;
        }

        // Only allies at or above hpThreshold, 30% by default, remain, and the healthiest one
        // wins. With allies at 25%, 60% and 90%, the 90% one is chosen.
        Health targetHealth = targetEntities
            .Where(x => !x.IsOfTag(bannedTag))
            .Select(x => x.GetComponent<Health>())
            .Where(x => x != null && x.GetPercentage() >= hpThreshold)
            .OrderByDescending(x => x.GetPercentage())
            .FirstOrDefault();

        if (!targetHealth) return false;
        EntityController selectedEntity = targetHealth.GetComponent<EntityController>();

        // Every effect loads the caster's attributes before any effect activates, so values such
        // as damage are current when applied.
        effects.ForEach(x => x.LoadAttributes(attributeController));
        effects.ForEach(x => x.Activate(selectedEntity, entityController, gameObject));

        return true;
    }
}
