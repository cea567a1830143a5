/*
 * Registers itself as the static instance. Outside tutorial and boss combats, and with autoDeploy
 * on, it hooks wave ends one frame after Start and spawns the goblin at the origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XmasGoblinSpawner : MonoBehaviour
{
    public static XmasGoblinSpawner Instance;

    [SerializeField]
    private EntityController xmasGoblin;
    [SerializeField]
    private bool autoDeploy = true;

    private void Awake()
    {
        Instance = this;
    }

    private IEnumerator Start()
    {
        if (WickedSaveManager.CurrentGameMode == "Tutorial")
            yield break;

        if (!autoDeploy)
            yield break;

        if (CombatManager.Instance.Difficulty == CombatDifficulties.Boss)
            yield break;

        yield return null;

        CombatSpawner.Instance.OnEndWave += WaveEnd;
    }

    private void WaveEnd()
    {
        var waveProgress = CombatSpawner.Instance.GetWaveProgress();
        // Spawns only when the first progress value is one below the second, such as (3, 4); other
        // wave ends do nothing.
        if (waveProgress.Item1 + 1 != waveProgress.Item2)
            return;
        Instantiate(xmasGoblin, new Vector3(0, 0), Quaternion.identity);
    }

    /// <summary>
    /// Returns the prefab reference even when auto deployment is off.
    /// </summary>
    public static EntityController GetGoblinReference() => Instance.xmasGoblin;
}
