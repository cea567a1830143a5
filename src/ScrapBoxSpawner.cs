/*
 * Keeps a single spawner through the static Instance. After one frame, a spawner destroys itself
 * if another has already registered or its entity's original team is not 1. The one that stays
 * detaches from its parent, spawns a crate after 1 second and spawns another each time a wave
 * ends.
 */
using System.Collections;
using UnityEngine;

    public class ScrapBoxSpawner : MonoBehaviour
    {
        [SerializeField] private EntityController scrapBoxPrefab;

        private static ScrapBoxSpawner Instance;

        private EntityController entityController;

        private void Awake()
        {
            entityController = gameObject.GetComponentPlugged<EntityController>();
        }

        private IEnumerator Start()
        {
            yield return null;

            if (Instance || entityController.OriginalTeam != 1)
            {
                Destroy(gameObject);
                yield break;
            }
            else
            {
                Instance = this;
            }
            
            // Once detached, it no longer moves with its former parent and is not destroyed along
            // with it.
            transform.SetParent(null);

            yield return new WaitForSeconds(1);

            SpawnCrate();

            CombatSpawner.Instance.OnEndWave += SpawnCrate;
        }

        private void SpawnCrate()
        {
            var offset = CombatSpawner.Instance.SpawnOffset;
            // Picks a point within plus or minus SpawnOffset around the world origin. With
            // SpawnOffset (8, 4), x falls in [-8, 8] and y in [-4, 4].
            offset = new Vector2(Random.Range(offset.x, -offset.x), Random.Range(offset.y, -offset.y));
            var boxInstance = Instantiate(scrapBoxPrefab, offset, Quaternion.identity, null);
            boxInstance.gameObject.SetActive(true);
        }
    }
