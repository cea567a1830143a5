/*
 * On Start, logs a warning and resets the run's party, bag, shop and items without clearing the
 * turn or lives.
 */
using UnityEngine;

public class DuelRunReseter : MonoBehaviour
{
    private void Start()
    {
        Debug.LogWarning("SHOULD BE HERE??? DuelRunReseter RESETING RUN");
        DuelProgressManager.ResetRun();
    }

    public void DEBUGDUELLOGIN()
    {
    }
}
