using UnityEngine;

/// <summary>
/// Lego skill with a switch set from code: it fires activeSkill while on and inactiveSkill while
/// off, and fails when that branch is empty.
/// </summary>
public class ManualSwitchLegoSkill : BaseSkill, IManualSwitch
{
    [SerializeField] private bool active;
    [SerializeField] private BaseSkill activeSkill;
    [SerializeField] private BaseSkill inactiveSkill;

    public void SetState(bool active = false)
    {
        this.active = active;
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0f;
        var skill = active ? activeSkill : inactiveSkill;
        if (!skill || !skill.TrySkill(out cooldown))
        {
            return false;
        }

        OnSkillActivated?.Invoke();
        return true;
    }
}
