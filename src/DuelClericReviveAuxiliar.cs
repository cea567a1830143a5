/*
 * Tracks heroes that died in the current duel so that revive effects can bring one back. A single
 * live instance serves static methods that share a static list of (team, position) pairs. Awake
 * registers the instance and empties the list, OnEnable hooks the death events of the spawners for
 * teams 1 and 2, HeroDeath adds entries, GetDeadHero takes one out and ReturnHero puts one back.
 * When combat is about to end, Clear locks the instance, and all later calls are ignored until a
 * new instance wakes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DuelClericReviveAuxiliar : MonoBehaviour
{
    public static Action OnHeroDeath;
    private static DuelClericReviveAuxiliar instance;

    private static readonly List<(int team, int position)> deadHeroes = new List<(int team, int position)>();

    private bool locked;
    private DuelSpawner playerSpawner;
    private DuelSpawner enemySpawner;

    private void Awake()
    {
        // A second copy destroys itself, so only the first instance registers handlers; the
        // instance checks in OnEnable and OnDisable keep the copy from touching the events.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        // The list is static and outlives any one instance, so it is emptied whenever a new
        // instance starts.
        deadHeroes.Clear();
        
        transform.SetParent(null);

        playerSpawner = DuelSpawnerHub.GetDuelSpawner(1);
        enemySpawner = DuelSpawnerHub.GetDuelSpawner(2);

        locked = false;
    }

    private void OnEnable() 
    {
        if (instance != this)
        {
            return;
        }
        CombatSpawner.OnBeforeCombatEnd += Clear;
        playerSpawner.OnUnitDeath += HeroDeath;
        enemySpawner.OnUnitDeath += HeroDeath;
    }

    private void OnDisable() 
    {
        if (instance != this)
        {
            return;
        }
        CombatSpawner.OnBeforeCombatEnd -= Clear;
        playerSpawner.OnUnitDeath -= HeroDeath;
        enemySpawner.OnUnitDeath -= HeroDeath;
    }

    /// <summary>
    /// Only entities tagged "hero" are recorded. They are keyed by OriginalTeam rather than by
    /// their current team.
    /// </summary>
    private void HeroDeath(Health health)
    {
        if (locked)
        {
            return;
        }
        EntityController entity = health.GetComponent<EntityController>();
        if (!entity.IsOfTag("hero"))
        {
            return;
        }
        deadHeroes.Add((entity.OriginalTeam, entity.partyDataPosition));
        OnHeroDeath?.Invoke();
    }

    /// <summary>
    /// position is both input and output: on entry it is a slot to exclude, and on success it holds
    /// the chosen dead hero's slot, which is removed from the list. Example: team 1 has dead heroes
    /// at 0 and 2, and a call with 2 returns true and sets position to 0.
    /// </summary>
    public static bool GetDeadHero(int team, ref int position)
    {
        if (instance.locked)
        {
            return false;
        }
        // A ref parameter cannot be captured by a lambda, so it is copied first.
        int auxPos = position;
        var possibleHeroes = deadHeroes.Where(x => x.team == team).Where(x => x.position != auxPos);
        if (possibleHeroes.IsEmpty())
        {
            return false;
        }
        position = possibleHeroes.Random().position;
        deadHeroes.Remove((team, position));
        return true;
    }

    public static void ReturnHero(int heroTeam, int heroPos)
    {
        if (instance.locked)
        {
            return;
        }
        deadHeroes.Add((heroTeam, heroPos));
        OnHeroDeath?.Invoke();
    }

    /// <summary>
    /// After locking, HeroDeath, GetDeadHero and ReturnHero all return early, so no deaths are
    /// recorded or handed out while combat ends.
    /// </summary>
    private void Clear(bool combatResult)
    {
        locked = true;
        deadHeroes.Clear();
    }
}
