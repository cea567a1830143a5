/*
 * Skill wrapper that reports cooldown 0 and returns forceReturn immediately, then fires the
 * wrapped skill after a delay. The delay is scaled by attributes when scales has entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelayedActivationSkill : BaseSkill
{
    [SerializeField] BaseSkill skill;
    [SerializeField] float delay = 0.2f;
    [SerializeField] bool forceReturn;

    [SerializeField] List<string> scales = new List<string>();

    AttributeController attributeController;

    void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0;
        // The wrapped skill's own result and cooldown are discarded, so callers only ever see
        // forceReturn.
        StartCoroutine(DelayRoutine());

        return forceReturn;
    }

    IEnumerator DelayRoutine()
    {
        // With no scales the raw delay is used; otherwise AttributeController.CalculateCooldown
        // adjusts it using those attribute names.
        float finalDelay = scales.IsEmpty() ? delay : attributeController.CalculateCooldown(new AttributeValue(delay), scales);
        yield return new WaitForSeconds(finalDelay);

        skill.TrySkill(out float _);
    }
}
