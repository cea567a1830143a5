/*
 * Picks as its target the nearest unit within range, measured in 2D, whose BuffController reports
 * a debuff.
 */
using System.Linq;
using UnityEngine;

public class TargetAnyBuffSkill : TargetClosestLegoSkill
{
    // False -> enemies, true -> allies
    [SerializeField]
    private bool targetAllies = true;

    public override EntityController GetTarget()
    {
        if (TargetSelectionHelper.GetAllUnitsInRadius(transform.position, range, out var hitTargets, entity.Team, targetAllies) == false)
        {
            return null;
        }

        var target = hitTargets.Select(hitTarget => 
        (
            Target: hitTarget,
            BuffController: hitTarget.GetComponent<BuffController>()
        )).Where(value => value.BuffController != null && value.BuffController.HasDebuff()).OrderBy(value => Vector2.Distance(transform.position, value.Target.transform.position)).FirstOrDefault();

        // FirstOrDefault returns a tuple with both parts null when nothing matched, which this
        // check turns into null.
        if (!target.Target && !target.BuffController)
        {
            return null;
        }

        return target.Target;
    }
}
