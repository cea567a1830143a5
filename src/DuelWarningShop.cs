/*
 * Sets the warning dialog for leaving the duel shop. The red button resets the duel run before
 * running the inspector actions, and the grey button runs them without the reset.
 */
using UnityEngine;
using UnityEngine.Events;

public class DuelWarningShop : MonoBehaviour
{
    [SerializeField] private UnityEvent actions = new();

    public void Activate()
    {
        WarningManager.SetMessage("LoopWarningDuelQuitShop");
        WarningManager.SetButtonCustom(() => {
            DuelProgressManager.ResetRun(true);
            actions.Invoke();
        }, "button_duelResetRun", ButtonColor.Red);
        WarningManager.SetButtonCustom(() => { actions.Invoke(); }, "button_genericQuit", ButtonColor.Grey);
    }
}
