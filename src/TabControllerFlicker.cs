/*
 * Shows one page at a time. SwapTab deactivates the page stored in currentTab, activates the
 * target and reports its index through OnTabChange. ActionL1 and ActionR1 find the first active
 * page and step left or right with wraparound, doing nothing while the audio menu is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class TabControllerFlicker : MonoBehaviour
{
    [SerializeField] private List<GameObject> pages = new();
    public System.Action<int> OnTabChange;
    private int currentTab = -1; // controla o estado atual sem usar activeInHierarchy

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void ActionL1(InputAction.CallbackContext callbackContext)
    {
        if (AudioMenuOpener.IsOpen) return;
        int nextTab = 0;
        // If no page is active, the search ends at pages.Count, so L1 goes to the last page and R1
        // wraps to page 0.
        while (nextTab < pages.Count)
        {
            if (pages[nextTab].activeInHierarchy)
                break;
            nextTab++;
        }

        nextTab--;
        if (nextTab < 0)
            nextTab = pages.Count - 1;

        SwapTab(nextTab);
    }

    private void ActionR1(InputAction.CallbackContext callbackContext)
    {
        if (AudioMenuOpener.IsOpen) return;
        int nextTab = 0;
        while (nextTab < pages.Count)
        {
            if (pages[nextTab].activeInHierarchy)
                break;
            nextTab++;
        }

        nextTab++;
        if (nextTab >= pages.Count)
            nextTab = 0;
        SwapTab(nextTab);
    }

    public void SwapTab(int nextTab)
    {
        // Evita operações desnecessárias
        if (currentTab == nextTab || nextTab == -1) return;

        // Desativa a página anterior
        if (currentTab != -1)
            pages[currentTab].SetActive(false);

        // Ativa a próxima página
        pages[nextTab].SetActive(true);

        // Atualiza estado
        currentTab = nextTab;

        // Notifica listeners
        OnTabChange?.Invoke(currentTab);
    }
}
