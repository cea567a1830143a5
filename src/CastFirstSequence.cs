/*
 * Tries the skills in castList in order; the first success ends the loop, passes out its cooldown
 * and raises OnSkillActivated, otherwise the result is false with a zero cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

public class CastFirstSequence : BaseSkill
{
    [SerializeField]
    List<BaseSkill> castList = new List<BaseSkill>();
    public override bool TrySkill(out float cooldown)
    {
        foreach (BaseSkill skill in castList)
        {
            if (skill.TrySkill(out cooldown))
            {
                OnSkillActivated?.Invoke();
                return true;
            }
        }

        cooldown = 0f;
        return false;
    }
}
