/*
 * Shows or hides one assigned panel through Open and Close.
 */
using UnityEngine;

public class OverlayPanelController : MonoBehaviour
{
    [SerializeField] private GameObject panel;

    public void Open()
    {
        panel.SetActive(true);
    }
    public void Close()
    {
        panel.SetActive(false);
    }
}
