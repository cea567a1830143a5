/*
 * Gives the entity a damage budget that resets each time the component is enabled. Every incoming
 * hit subtracts its raw value, and hits that leave budget above zero are scaled by
 * damageFactorNormal. The hit that exhausts it is scaled by damageFactorFinal, cancels the toggle
 * skill and unhooks this handler. For example, with a budget of 100, a hit of 60 passes at ×1, and
 * a following hit of 50 drives the budget to -10 and becomes 12.5.
 */
using UnityEngine;

public class WKRunOnDamageBehaviour : MonoBehaviour
{
    [SerializeField] ToogleGameObjectsSkill toogleGameObjects;
    [SerializeField] float damageThreshold;
    [SerializeField] float damageFactorFinal = 0.25f;
    [SerializeField] float damageFactorNormal = 1;
    Health health;
    float damageThresholdCurrent;
    (int, System.Func<DamagePayload, DamagePayload>) triggerFunction;
    private void Awake()
    {
        triggerFunction = (1, BlockAndFlee);
        health = gameObject.GetComponentPlugged<Health>();
    }
    private void OnEnable()
    {
        damageThresholdCurrent = damageThreshold;
        health.OnBeforeDamageDealt += triggerFunction;
    }
    private void OnDisable()
    {
        health.OnBeforeDamageDealt -= triggerFunction;
    }

    DamagePayload BlockAndFlee(DamagePayload payload)
    {
        damageThresholdCurrent -= payload.Value;
        if (damageThresholdCurrent > 0)
        {
            payload.Value *= damageFactorNormal;
            return payload;
        }
        toogleGameObjects?.CancelToogle();
        health.OnBeforeDamageDealt -= triggerFunction;
        payload.Value *= damageFactorFinal;
        return payload;
    }
}
