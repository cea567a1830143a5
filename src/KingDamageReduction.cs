/*
 * Cuts incoming damage by 25% for each living hero. Awake adds a before-damage handler at priority
 * -100 that reads heroesAlive. Hero spawns and hero deaths restart a coroutine that recounts the
 * party one frame later.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class KingDamageReduction : MonoBehaviour
{
    private int heroesAlive = 0;
    private Coroutine updateRoutineRef = null;

    private void Awake()
    {
        Health health = gameObject.GetComponentPlugged<Health>();

        health.OnBeforeDamageDealt += (-100, payload =>
        {
            // For example, 2 heroes alive give a multiplier of 0.5, and 4 give 0.
            payload.Value *= (1f - 0.25f * heroesAlive);
            return payload;
        });
    }

    private void Start()
    {
        UpdateValue();
    }

    private void OnEnable()
    {
        PartyController.Instance.OnHeroSpawn += HeroSpawn;
        DeathTriggerManager.Instance.OnEntityDie += HeroDeath;
    }

    private void OnDisable()
    {
        PartyController.Instance.OnHeroSpawn -= HeroSpawn;
        DeathTriggerManager.Instance.OnEntityDie -= HeroDeath;
    }

    private void HeroSpawn(EntityController spawningEntity)
    {
        UpdateValue();
    }

    private void HeroDeath(EntityController spawningEntity)
    {
        if (!spawningEntity.IsOfTag("hero")) return;
        UpdateValue();
    }

    private void UpdateValue()
    {
        // Stopping a pending recount means several events in one frame produce a single recount.
        if (updateRoutineRef != null) StopCoroutine(updateRoutineRef);
        updateRoutineRef = StartCoroutine(UpdateRoutine());
    }

    private IEnumerator UpdateRoutine()
    {
        // Waiting one frame means the count is taken after the spawn or death has been processed.
        yield return null;
        // Counts the party pairings whose Item3 is non-null.
        heroesAlive = PartyController.Instance.PartyPairingList.Sum(x => x.Item3 != null ? 1 : 0);
    }
}
