/*
 * Switches an entity between combat and out-of-combat states. A positive Health change fires
 * enterCombatSkill and restarts a countdown, and outOfCombatSkill fires once offCombatDelay
 * seconds pass with no further positive change. With the default 3 seconds, hits at 0 and 2
 * seconds give the out-of-combat skill at 5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OutOfCombatLego : MonoBehaviour
{
    [SerializeField]
    private bool startOffCombat = false;

    [SerializeField]
    private BaseSkill enterCombatSkill = null;

    [SerializeField]
    private BaseSkill outOfCombatSkill = null;

    [SerializeField]
    private float offCombatDelay = 3;

    private Health health = null;

    private Coroutine coroutineRef;

    private void Awake()
    {
        health = gameObject.GetComponentPlugged<Health>();
    }

    private IEnumerator Start()
    {
        health.OnChangedEvent += DamageTaken;

        if (startOffCombat)
        {
            // Waits one frame before firing the skill; no countdown is started in this branch.
            yield return null;
            outOfCombatSkill.TrySkill(out _);
        }
        else
        {
            ResetTimer();
        }
    }

    private void DamageTaken(float value)
    {
        if (value <= 0)
        {
            return;
        }
        enterCombatSkill.TrySkill(out _);
        ResetTimer();
    }

    private void ResetTimer()
    {
        // Stopping the running countdown first keeps a single timer alive, so each new hit pushes
        // the out-of-combat moment back.
        if (coroutineRef is not null)
        {
            StopCoroutine(coroutineRef);
        }
        coroutineRef = StartCoroutine(Timer());
    }

    private IEnumerator Timer()
    {
        yield return new WaitForSeconds(offCombatDelay);
        outOfCombatSkill.TrySkill(out _);
    }
}
