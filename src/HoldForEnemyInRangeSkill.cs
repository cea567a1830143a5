/*
 * Skill wrapper that runs the inner skill only when the units found within range around this
 * entity are non-empty, or empty when invertCondition is set. The search is filtered by the
 * entity's team, and pet-tagged units can be excluded. When the condition blocks, TrySkill returns
 * false with a zero cooldown.
 */
using System.Linq;
using UnityEngine;

public class HoldForEnemyInRangeSkill : BaseSkill
{
    [SerializeField]  private float range = 3f;
    [SerializeField] private bool invertCondition = false;
    [SerializeField] private bool ignorePets = false;

    [SerializeField] private BaseSkill skill;
    private EntityController entity;

    public float GetRange()
    {
        return range;
    }

    public void SetRange(float value)
    {
        // Caps the range at 30 with no lower bound, so 45 becomes 30 and 12 stays 12.
        range = Mathf.Min(30f, value);
    }
    
    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
    }
    
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = invertCondition ? Color.red : Color.green;
        Gizmos.DrawWireSphere(transform.position, range);
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0f;
        TargetSelectionHelper.GetAllUnitsInRadius(transform.position, range, out var units, entity.Team, false, false);

        if (ignorePets)
        {
            units = units.Where(x => !x.IsOfTag("pet")).ToList();
        }
        
        // The XOR blocks in two cases: no units without inversion, or some units with inversion.
        // For example, an empty list with invertCondition false gives true, so the skill is
        // blocked.
        if (units.IsEmpty() ^ invertCondition)
        {
            return false;
        }
        
        // The inner skill supplies both the result and the cooldown.
        return skill.TrySkill(out cooldown);
    }
}
