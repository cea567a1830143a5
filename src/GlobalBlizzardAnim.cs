/*
 * After a delay, drops sprite projectiles onto grid points inside a diamond-shaped area around
 * this object, skipping points within bonfireRadius of the lit bonfire. Each projectile tweens
 * down over impactDelay and, on arrival, spawns rock VFX and is destroyed. Start waits timer
 * seconds and then calls Fire. Fire builds the candidate points, and SpawnProjectiles releases
 * them in timed clusters. OnDestroy kills the tweens of projectiles still falling.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GlobalBlizzardAnim : MonoBehaviour, IDelayedActivation {
    [SerializeField] private float impactDelay = .5f;
    [SerializeField] private float timer;
    [SerializeField] private float totalTime = 1f;

    [SerializeField] private float fireDist = .5f;

    [SerializeField] private float projectileDensity = 1f;
    [SerializeField] private SpriteRenderer barragePrefab;
    [SerializeField] private Sprite[] projectileSprites;
    [SerializeField] private Vector2 spawnOffset = new Vector2(0, 8f);

    [SerializeField] private GameObject rocksVFX;

    private List<(Sequence, SpriteRenderer)> sequences = new List<(Sequence, SpriteRenderer)>();
    private List<SpriteRenderer> fallingRenderers = new List<SpriteRenderer>();

    private float screenX = 19.5f;
    private float screenY = 10.5f;
    private int barrageClusters = 4;
    private float bonfireRadius = 2f;

    private System.Collections.IEnumerator Start() {

        yield return new WaitForSeconds(timer);

        Fire();
    }

    public void SetTimer(float newDelay) {
        // Fires early by the fall time so that impacts land at the requested delay. For example, 3
        // - 0.5 gives a fire time of 2.5 s and impacts at 3 s. Start reads timer when it builds
        // its wait, so this must be called before Start runs.
        timer = newDelay - impactDelay;
    }

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, new Vector3(screenX, screenY));
        Gizmos.DrawWireSphere(transform.position, bonfireRadius);
    }

    private void OnDestroy() {
        fallingRenderers.ForEach(x => {
            if (x) {
                x.transform.DOKill();
            }
        });

        sequences.ForEach(x => {
            if (x.Item2 != null) {
                x.Item1.Kill();
                Destroy(x.Item2.gameObject);
            }
        });
    }

    private void Fire() {
        var bonfire = BonfireManager.Instance?.GetLitBonfire();
        var bonfirePos = bonfire.transform.position;
        
        List<Vector2> spawns = new List<Vector2>();

        // The inner range narrows by |x|, which gives a diamond. At x = 0, y runs from -10.5 to
        // 10.5. At |x| = 10.5 only y = 0 remains. For |x| above screenY there are no points at
        // all.
        for (float x = -screenX; x <= screenX; x += fireDist) {
            for (float y = -screenY + Mathf.Abs(x); y <= screenY - Mathf.Abs(x); y += fireDist) {
                // Points near the bonfire position are excluded, so no projectile is spawned
                // there.
                if (Vector3.Distance(bonfirePos, new Vector2(x, y)) > bonfireRadius) {
                    spawns.Add(new Vector2(x, y));
                }
            }
        }

        if (spawns.Count == 0) {
            return;
        }

        // The density scales the point count, with a floor of one. For example, 200 points at
        // density 0.5 gives 100 projectiles.
        int spawnAmount = Mathf.Max(1, (int)(spawns.Count * projectileDensity));

        StartCoroutine(SpawnProjectiles(spawns, spawnAmount));
    }

    private System.Collections.IEnumerator SpawnProjectiles(List<Vector2> spawnPoints, int spawnAmount) {
        // For example, 100 projectiles over 4 clusters gives 25 per cluster. The loop keeps going
        // past the fourth cluster if any remainder is left.
        int clusterSize = (spawnAmount / barrageClusters);
        int totalFiredCount = 0;
        while (spawnAmount > totalFiredCount && !spawnPoints.IsEmpty()) {
            for (int i = 0; i < clusterSize && !spawnPoints.IsEmpty(); i++) {
                int randomIndex = Random.Range(0, spawnPoints.Count);
                Vector2 randomPosition = spawnPoints[randomIndex] + (Vector2)transform.position;
                // Removing the chosen point means no grid point is hit twice.
                spawnPoints.RemoveAt(randomIndex);
                totalFiredCount++;
                var fallingRenderer = Instantiate(barragePrefab, randomPosition + spawnOffset, Quaternion.identity);

                fallingRenderers.Add(fallingRenderer);

                fallingRenderer.gameObject.SetActive(true);
                fallingRenderer.sprite = projectileSprites[Random.Range(0, projectileSprites.Length)];

                // The tween runs from the raised spawn point down to the target. Its completion
                // callback performs the impact.
                fallingRenderer.transform.DOMove(randomPosition, impactDelay).SetEase(Ease.Linear).onComplete += () => BreakStuff(fallingRenderer);
            }

            // The pause between clusters is totalTime divided by cluster size. For example, 1 / 25
            // gives 0.04 s.
            yield return new WaitForSeconds(totalTime / clusterSize);

        }
    }

    private void BreakStuff(SpriteRenderer instance) {
        // Dropping the instance from the list first means OnDestroy will not touch an object that
        // is already destroyed.
        fallingRenderers.Remove(instance);
        
        Instantiate(rocksVFX, instance.transform.position, rocksVFX.transform.rotation).SetActive(true);

        Destroy(instance.gameObject);
    }
}
