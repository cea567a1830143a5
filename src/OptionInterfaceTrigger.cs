/*
 * Opens the pause screen through the PauseMenu singleton when Show is called.
 */
using UnityEngine;

public class OptionInterfaceTrigger : MonoBehaviour
{
    public void Show()
    {
        PauseMenu.Instance.StartedPauseScreen();
    }
}
