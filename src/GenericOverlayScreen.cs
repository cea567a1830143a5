using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows or hides a single assigned panel.
/// </summary>
public class GenericOverlayScreen : MonoBehaviour
{
    [SerializeField] private GameObject panel;

    /// <summary>
    /// Show panel
    /// </summary>
    public void Open()
    {
        panel.SetActive(true);
    }

    /// <summary>
    /// Close panel
    /// </summary>
    public void Close()
    {
        panel.SetActive(false);
    }

}
