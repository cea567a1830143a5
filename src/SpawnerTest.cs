/*
 * At scene start, forces the combat manager to build its enemy dictionary and then starts one wave
 * from spawnInfo.
 */
using UnityEngine;

public class SpawnerTest : MonoBehaviour {


    [SerializeField] private StageSpawnInfo spawnInfo;

    private CombatSpawner combatSpawner;


    void Start() {
        combatSpawner = CombatSpawner.Instance;
        CombatManager.GetInstance().ForceBuildEnemyDictionary();
        StartCoroutine(combatSpawner.StartNextWave(spawnInfo));

    }
}
