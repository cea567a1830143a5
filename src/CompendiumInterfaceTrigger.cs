/*
 * Forwards compendium show and hide calls to the pause menu singleton.
 */
using UnityEngine;

public class CompendiumInterfaceTrigger : MonoBehaviour
{
    public void Show()
    {
        PauseMenu.Instance.StartedCompendiumScreen();
    }

    public void Hide()
    {
        PauseMenu.Instance.ClosedCompendiumScreen();
    }
}
