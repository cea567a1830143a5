/*
 * Sets the shared warning dialog to confirm quitting combat, with a red quit button that runs the
 * inspector actions and a grey cancel button.
 */
using UnityEngine;
using UnityEngine.Events;

public class DuelWarningCombat : MonoBehaviour
{
    [SerializeField] private UnityEvent actions = new();

    public void Activate()
    {
        WarningManager.SetMessage("LoopWarningDuelQuitCombat");
        WarningManager.SetButtonCustom(() => { actions.Invoke(); }, "button_genericQuit", ButtonColor.Red);
        WarningManager.SetButtonCancel(ButtonColor.Grey);
    }
}
