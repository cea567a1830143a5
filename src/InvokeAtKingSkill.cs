/*
 * Spawns a copy of an entity at the king's position, links it to this entity's team, and turns the
 * caster toward that spot with an attack animation.
 */
using UnityEngine;

public class InvokeAtKingSkill : BaseSkill
{
    [SerializeField] private float cooldown = 1;
    [SerializeField] private EntityController spawnedEntity;

    private EntityController entity;
    private AttributeController attributeController;
    private AttributeValue cooldownAttribute;
    private GraphicsContainer graphicsContainer;

    private void Awake()
    {
        entity = WickedExtensions.GetComponentPlugged<EntityController>(gameObject);
        graphicsContainer = WickedExtensions.GetComponentPlugged<GraphicsContainer>(gameObject);
        attributeController = WickedExtensions.GetComponentPlugged<AttributeController>(gameObject);

        // Built once here, so later changes to the cooldown field have no effect; inside TrySkill
        // the name cooldown refers to the out parameter.
        cooldownAttribute = new AttributeValue(cooldown);
    }

    public override bool TrySkill(out float cooldown)
    {
        // Set before the king check, so even a failed call reports the full cooldown.
        cooldown = attributeController.CalculateCooldown(cooldownAttribute);
        
        var kingEntity = KingController.Instance;
        if (!kingEntity)
        {
            return false;
        }

        var targetPosition = kingEntity.transform.position;

        var entityController = Instantiate(spawnedEntity, targetPosition, Quaternion.identity);
        entityController.LinkTeam(entity);
        entityController.gameObject.SetActive(true);

        graphicsContainer.LookAt(targetPosition);
        graphicsContainer.AttackAnimation();

        return true;
    }
}
