using System;
using System.Collections;
using UnityEngine;
/// <summary>
/// While active, this buff hooks the holder's Health pre-damage chain with the key 11. The hook
/// multiplies a payload's Value by damageAmp only when the payload's Owner is this buff's Owner and
/// the payload target is within distance of that Owner. For example, 10 damage at 1.5 units becomes
/// 14, while at 2.5 units it stays 10. A positive Duration starts a timer that removes the buff.
/// Stack refreshes the end time to a full Duration from now. The default −1 means no timer.
/// </summary>
public class IncreaseDamageCloseBuff : BuffBase
{
    public EntityController Owner;
    public float Duration = -1f;
    private float distance = 2f;
    private float damageAmp = 1.4f;
    private float timer;
    private Health health;
    private BuffIcon icon;
    private BuffController controller;
    private Func<DamagePayload, DamagePayload> increaseFunction;

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        increaseFunction = payload =>
        {
            if (!payload.Owner || !Owner || payload.Owner != Owner)
                return payload;
            if (Vector3.Distance(payload.Target.transform.position, Owner.transform.position) > distance)
                return payload;
            payload.Value *= damageAmp;
            return payload;
        };
        health = buffController.GetComponent<Health>();
        // The delegate is kept in a field because Deactivate must remove this same instance with
        // the same key.
        health.OnBeforeDamageDealt += (11, increaseFunction);

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite, true);
        }

        if (Duration > 0)
            buffController.StartCoroutine(Timer());
        return true;
    }

    public override void Deactivate()
    {
        health.OnBeforeDamageDealt -= (11, increaseFunction);
    }

    public override void Stack(BuffBase newInstance)
    {
        timer = Time.time + Duration;
    }

    private IEnumerator Timer()
    {
        timer = Time.time + Duration;
        while (Time.time < timer)
        {
            // The icon blinks only for buffs longer than 1 s, during the last quarter: with
            // Duration 4 it blinks once under 1 s remains.
            if (Duration > 1 && icon && timer < Time.time + Duration / 4)
                icon.StartBlinking();
            yield return null;
        }
        controller.RemoveBuff(Id);
    }
}
