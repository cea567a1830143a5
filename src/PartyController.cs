using System;
using System.Collections;
using System.Collections.Generic;
using Synergies;
using UnityEngine;

/// <summary>
/// Spawns the campaign party for a fight from PartyData: the king at the formation's centre, which
/// then carries the formation with it, and one frame later each hero at its slot's follow point.
/// Duels spawn their units through DuelSpawner instead.
/// </summary>
public class PartyController : MonoBehaviour
{
    private const int KingPosition = 4;

    public static PartyController Instance;

    [SerializeField] private PartyFormation formation;

    /// <summary>
    /// (slot, hero data, combat unit) for every hero in the party; the unit reads as null once dead.
    /// The king is not listed.
    /// </summary>
    public List<(int, HeroDataRework, EntityController)> PartyPairingList = new List<(int, HeroDataRework, EntityController)>();

    public event Action<EntityController> OnHeroSpawn;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private IEnumerator Start()
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            yield break;
        }

        var king = PartyData.Instance.GetHeroInPosition(KingPosition);
        if (king)
        {
            var kingEntity = SpawnUnit(king, KingPosition, formation ? formation.transform.position : transform.position);
            if (formation)
            {
                // The follow points move and turn with the king.
                formation.transform.SetParent(kingEntity.transform, true);
            }
        }

        // Listeners on the king subscribe in their Start, before the heroes arrive.
        yield return null;

        for (int i = 0; i < KingPosition; i++)
        {
            var hero = PartyData.Instance.GetHeroInPosition(i);
            if (!hero)
            {
                continue;
            }

            var followPoint = GetFollowPoint(i);
            var entity = SpawnUnit(hero, i, followPoint ? followPoint.position : transform.position);
            var follower = entity.GetComponentInChildren<PointFollowerMovement>(true);
            if (follower)
            {
                follower.SetTarget(followPoint);
            }

            PartyPairingList.Add((i, hero, entity));
            OnHeroSpawn?.Invoke(entity);
        }
    }

    public Transform GetFollowPoint(int position)
    {
        if (!formation || position < 0 || position >= formation.Formation.Length)
        {
            return null;
        }

        return formation.Formation[position];
    }

    /// <summary>
    /// The unit gets the hero data's tags and a copy of its attributes (level, items, party stats),
    /// and each equipped item's skill. It is activated last, for prefabs saved inactive.
    /// </summary>
    private EntityController SpawnUnit(HeroDataRework heroData, int position, Vector3 spawnPosition)
    {
        Health health = Instantiate(heroData.HeroPrefab, spawnPosition, Quaternion.identity);
        health.IsHero = true;

        var entity = health.GetComponent<EntityController>();
        entity.SetTeam(Teams.Party);
        entity.DefinePartyDataPosition(position);
        var dataEntity = heroData.GetComponent<EntityController>();
        if (dataEntity)
        {
            entity.Tags = new List<string>(dataEntity.Tags);
        }

        if (!health.TryGetComponent(out HeroDataRef heroRef))
        {
            heroRef = health.gameObject.AddComponent<HeroDataRef>();
        }
        heroRef.HeroData = heroData;
        heroRef.CanSaveData = true;

        var dataAttributes = heroData.GetComponent<AttributeController>();
        if (dataAttributes && health.TryGetComponent(out AttributeController attributes))
        {
            attributes.CloneAttributes(dataAttributes);
        }

        foreach (var item in heroData.GetItems())
        {
            var skill = item ? item.GetSkill() : null;
            if (skill)
            {
                Instantiate(skill, entity.transform).SetActive(true);
            }
        }

        health.gameObject.SetActive(true);

        if (SynergyManager.Instance)
        {
            SynergyManager.Instance.ReceiveSynergies(entity);
        }

        return entity;
    }
}
