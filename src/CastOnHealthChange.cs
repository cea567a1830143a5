/*
 * On every health change, casts castOnAbove when the health fraction is strictly above hpThreshold
 * and castOnBelowEqual when it is at or below it. A skill left unassigned is skipped.
 */
using UnityEngine;

public class CastOnHealthChange : MonoBehaviour
{
    [SerializeField]
    BaseSkill castOnAbove;
    [SerializeField]
    BaseSkill castOnBelowEqual;
    [SerializeField]
    float hpThreshold = 0.5f;

    Health health;

    private void Awake()
    {
        health = gameObject.GetComponentPlugged<Health>();
        health.OnChangedEvent += SplitDecision;
    }

    void SplitDecision(float amountChanged)
    {
        if (health.GetPercentage() > hpThreshold)
            castOnAbove?.TrySkill(out _);
        else
            castOnBelowEqual?.TrySkill(out _);
    }
}
