using System.Collections;
using UnityEngine;

/// <summary>
/// An egg dropped by the owl: after hatchDelay it hatches chickCount chicks around itself, on the
/// owner's team, and disappears.
/// </summary>
public class EggController : MonoBehaviour
{
    [SerializeField] private EntityController chickPrefab;
    [SerializeField] private EntityController owner;
    [SerializeField] private int chickCount = 2;
    [SerializeField] private float hatchDelay = 3f;
    [SerializeField] private float spawnRadius = 0.75f;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(hatchDelay);

        for (var i = 0; i < chickCount; i++)
        {
            var position = (Vector2)transform.position + Random.insideUnitCircle * spawnRadius;
            var chick = Instantiate(chickPrefab, position, Quaternion.identity);
            chick.gameObject.SetActive(true);

            if (owner)
            {
                chick.LinkTeam(owner);
            }
        }

        Destroy(gameObject);
    }
}
