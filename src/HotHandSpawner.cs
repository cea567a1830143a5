/*
 * A singleton that places one hot-hand pickup when it starts and again at every wave end. The
 * pickup goes to a corner of the spawn offset chosen at random and is launched as a stationary
 * projectile. That projectile carries hotHandEffect and targets the closest "pet"-tagged unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotHandSpawner : MonoBehaviour
{
    public static HotHandSpawner Instance;

    private void Awake()
    {
        // A second instance removes its own object, so only the first keeps the wave subscription.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    [SerializeField] private DummyProjectile hotHandPrefab;
    [SerializeField] private EntityController entity;
    public HotHandEffect hotHandEffect;

    private void Start()
    {
        CombatSpawner.Instance.OnEndWave += SpawnHotHand;
        SpawnHotHand();
    }

    private void OnDisable()
    {
        // Unsubscribes so a disabled spawner is not called at the end of later waves.
        CombatSpawner.Instance.OnEndWave -= SpawnHotHand;
    }

    private void SpawnHotHand()
    {
        Vector2 spawnOffset = CombatSpawner.Instance.SpawnOffset;

        // The integer Random.Range excludes its upper bound, so this picks 0–3, one per quadrant.
        // For example, an offset of (5, 3) becomes (-5, -3) in the default case.
        switch (Random.Range(0, 4))
        {
            case 0:
                break;

            case 1:
                spawnOffset.x *= -1;
                break;

            case 2:
                spawnOffset.y *= -1;
                break;

            default:
                spawnOffset.y *= -1;
                spawnOffset.x *= -1;
                break;
        }

        DummyProjectile projectile = Instantiate(hotHandPrefab, spawnOffset, Quaternion.identity);
        projectile.gameObject.SetActive(true);

        projectile.Launch(Vector3.zero, entity, new List<EffectBase>() { hotHandEffect }, new NoMove(), new SingleTargeterTagged(TargetType.Closest, new List<string> { "pet" }));
    }
}
