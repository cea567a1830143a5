/*
 * Gates nextSkill: it is tried only when the LichOrb buff exists and CanStackOrb returns false.
 * The reported cooldown is always 0, and nextSkill's own cooldown is discarded.
 */
using UnityEngine;

public class LichOrbCastCheck : BaseSkill
{
    [SerializeField]
    private BaseSkill nextSkill;

    private BuffController buffController;

    private void Awake()
    {
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0f;

        if (!buffController.TryGetBuff("LichOrb", out var buff))
        {
            return false;
        }

        LichOrbBuff lichOrbBuff = buff as LichOrbBuff;

        if (lichOrbBuff.CanStackOrb())
        {
            return false;
        }

        return nextSkill.TrySkill(out _);
    }
}
