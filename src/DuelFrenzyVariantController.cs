/*
 * Tracks a frenzy level from 0 to 6 that rises by one when an entity tagged hero or nana dies.
 * Each such death restarts the single decay coroutine. The level starts to fall only after
 * decayDuration seconds with no such death, then drops one step every decayDelay seconds until it
 * reaches 0. Every change reaches the meter and the OnLevelChange listeners through UpdateLevel.
 */
using System.Collections;
using UnityEngine;

public class DuelFrenzyVariantController : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares this one value; Start sets it back to 0.
    /// </summary>
    public static int CurrentLevel;
    public static event System.Action<int> OnLevelChange;

    [SerializeField] private float decayDuration = 5;
    [SerializeField] private float decayDelay = 1.5f;

    [SerializeField] private FrenzyMeter frenzyMeter;

    private const int maxLevel = 6;

    private Coroutine decayerRef;

    private void Start()
    {
        CurrentLevel = 0;
        UpdateLevel();
    }

    private void UpdateLevel()
    {
        frenzyMeter.SetScore(CurrentLevel);
        OnLevelChange?.Invoke(CurrentLevel);
    }

    private void OnEnable()
    {
        DeathTriggerManager.Instance.OnEntityDie += EnemyDies;
    }

    private void OnDisable()
    {
        DeathTriggerManager.Instance.OnEntityDie -= EnemyDies;
    }

    private void EnemyDies(EntityController dyingEntity)
    {
        if (!dyingEntity.IsOfTag("hero") && !dyingEntity.IsOfTag("nana"))
            return;

        if (decayerRef != null)
            StopCoroutine(decayerRef);

        // The decay restarts even when the level is already at the cap, so deaths at the cap still
        // put off the drop.
        decayerRef = StartCoroutine(Decayer());

        // The check comes before the increment, so the level stops at maxLevel.
        if (CurrentLevel >= maxLevel)
            return;

        CurrentLevel++;
        UpdateLevel();
    }

    private IEnumerator Decayer()
    {
        yield return new WaitForSeconds(decayDuration);

        while (CurrentLevel > 0)
        {
            CurrentLevel--;
            UpdateLevel();
            yield return new WaitForSeconds(decayDelay);
        }
    }
}
