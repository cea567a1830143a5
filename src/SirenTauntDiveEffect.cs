/*
 * Roots a target for duration and, when hasImmortality is set, also gives it a HideBuff that keeps
 * visuals and lasts immortalityExtra longer. A coroutine on this component waits out the root,
 * then hides the target's visuals and disarms it for immortalityExtra. It then plays the
 * in-splash, moves the target to the KingController instance's position and finally plays the
 * out-splash. Target, buff controller and hide buff are held in fields, so a new activation
 * replaces the previous ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SirenTauntDiveEffect : EffectBase
{
    [SerializeField]
    private float duration = 3f;

    [SerializeField]
    private float immortalityExtra = 2f;

    [SerializeField]
    private bool hasImmortality = true;

    [SerializeField]
    private BaseSkill splashFXIn;

    [SerializeField]
    private BaseSkill splashFXOut;

    private HideBuff hideBuff;

    private Coroutine activeHideCoroutine;

    private BuffController buffController;
    private EntityController entityController;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;

        // Stored so the coroutine can reach the target and its BuffController after the waits.
        entityController = target;
        buffController = target.GetComponent<BuffController>();
        buffController.ReceiveBuff(new RootBuff()
        {
            Duration = duration,
        }, owner);

        if (hasImmortality)
        {
            // The reference is kept so the coroutine can later call HideVisuals or UnhideVisuals
            // on this buff.
            buffController.ReceiveBuff(hideBuff = new HideBuff()
            {
                Duration = duration + this.immortalityExtra,
                HideVisualsFlag = false,
            }, owner);
        }

        activeHideCoroutine = StartCoroutine(ActivateHide());
    }

    private IEnumerator ActivateHide()
    {   
        // On its first synchronous run the field still holds the previous dive's handle, which is
        // stopped, and UnhideVisuals is called on the stored hideBuff.
        if (activeHideCoroutine != null)
        {
            StopCoroutine(activeHideCoroutine);

            if (hasImmortality)
                hideBuff?.UnhideVisuals();
        }

        yield return new WaitForSeconds(duration);

        // Without immortality the sequence ends when the root ends.
        if (!hasImmortality)
            yield break;

        hideBuff?.HideVisuals();
        buffController.ReceiveBuff(new DisarmBuff()
        {
            Duration = this.immortalityExtra
        }, entityController);

        splashFXIn?.TrySkill(out _);

        if (KingController.Instance)
            entityController.transform.position = KingController.Instance.transform.position;

        // Timeline with duration 3 and extra 2: root from 0 to 3 s, hide buff from 0 to 5 s,
        // hidden visuals and disarm from 3 to 5 s, out-splash at 5 s.
        yield return new WaitForSeconds(this.immortalityExtra);

        splashFXOut?.TrySkill(out _);
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
