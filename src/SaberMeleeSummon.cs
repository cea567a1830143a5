/*
 * Summons summonCount units, 0.1 seconds apart, each next to a unit found within radius 30 for the
 * caster's team. SummonRoutine picks the targets and starts one SummonDelay per pick. SummonDelay
 * shows a spawn effect on a circle around the target, then fires the shared inokeEffect there.
 * TrySkill always succeeds with zero cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaberMeleeSummon : BaseSkill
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
        var alreadyPicked = new List<EntityController>();

        for (index = 0; index < summonCount; index++)
        {
            yield return new WaitForSeconds(0.1f);

            if (TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 30, out var hitTargets, entityController.Team) is false)
            {
                yield break;
            }

            // Prefers units not yet picked; when that pick gives no target, it falls back to a
            // random unit already used, and stops the routine only if that also fails.
            var target = hitTargets.Where(x => !alreadyPicked.Contains(x)).Random();

            if (!target)
            {
                target = alreadyPicked.Random();
            }

            if (!target)
            {
                yield break;
            }

            alreadyPicked.Add(target);

            StartCoroutine(SummonDelay(target));
        }
    }

    private IEnumerator SummonDelay(EntityController target)
    {
        // index still holds this iteration's value because StartCoroutine runs this method up to
        // its first yield at once. With 3 summons, index 1 gives about 2.09 radians and an offset
        // near (1.08, -0.63) after the 1.25 scale.
        var angle = 6.28f * (index / (float)summonCount);

        var summonPosOffset = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle));
        
        summonPosOffset *= 1.25f;

        var fx = Instantiate(spawnFX, target.transform.position + summonPosOffset, Quaternion.identity);

        fx.SetUp(spawnFXColor, false);
        fx.Activate(0.35f, 1f);

        yield return new WaitForSeconds(0.35f + (Random.value * 0.1f));

        // All pending summons share this effect, so its offset is set right before Activate with
        // no yield in between.
        inokeEffect.SummonOffset = summonPosOffset;

        inokeEffect.LoadAttributes(attributeController);
        inokeEffect.Activate(target, entityController, gameObject);
    }
}
