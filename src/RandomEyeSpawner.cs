/*
 * At the end of each wave, except at wave progress 0 or at the last position, may spawn eye
 * objects at random points in the spawn area. The points keep away from nearby units and from each
 * other. Difficulty raises both the spawn chance and the number of eyes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RandomEyeSpawner : MonoBehaviour
{
    [SerializeField] private GameObject eyePrefab;
    private List<Vector2> positions = new List<Vector2>();
    float minDist = 3;

    Vector2 boundsAux;
    void Start()
    {
        // Half-extents are read once in Start, so points are drawn within plus or minus x and y
        // around the world origin.
        boundsAux = CombatSpawner.Instance.SpawnOffset;

        CombatSpawner.Instance.OnEndWave += Aux;
    }
    void Aux()
    {
        (int pos, int end) = CombatSpawner.Instance.GetWaveProgress();

        if (pos == 0 || pos == end)
        {
            return;
        }

        // The spawn chance is 0.25 by default, 0.75 at difficulty 1 and certain at difficulty 2.
        float chance = 0.25f;

        if (DifficultyManager.Instance.GetDifficulty() == 1)
        {
            chance = 0.75f;
        }
        else if (DifficultyManager.Instance.GetDifficulty() == 2)
        {
            chance = 1f;
        }


        // A roll above the chance skips the wave; at 0.25, a roll of 0.6 spawns nothing.
        if (Random.value > chance)
        {
            return;
        }

        // Two eyes spawn, or three at difficulty 2.
        int repeat = 2;

        if (DifficultyManager.Instance.GetDifficulty() == 2)
        {
            repeat = 3;
        }


        List<EntityController> entities = new List<EntityController>();
        TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 30, out entities, 2);

        // The positions of units within radius 30 replace the points from earlier waves. Each
        // spawned eye is then added, so later eyes also keep apart.
        positions = entities.Select(x => (Vector2)x.transform.position).ToList();
        
        for (int i = 0; i < repeat; i++)
        {
            SpawnEye();
        }
    }

    void SpawnEye()
    {
        bool spawn = false;
        Vector2 pos = new Vector2();
        // Up to 50 random tries look for a point farther than minDist (3) from every listed
        // position. If all tries fail, the eye is placed at the origin.
        for (int i = 0; i < 50; i++)
        {
            pos = new Vector2(Random.Range(-boundsAux.x, boundsAux.x), Random.Range(-boundsAux.y, boundsAux.y));
            bool farFromAll = true;
            foreach (var item in positions)
            {
                if (Vector2.Distance(pos, item) <= minDist)
                {
                    farFromAll = false;
                    break;
                }
            }

            if (farFromAll)
            {
                spawn = true;
                break;
            }
        }

        if (!spawn)
        {
            pos = Vector2.zero;
        }

        positions.Add(pos);
        var obj = Instantiate(eyePrefab, pos, Quaternion.identity);
        obj.SetActive(true);
    }
}
