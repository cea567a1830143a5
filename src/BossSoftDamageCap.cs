/*
 * Times a boss from Awake until it is destroyed. When EndFightOnDeath is set, it logs and saves
 * that duration and ends the boss wave.
 */
using FM.FloatingText;
using UnityEngine;

public class BossSoftDamageCap : MonoBehaviour
{
    public bool EndFightOnDeath = true;

    private float timeStart;

    private void Awake()
    {
        timeStart = Time.time;
    }

    private void OnDestroy()
    {
        if (!EndFightOnDeath) return;

        print($"Bossfight duration: {Time.time - timeStart}");
        ProgressManager.Instance.SaveBossFightDuration(Time.time - timeStart);
        
        // Skipped when no CombatSpawner instance is set.
        CombatSpawner.Instance?.BossEndWave();
    }
}
