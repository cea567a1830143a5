/*
 * Casts a sudden-death skill repeatedly once a wave runs long. A wave start, or Start in duel
 * mode, restarts the timer. Outside duels, combat end cancels it. Boss fights destroy the
 * operator, and the Merciless modifier shortens all three timings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuddenDeathOperator : MonoBehaviour
{
    [SerializeField] private float suddenDeathStart = 60;
    [SerializeField] private float suddenDeathDelay = 5;
    [SerializeField] private float suddenDeathDelaySecond = 5;

    [SerializeField] private BaseSkill suddenDeathSkill;
    private Coroutine suddenDeathRoutine;

    private void Awake()
    {
        // Duels keep the default timings and skip the boss-fight check.
        if (DuelProgressManager.IsGameModeDuel)
            return;

        if (CombatManager.Instance.BossFight)
        {
            Destroy(gameObject);
            return;
        }
        if (DifficultyManager.GetModifierStatus(DifficultyModifierOptions.Merciless))
        {
            suddenDeathStart = 30;
            suddenDeathDelay = 2.5f;
            suddenDeathDelaySecond = 0.5f;
        }
    }

    private void Start()
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            Reset();
            return;
        }
        CombatSpawner.Instance.OnStartWave += Reset;
    }

    private void OnEnable()
    {
        if (DuelProgressManager.IsGameModeDuel)
            return;
        CombatSpawner.Instance.OnCombatEnd += Cancel;
    }

    private void OnDisable()
    {
        if (DuelProgressManager.IsGameModeDuel)
            return;
        CombatSpawner.Instance.OnCombatEnd -= Cancel;
    }

    private void Cancel()
    {
        if (suddenDeathRoutine != null)
            StopCoroutine(suddenDeathRoutine);
    }

    /// <summary>
    /// Stops any running countdown before starting a new one, so only one loop is ever active.
    /// Unity also calls a method with this name in the editor when the component is reset.
    /// </summary>
    private void Reset()
    {
        if (suddenDeathRoutine != null)
            StopCoroutine(suddenDeathRoutine);

        suddenDeathRoutine = StartCoroutine(SuddenDeath());
    }

    private IEnumerator SuddenDeath()
    {
        yield return new WaitForSeconds(suddenDeathStart);
        // With the defaults, the first cast comes at 60 s, followed by ten casts 5 s apart, then
        // one every 5 s until cancelled. Merciless uses 30, 2.5 and 0.5 seconds.
        for (int i = 0; i < 10; i++)
        {
            suddenDeathSkill.TrySkill(out _);
            yield return new WaitForSeconds(suddenDeathDelay);
        }
        while (true)
        {
            suddenDeathSkill.TrySkill(out _);
            yield return new WaitForSeconds(suddenDeathDelaySecond);
        }
    }
}
