/*
 * Skill that summons troops on the side facing away from the king. TrySkill mirrors posSummon
 * horizontally when the king stands at positive x, then starts one delayed summon per troop
 * offset. Each summon plays an optional effect, waits one second and spawns an active copy of
 * summonPrefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KrakenTroopSummon : BaseSkill
{
    [SerializeField]
    List<Vector2> troopPositions = new List<Vector2>();
    [SerializeField]
    private Vector2 posSummon;

    [SerializeField]
    private FadeAndDie spawnEffect;

    [SerializeField]
    Color overrideColor;

    [SerializeField]
    EntityController summonPrefab;

    public override bool TrySkill(out float cooldown)
    {
        // Every path reports a cooldown of -1, whether the skill runs or not.
        cooldown = -1f;
        KingController king = KingController.Instance;

        if (!king)
        {
            return false;
        }

        Vector3 kingPos = king.transform.position;

        // Summon always on the enemy side.
        Vector2 position = posSummon;
        // Example: posSummon (5, 2) with the king at x > 0 becomes (-5, 2); only x is flipped and
        // y is kept.
        if (kingPos.x > 0)
        {
            position.x = -position.x;
        }

        // Each offset gets its own coroutine, so all troops appear together after the same delay.
        // An empty list still returns true.
        foreach (var summonPos in troopPositions)
        {
            StartCoroutine(SummonDelay(summonPos + position));
        }

        return true;
    }

    protected IEnumerator SummonDelay(Vector2 position)
    {
        // FX
        if (spawnEffect)
        {
            FadeAndDie fxInstantiated = Instantiate(spawnEffect, position, Quaternion.identity);
            fxInstantiated.SetUp(overrideColor);
            fxInstantiated.Activate(delay: 1f, dieSpeed: 1.5f);
        }

        // The one-second wait matches the effect's activation delay, so the troop appears as the
        // effect starts.
        yield return new WaitForSeconds(1f);

        Summon(position);
    }

    private void Summon(Vector2 position)
    {
        // The instance is activated explicitly, whatever active state the prefab was saved with.
        Instantiate(summonPrefab, position, Quaternion.identity).gameObject.SetActive(value: true);
    }
}
