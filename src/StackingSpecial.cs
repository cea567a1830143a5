/// <summary>
/// Skill that always succeeds with zero cooldown and does nothing else.
/// </summary>
public class StackingSpecial : BaseSkill {
    public override bool TrySkill(out float cooldown) {
        cooldown = 0f;
        return true;
    }
}
