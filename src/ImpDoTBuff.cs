/*
 * Stacking damage-over-time buff. Activate starts Clock on the BuffController, which ticks once
 * per second: two ticks of DamageBase, then one tick of DamageAccumulated, and then the cycle
 * repeats. Stack merges a new instance into this one. It keeps each source's largest base damage,
 * grows the accumulated damage and pushes back the end time. When the timer runs out, a final
 * burst may fire and the buff removes itself through the controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpDoTBuff : BuffBase
{
    public EntityController owner;
    public static string StaticId = "ImpBurn";
    public float DamageBase = 1;
    /// <summary>
    /// A value of -1 means unset; Activate replaces it with DamageBase.
    /// </summary>
    public float DamageAccumulated = -1;
    public float Duration = 6f;
    private float timer;
    private BuffController controller;
    private BuffIcon icon;
    private Coroutine clockCoroutine;
    /// <summary>
    /// Stays -1 unless Activate received an owner.
    /// </summary>
    private int partyPosition = -1;
    private int originalTeam = -1;
    private Health health;

    /// <summary>
    /// posAux and dmgAux are parallel lists: index i pairs a source's party position with the
    /// largest base damage that source has contributed.
    /// </summary>
    private List<int> posAux = new List<int>();
    private List<float> dmgAux = new List<float>();

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        health = buffController.GetComponent<Health>();

        if (DamageAccumulated < 0)
        {
            DamageAccumulated = DamageBase;
        }

        if (owner)
        {
            partyPosition = owner.GetPartyDataPosition();
            originalTeam = owner.OriginalTeam;
            posAux.Add(partyPosition);
            dmgAux.Add(DamageBase);
        }

        if (Duration > 0)
        {
            clockCoroutine = buffController.StartCoroutine(Clock());
        }

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite, true);
            icon.SetCounter(Mathf.FloorToInt(DamageAccumulated), true);
        }

        return true;
    }

    public override void Deactivate()
    {
        // Stops the clock if the buff is removed before it expires.
        if (clockCoroutine != null)
        {
            controller.StopCoroutine(clockCoroutine);
        }
    }

    public override void Stack(BuffBase newInstance)
    {
        // The cast assumes every instance stacked under this Id is an ImpDoTBuff.
        var buff = (ImpDoTBuff)newInstance;

        if (buff.owner)
        {
            // A new source adds its full base damage. A known source raises DamageBase only by the
            // difference: with 2 stored and 3 incoming, DamageBase grows by 1 and the entry
            // becomes 3. A lower value changes nothing.
            var index = posAux.FindIndex(x => x == buff.owner.GetPartyDataPosition());
            if (index < 0)
            {
                DamageBase += buff.DamageBase;
                posAux.Add(buff.owner.GetPartyDataPosition());
                dmgAux.Add(buff.DamageBase);
            }
            else
            {
                if (buff.DamageBase > dmgAux[index])
                {
                    DamageBase += buff.DamageBase - dmgAux[index];
                    dmgAux[index] = buff.DamageBase;
                }
            }
        }

        // Each stack resets the end time to a full Duration from now.
        timer = Duration + Time.time + 0.25f; //Delay to mask CD

        // When the incoming instance has no positive accumulated value, its DamageBase is added
        // instead.
        if (buff.DamageAccumulated > 0)
        {
            DamageAccumulated += buff.DamageAccumulated;
        }
        else
        {
            DamageAccumulated += buff.DamageBase;
        }

        if (icon)
        {
            icon.StopBlinking();
            icon.SetCounter(Mathf.FloorToInt(DamageAccumulated), true);
        }
    }

    private IEnumerator Clock()
    {
        timer = Time.time + Duration + 0.25f;
        // Blinking starts once the remaining time drops below Duration/5 + 1 seconds. With 6 s,
        // that happens when less than 2.2 s remain.
        float blinkStart = Duration / 5;

        // Traced cycle: tick 1 becomes 2 and deals base damage, tick 2 becomes 3 and deals base
        // damage, and tick 3 deals the accumulated damage and resets to 1.
        int tick = 1; 

        while (timer > Time.time)
        {
            yield return new WaitForSeconds(1f);
            if (tick == 3)
            {
                tick = 1;
                health.TakeDamage(new DamagePayload(DamageAccumulated) { OwnerPosition = partyPosition, OwnerTeam = originalTeam });
            }
            else
            {
                tick++;
                health.TakeDamage(new DamagePayload(DamageBase));
                // Progress is credited per source from dmgAux, while the health loss uses the
                // summed DamageBase.
                for (int i = 0; i < posAux.Count; i++)
                {
                    ProgressManager.Instance.DamageDeltAddValue(posAux[i], originalTeam, dmgAux[i]);
                }
                AchievementManager.OnDamageDealt?.Invoke(DamageBase);
            }

            if (icon)
            {
                if (timer < Time.time + blinkStart + 1)
                {
                    icon.StartBlinking();
                }
            }
        }

        // If the timer expires mid-cycle (tick 2 or 3), the accumulated damage is dealt once more.
        if (tick > 1)
        {
            health.TakeDamage(new DamagePayload(DamageAccumulated) { OwnerPosition = partyPosition });
        }

        // Removing the buff through the controller ends this coroutine's role. Deactivate handles
        // the case where the coroutine is still running.
        controller.RemoveBuff(Id);
    }
}
