/*
 * Spawns summonAmmount copies of summonRef, fanned evenly across summonArc degrees around the
 * direction from the owner to the target, or straight up when the target is the owner itself. Each
 * copy sits summonDistance away and can be clamped to the screen by CombatSpawner. Each copy is
 * linked to the owner's team and receives every summonEffects entry. Once all copies exist,
 * OnSummonCreation receives the whole list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DirectionalSummonEffect : EffectBase
{
    [SerializeField] EntityController summonRef;
    [SerializeField] int summonAmmount = 2;
    [SerializeField] float summonArc = 120;
    [SerializeField] float summonDistance=1.5f;
    [SerializeField] bool safePositionSummon=true;

    [SerializeField] List<EffectBase> summonEffects = new List<EffectBase>();

    public Action<List<EntityController>> OnSummonCreation;
    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !owner)
        {
            return;
        }
        // For an arc of 120 and an amount of 2, deltaArc is 60, so the first direction is rotated
        // by -(120-60)/2 = -30 degrees and the next by +30. An amount of 0 makes deltaArc
        // infinite, the loop never runs, and listeners receive an empty list.
        float deltaArc = summonArc / summonAmmount;
        Quaternion quaternion = Quaternion.AngleAxis(deltaArc, Vector3.forward);
        Vector3 originPosition = owner.transform.position;
        Vector3 inicialDirection = target == owner ? Vector3.up : target.transform.position - originPosition;
        inicialDirection = Quaternion.AngleAxis(-((summonArc-deltaArc)/2f), Vector3.forward) * inicialDirection;
        List<EntityController> summons = new List<EntityController>();
        for (int i = 0; i < summonAmmount; i++)
        {
            Ray2D ray = new Ray2D(originPosition,inicialDirection);
            Vector2 targetPoint = ray.GetPoint(summonDistance);
            if (safePositionSummon)
            {
                targetPoint = CombatSpawner.Instance.ClampToScreen(targetPoint);
            }
            // The direction advances only after this summon's point has been taken.
            inicialDirection = quaternion * inicialDirection;
            EntityController entityController = GameObject.Instantiate(summonRef, targetPoint, Quaternion.identity);
            entityController.gameObject.SetActive(true);
            entityController.LinkTeam(owner);
            foreach (EffectBase effectBase in summonEffects)
            {
                effectBase.Activate(entityController, owner, activator);
            }
            summons.Add(entityController);
        }
        OnSummonCreation?.Invoke(summons);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        foreach (EffectBase effectBase in summonEffects)
        {
            effectBase.LoadAttributes(attributeController);
        }
    }
}
