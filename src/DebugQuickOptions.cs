/*
 * Persistent singleton holding debug shortcuts; WinDuel forces a duel win and then clears the
 * stored player runs and their victories backlog.
 */
using UnityEngine;

public class DebugQuickOptions : MonoBehaviour
{
    public static DebugQuickOptions Instance;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void WinDuel()
    {
        if (CombatSpawner.Instance == null)
        {
            Debug.LogWarning("DebugQuickOptions: CombatSpawner not found in scene.");
            return;
        }

        CombatSpawner.Instance.DuelWin();

        // Runs after DuelWin, so anything DuelWin records about runs is wiped as well.
        DuelDatabase.ClearPlayerRuns();
        DuelDatabase.storedPlayerRunsVictoriesBacklog.Clear();
    }
}
