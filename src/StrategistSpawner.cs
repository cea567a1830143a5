/*
 * A singleton that keeps a chain of capture circles going. Each circle is placed at a random
 * mirrored corner of the spawn offset and given this spawner's Effects. Each capture starts the
 * aura, waits 8 s, stops the aura and places the next circle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrategistSpawner : MonoBehaviour
{
    [SerializeField] private StrategistCapture StrategistPrefab;
    [SerializeField] private EntityController entity;
    [SerializeField] AuraEmitter auraEmitter;

    public List<EffectBase> Effects = new List<EffectBase>();

    public static StrategistSpawner Instance;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        SpawnStrategist();
    }

    private void SpawnStrategist()
    {
        Vector2 spawnOffset = CombatSpawner.Instance.SpawnOffset;

        // Random.Range picks 0–3, so each of the four quadrants is equally likely.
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

        var capture = Instantiate(StrategistPrefab, spawnOffset, Quaternion.identity);
        // Assigns the same list object, so later edits to this list reach every circle spawned.
        capture.Effects = Effects;
        // The capture callback keeps the chain going.
        capture.OnCapture += SpawnNext;
        capture.gameObject.SetActive(true);
    }

    private void SpawnNext()
    {
        auraEmitter.StartAura();
        StartCoroutine(SpawnDelay());
    }

    private IEnumerator SpawnDelay()
    {
        // The aura stays on during this 8 s gap between circles.
        yield return new WaitForSeconds(8);
        auraEmitter.StopAura();
        SpawnStrategist();
    }
}
