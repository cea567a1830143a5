/*
 * Spawns an entity at the closest unit within range, or at full range along the line toward it.
 * The spawn is linked to this entity's team, and the caster turns toward the target and may play
 * an attack animation.
 */
using UnityEngine;

public class InvokeAtTargetSkill : BaseSkill
{
    [SerializeField] private float cooldown = 1;
    [SerializeField] private bool invokeAtMaxRange;
    [SerializeField] private float range = 10;
    [SerializeField] private bool showAttackAnim = true;
    [SerializeField] private EntityController spawnedEntity;

    private EntityController entity;
    private GraphicsContainer graphicsContainer;
    private AttributeValue cooldownAttribute;
    private AttributeController attributeController;

    private void Awake()
    {
        entity = WickedExtensions.GetComponentPlugged<EntityController>(gameObject);
        graphicsContainer = WickedExtensions.GetComponentPlugged<GraphicsContainer>(gameObject);
        attributeController = WickedExtensions.GetComponentPlugged<AttributeController>(gameObject);

        cooldownAttribute = new AttributeValue(cooldown);
    }

    public override bool TrySkill(out float cooldown)
    {
        // Reported even when no target is found and the call fails.
        cooldown = attributeController.CalculateCooldown(cooldownAttribute);
        
        if (!TargetSelectionHelper.GetClosestUnitInRadius(transform.position, range, out var targeted, entity.Team))
        {
            return false;
        }

        var targetPosition = targeted.transform.position;
        if (invokeAtMaxRange)
        {
            // Ray normalises its direction, so GetPoint(range) lies exactly range units away: with
            // a range of 10 and a target 4 units east, the spawn lands 10 units east.
            var ray = new Ray(transform.position, targetPosition - transform.position);
            targetPosition = ray.GetPoint(range);
        }

        var entityController = Instantiate(spawnedEntity, targetPosition, Quaternion.identity);
        entityController.LinkTeam(entity);
        entityController.gameObject.SetActive(true);

        // Faces the real target, not the possibly shifted spawn point.
        graphicsContainer.LookAt(targeted.transform.position);
        if (showAttackAnim)
        {
            graphicsContainer.AttackAnimation();
        }

        return true;
    }
}
