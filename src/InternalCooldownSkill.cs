/*
 * Wraps another skill behind an extra timer, which startingCooldown delays at first. Calls are
 * refused until the timer passes, and each success of the wrapped skill restarts it with
 * interCooldown scaled by the attribute controller.
 */
using UnityEngine;

public class InternalCooldownSkill : BaseSkill
{
    [SerializeField] private BaseSkill skill;
    [SerializeField] private float startingCooldown;
    [SerializeField] private float interCooldown = 1;

    private float timer;

    private AttributeController attributeController;

    private void Awake()
    {
        attributeController = WickedExtensions.GetComponentPlugged<AttributeController>(gameObject);
        timer = Time.time + startingCooldown;
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0;

        // Refused calls report a cooldown of 0 and leave the timer unchanged.
        if (timer > Time.time)
        {
            return false;
        }

        if (!skill.TrySkill(out cooldown))
        {
            return false;
        }
        
        timer = Time.time + attributeController.CalculateCooldown(new AttributeValue(interCooldown));

        return true;
    }
}
