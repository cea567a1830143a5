/*
 * Summons summonCount units around the caster itself, one every 0.1 seconds, on a circle of radius
 * 1.25. Each summon is preceded by a spawn effect lasting 0.35 to 0.45 seconds, after which the
 * shared inokeEffect fires there. TrySkill always reports success with zero cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaberRangedSummon : BaseSkill
{
    [SerializeField]
    private FadeAndDie spawnFX = null;

    [SerializeField]
    private Color spawnFXColor;

    [SerializeField]
    private int summonCount = 3;

    [SerializeField]
    private InvokeAtTargetEffect inokeEffect = null;

    private int index = 0;

    private EntityController entityController;

    private AttributeController attributeController;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0;
        StartCoroutine(SummonRoutine());
        return true;
    }

    private IEnumerator SummonRoutine()
    {
        for (index = 0; index < summonCount; index++)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(SummonDelay(entityController));
        }
    }

    private IEnumerator SummonDelay(EntityController target)
    {
        // Read before the first yield, so it matches the loop iteration that started this
        // coroutine; index 0 of 3 gives angle 0 and an offset of (0, 1.25).
        var angle = 6.28f * (index / (float)summonCount);

        var summonPosOffset = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle));
        
        summonPosOffset *= 1.25f;

        var fx = Instantiate(spawnFX, target.transform.position + summonPosOffset, Quaternion.identity);

        fx.SetUp(spawnFXColor, false);
        fx.Activate(0.35f, 1f);

        yield return new WaitForSeconds(0.35f + (UnityEngine.Random.value * 0.1f));

        inokeEffect.SummonOffset = summonPosOffset;
        inokeEffect.LoadAttributes(attributeController);
        inokeEffect.Activate(target, entityController, gameObject);
    }
}
