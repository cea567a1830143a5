/*
 * Makes tentacles attack a target. If a specific tentacle is assigned, only that one acts.
 * Otherwise every skill tagged "Tentacle" found within radius 99 of this object, queried with this
 * entity's team, is activated against the target.
 */
using System.Linq;
using UnityEngine;

public class ActivateTentaclesEffect : EffectBase
{
    private EntityController entityController;

    [SerializeField] private TentacleSmack tentacleOnlyOne;
    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        if (tentacleOnlyOne)
        {
            tentacleOnlyOne.Activate(target);
            return;
        }
        
        if (!TargetSelectionHelper.GetAllSkillsInRadius(transform.position, 99, out var targets, entityController.Team)) return;

        foreach (var entityController in targets.Where(a=>a.Tags.Contains("Tentacle")))
        {
            entityController.GetComponent<TentacleSmack>().Activate(target);
        }

    }
    
    /// <summary>
    /// No attributes are read.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
