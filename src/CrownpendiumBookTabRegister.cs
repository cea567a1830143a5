/*
 * Switches the TabControllerFlicker fetched in Awake to a tab: to the serialized tabPosition on
 * every enable, or to any index passed to SwapTab.
 */
using UnityEngine;

public class CrownpendiumBookTabRegister : MonoBehaviour
{
    [SerializeField] private int tabPosition = -1;
    private TabControllerFlicker tabControllerFlicker;

    private void Awake()
    {
        tabControllerFlicker = gameObject.GetComponentPlugged<TabControllerFlicker>();

    }

    private void OnEnable()
    {
        tabControllerFlicker.SwapTab(tabPosition);
       
    }

    public void SwapTab(int nextTab)
    {
        tabControllerFlicker.SwapTab(nextTab);
    }
}
