/*
 * Buff that, while its countdown runs, looks every 0.1 seconds for a nearby unit holding a buff
 * with the same Id and pairs with it. Activate stores the controller and starts Countdown.
 * Countdown calls KissCheck, which uses StandardCheck to find a partner. On a match it marks this
 * buff active, restarts the timer at MarriageDuration and runs the skill, effect and icon change.
 * When the timer runs out, the buff removes itself by Id.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class LoverBuff : BuffBase
{
    public float KissRange = 1.5f;
    public float MarriageDuration = 3f;
    public BaseSkill ActivationSkill;
    public float Duration;
    public Sprite ReplacementSprite;
    public bool IsActive;
    public EntityController MyEntityController;
    /// <summary>
    /// Partner of this buff. StandardCheck accepts an active buff only when its pair is the caller,
    /// so the second buff of a pair joins on its own check.
    /// </summary>
    public LoverBuff MyLoverPair;
    private float timer;
    private float blinkTime;
    /// <summary>
    /// Team is taken from the buff's owner, not the bearer; a value of 1 raises the quest event on
    /// a kiss.
    /// </summary>
    private int originalTeam = -1;
    private Coroutine activeCoroutineRef;
    private BuffIcon icon;
    private BuffController controller;
    private EffectBase kissEffect;

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        MyEntityController = buffController.GetComponent<EntityController>();
        originalTeam = owner?.OriginalTeam ?? -1;

        if (CupidUltManager.Instance)
        {
            kissEffect = CupidUltManager.Instance.KissFx;
        }

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite);
        }

        if (Duration > 0f)
        {
            activeCoroutineRef = buffController.StartCoroutine(Countdown());
        }

        return true;
    }

    public override void Stack(BuffBase newInstance)
    {
        // Once paired, reapplying the buff no longer extends the timer.
        if (IsActive)
        {
            return;
        }

        // Just refresh the timer and do nothing
        RefreshTimer(Duration);
    }

    public override void Deactivate()
    {
        if (activeCoroutineRef != null)
        {
            controller.StopCoroutine(activeCoroutineRef);
        }
    }

    private void RefreshTimer(float duration)
    {
        // Countdown re-reads timer on every loop, so changing it here lengthens or shortens the
        // running countdown. A duration of 3 makes the icon blink for the last 0.75 seconds.
        timer = Time.time + duration;
        blinkTime = duration / 4f;

        if (icon)
        {
            icon.StopBlinking();
        }
    }

    private void KissCheck()
    {
        if (IsActive)
        {
            return;
        }

        var pair = StandardCheck();

        if (pair == null)
        {
            return;
        }

        IsActive = true;
        MyLoverPair = pair;
        RefreshTimer(MarriageDuration);

        if (icon)
        {
            icon.SetUp(ReplacementSprite);
        }

        if (ActivationSkill)
        {
            ActivationSkill.TrySkill(out _);
        }

        if (kissEffect)
        {
            kissEffect.Activate(MyEntityController, null);
        }

        if (originalTeam == 1)
        {
            QuestManager.OnGeneric?.Invoke(new QuestGenericPayload { EventID = "cupidValentine" });
        }
    }

    private LoverBuff StandardCheck()
    {
        if (!TargetSelectionHelper.GetAllUnitsInRadius(controller.transform.position, KissRange, out var entityControllers))
        {
            return null;
        }

        // Remove the entry that is same as this one, as we can't target ourself
        // Afterwards, select only those that have a BuffController component
        // Return the first matching buff instance that is free or already paired with this one
        var result = entityControllers.Where(x => x != MyEntityController).Select(x => x.GetComponent<BuffController>()).Where(x => x != null).Select(x =>
        {
            // Buffs of another class become null through the as cast and are dropped by the filter
            // below.
            x.TryGetBuff(Id, out var buff);

            return buff as LoverBuff;
        }).FirstOrDefault(x => x != null && (x.IsActive == false || x.MyLoverPair == this));

        return result;
    }

    private IEnumerator Countdown()
    {
        timer = Time.time + Duration;
        blinkTime = Duration / 4f;

        // With a Duration of 5, the icon starts blinking once less than 1.25 seconds remain.
        while (Time.time < timer)
        {
            if (icon && timer < Time.time + blinkTime)
            {
                icon.StartBlinking();
            }

            KissCheck();

            yield return new WaitForSeconds(.1f);
        }

        // Reached when the timer runs out, whether it was set by the initial Duration or by a
        // kiss's MarriageDuration.
        controller.RemoveBuff(Id);
    }
}
