/*
 * A singleton that spawns a tori as its own child after initialDelay, and again respawnTimer
 * seconds after each accepted TriggerRespawn. It tries up to ten positions. Each try uses a random
 * non-boss unit's position clamped to the bounds, or a random point in the bounds once no units
 * remain. A position within 2 of any banned point is rejected, and when all tries fail the tori
 * appears at the origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToriSpawner : MonoBehaviour
{

    [SerializeField] private float initialDelay = 2;
    [SerializeField] private float respawnTimer = 10;
    [SerializeField] private GameObject toriPrefab;

    public static ToriSpawner Instance;
    /// <summary>
    /// Blocks a second respawn timer while one is pending; SpawnTori clears it.
    /// </summary>
    private bool spawningTori;
    private Vector2 boundsAux;
    private EntityController entity;
    private System.Collections.Generic.List<Vector2> banedPositions = new List<Vector2>
    {
        new Vector2(6.5f, 3f),
        new Vector2(6.5f, -3f),
        new Vector2(-6.5f, 3f),
        new Vector2(-6.5f, -3f),
        new Vector2(0f, -3f)
    };


    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        entity = gameObject.GetComponentPlugged<EntityController>();
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(initialDelay);
        // Pads the bounds by half a unit: an offset of (6, 4) gives ±6.5 by ±4.5.
        boundsAux = CombatSpawner.Instance.SpawnOffset + new Vector2(0.5f, 0.5f);
        SpawnTori();
    }

    private void SpawnTori()
    {
        TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 30, out List<EntityController> units, entity.Team);

        bool found = false;
        Vector2 pos = default;
        for (int i = 0; i < 10; i++)
        {
            // Once the removals below empty the list, the remaining tries fall back to random
            // points.
            if (units.IsEmpty())
            {
                pos = new Vector2(Random.Range(-boundsAux.x, boundsAux.x), Random.Range(-boundsAux.y, boundsAux.y));
            }
            else
            {
                EntityController enemy = units.Random();
                // Removing each picked unit makes every try use a different unit. A boss still
                // uses up one of the ten tries.
                units.Remove(enemy);

                if (enemy.IsOfTag("boss")) continue;

                pos = enemy.transform.position;
                pos.x = Mathf.Clamp(pos.x, -boundsAux.x, boundsAux.x);
                pos.y = Mathf.Clamp(pos.y, -boundsAux.y, boundsAux.y);
            }

            bool valid = true;
            foreach (var baned in banedPositions)
            {
                // Example: (5.5, 2) is about 1.41 from (6.5, 3), so it is rejected.
                if (Vector2.Distance(pos, baned) <= 2) //tooclose
                {
                    valid = false;
                    break;
                }
            }

            if (valid)
            {
                found = true;
                break;
            }
        }

        if (!found)
        {
            // The origin is 3 from the nearest banned point, (0, -3), so this fallback never falls
            // inside a banned radius.
            pos = Vector2.zero;
        }

        // Cleared before spawning so the next TriggerRespawn can start a new timer.
        spawningTori = false;
        Instantiate(toriPrefab, pos, Quaternion.identity, transform).gameObject.SetActive(true);
    }

    public void TriggerRespawn()
    {
        if (spawningTori) return;

        spawningTori = true;
        StartCoroutine(RespawnTimer());
    }

    private IEnumerator RespawnTimer()
    {
        yield return new WaitForSeconds(respawnTimer);
        SpawnTori();
    }
}
