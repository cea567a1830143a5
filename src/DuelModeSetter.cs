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
    /// Only raises OnGameModeChange when the mode differs; WickedSaveManager then swaps the mode.
    /// </summary>
    public void Activate()
    {
        DuelProgressManager.SetGameMode(stateToSet);
    }
}
