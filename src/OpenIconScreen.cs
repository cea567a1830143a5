/*
 * Forwards a call to open the shared icon selection screen.
 */
using UnityEngine;

public class OpenIconScreen : MonoBehaviour
{
    public void OpenUI()
    {
        SelectIconUIController.Instance.OpenUI();
    }
}
