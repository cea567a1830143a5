using UnityEngine;

/// <summary>
/// Marks the king's combat unit, reachable through Instance while it lives. The king's death loses
/// the fight.
/// </summary>
public class KingController : MonoBehaviour
{
    public static KingController Instance;

    private void Awake()
    {
        Instance = this;
        if (TryGetComponent(out Health health))
        {
            health.OnDiedEvent += KingDied;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void KingDied(Health health)
    {
        if (CombatSpawner.Instance)
        {
            CombatSpawner.Instance.LoseGame();
        }
    }
}
