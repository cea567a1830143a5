using UnityEngine;

public class DuelModeSetter : MonoBehaviour
{
    [SerializeField] private bool activateOnStart;
    [SerializeField] private bool stateToSet;

    private void Start()
    {
        if (activateOnStart)
            Activate();
    }

    /// <summary>
    /// Only raises OnGameModeChange when the mode differs; the mode is not set here.
    /// </summary>
    public void Activate()
    {
        DuelProgressManager.SetGameMode(stateToSet);
    }
}
