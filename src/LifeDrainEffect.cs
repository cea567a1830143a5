/*
 * Tethers the caster to one target and applies tick effects on a timer until the target goes out
 * of range or is lost. Activate runs the start effects and draws the link visual. It then starts
 * the tick coroutine, which checks the leash, fires the tick effects and waits tickRateFinal.
 * BreakLeash stops the coroutine, clears the target and ends the link. Other effects also call it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LifeDrainEffect : EffectBase
{
    [SerializeField] private float tickRateBase = 1f;
    [SerializeField] private LinkFXEffect linkFXEffect;
    [SerializeField] private float leashRange = 7f;
    [SerializeField] private List<EffectBase> startEffects = new List<EffectBase>();
    [SerializeField] private List<EffectBase> tickEffects = new List<EffectBase>();
    /// <summary>
    /// Attribute keys passed to CalculateCooldown so these stats shorten the tick interval.
    /// </summary>
    private List<string> hasteScales = new List<string>(){"cdr", "LichSuccCD"};

    private Coroutine succRef;
    private EntityController currentTarget;
    private EntityController entityController;

    private float tickRateFinal;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // A tether already in progress is never replaced; a new target is ignored until BreakLeash
        // clears the current one.
        if (currentTarget) return;
        if (!target) return;

        currentTarget = target;

        if (succRef != null)
        {
            StopCoroutine(succRef);
        }
        
        startEffects.ForEach(x => x.Activate(target, owner, activator));
        linkFXEffect.CreateLink(transform, new List<Transform>(){target.transform});
        succRef = StartCoroutine(Succ());
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        tickEffects.ForEach(x => x.LoadAttributes(attributeController));
        startEffects.ForEach(x => x.LoadAttributes(attributeController));
        tickRateFinal = attributeController.CalculateCooldown(tickRateBase, hasteScales);
    }

    /// <summary>
    /// The leash is checked before each tick, so a target already out of range never takes a tick.
    /// </summary>
    private IEnumerator Succ()
    {
        do
        {
            if (CheckLeashBreak()) break;
            tickEffects.ForEach(x => x.Activate(currentTarget, entityController, gameObject));
            yield return new WaitForSeconds(tickRateFinal);
        }
        while (true);
        
        BreakLeash();
    }

    private bool CheckLeashBreak()
    {
        if (!currentTarget || !entityController) return true;

        Vector3 targetPosition = currentTarget.transform.position;
        Vector3 originPosition = entityController.transform.position;

        // Vector2 conversion drops z, so only the planar distance counts against leashRange, 7 by
        // default.
        return Vector2.Distance(targetPosition, originPosition) > leashRange;
    }

    public void BreakLeash()
    {
        if (succRef != null)
        {
            StopCoroutine(succRef);
        }

        currentTarget = null;
        linkFXEffect.EndLink();
    }
}
