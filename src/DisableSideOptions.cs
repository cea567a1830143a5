using UnityEngine;

/// <summary>
/// Blocks the side buttons whenever the side tooltip panel is hidden.
/// </summary>
public class DisableSideOptions : MonoBehaviour
{
    public GameObject disablePanel;

    void Update()
    {
        if (SideToolTipManager.Instance != null)
            disablePanel.gameObject.SetActive(!SideToolTipManager.Instance.Panel.activeSelf);
        else
            disablePanel.gameObject.SetActive(true); //if there is no panel, there's no way to enable the buttons back
    }
}
