/*
 * Applies root, disarm and hide buffs to the target for the set duration. When that time is up, it
 * moves the target to a random point within two units of this object, clamped to the screen. If
 * this object is destroyed first, the timer is stopped and the move happens at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChompEffect : EffectBase
{
    [SerializeField]
    private float duration = 3f;

    EntityController chompedEntity;
    Coroutine endChompRoutine;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !owner)
            return;

        BuffController buffController = target.GetComponent<BuffController>();

        buffController.ReceiveBuff(new RootBuff { Duration = duration}, owner);
        buffController.ReceiveBuff(new DisarmBuff { Duration = duration }, owner);
        buffController.ReceiveBuff(new HideBuff { Duration = duration }, owner);
        // Stored so that EndChomp knows which entity to place.
        chompedEntity = target;
        endChompRoutine = StartCoroutine(EndChompRoutine());
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }

    void EndChomp()
    {
        // Unity's boolean check treats a destroyed entity as false, so a target that no longer
        // exists is skipped.
        if (!chompedEntity)
            return;

        // The offset is a point in the unit disk scaled to radius 2, added to this object's 2D
        // position.
        chompedEntity.transform.position = CombatSpawner.Instance.ClampToScreen((Vector2)transform.position + UnityEngine.Random.insideUnitCircle * 2f);
    }

    IEnumerator EndChompRoutine()
    {
        yield return new WaitForSeconds(duration);
        EndChomp();
    }

    void OnDestroy()
    {
        if (endChompRoutine != null) 
            StopCoroutine(endChompRoutine);
        EndChomp();
    }
}
