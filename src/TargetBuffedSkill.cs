using System.Linq;
using UnityEngine;

/// <summary>
/// Targets the closest unit in range that holds buffId, or that lacks it when reverse is set.
/// </summary>
public class TargetBuffedSkill : TargetClosestLegoSkill
{
    [SerializeField]
    private string buffId = "change me";
    [SerializeField]
    private bool reverse = false;

    public override EntityController GetTarget()
    {
        // The team passed here decides which side the search includes.
        if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, range, out var entityControllers, entity.Team))
        {
            return null;
        }

        // First select a BuffController that's not null, and keep only the controllers that possess the specified buff (or lack it when reversed)
        // Then find the first one that's closest in range
        var targetController = entityControllers.Select(hitTarget => hitTarget.GetComponent<BuffController>()).Where(value => value != null).Where(x => x.TryGetBuff(buffId, out var _) != reverse).OrderBy(x => Vector2.Distance(transform.position, x.transform.position)).FirstOrDefault();

        if (targetController)
        {
            return targetController.GetComponent<EntityController>();
        }
        else
        {
            return null;
        }
    }
}
