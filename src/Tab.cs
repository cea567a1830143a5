/*
 * Keeps one tab active at a time: enabling a tab disables the one stored in the static currentTab
 * and replaces it.
 */
using UnityEngine;

public class Tab : MonoBehaviour
{
    public static Tab currentTab;

    void OnEnable()
    {
        if (currentTab == null) {
            currentTab = this;
        }
        else if (currentTab != this) {
            currentTab.gameObject.SetActive(false);
            currentTab = this;
        }
    }


    public void OpenTab()
    {
        gameObject.SetActive(true);
    }
}
