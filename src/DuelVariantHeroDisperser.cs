/*
 * Fetches the ally and enemy duel spawners once in Awake. While enabled, it puts a new copy of
 * variantModifier under every unit either spawner reports. SetActive(true) makes the copy active
 * even if the prefab is saved inactive.
 */
using UnityEngine;

/// <summary>
/// Watches for hero spawn and instantiates given prefab as a child
/// </summary>
public class DuelVariantHeroDisperser : MonoBehaviour
{

    [SerializeField] 
    private GameObject variantModifier;
    
    private DuelSpawner allySpawner;
    private DuelSpawner enemySpawner;
    private void Awake()
    {
        // true selects the ally spawner and false the enemy one.
        allySpawner = DuelSpawnerHub.GetDuelSpawner(true);
        enemySpawner = DuelSpawnerHub.GetDuelSpawner(false);
    }

    private void OnEnable()
    {
        allySpawner.OnUnitSpawn += HeroSpawn;
        enemySpawner.OnUnitSpawn += HeroSpawn;
    }

    private void OnDisable()
    {
        allySpawner.OnUnitSpawn -= HeroSpawn ;
        enemySpawner.OnUnitSpawn -= HeroSpawn;
    }

    private void HeroSpawn(EntityController entityController)
    {
        Instantiate(variantModifier, entityController.transform).SetActive(true);
    }
}
