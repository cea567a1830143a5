/*
 * Toggles between two CanvasGroup slots so that only one is visible, interactable and hit by
 * raycasts. Every direct child's Selectable is enabled or disabled to match its slot. Each button
 * in nextBtn flips to the other slot, and Start shows Slot1 first.
 */
using UnityEngine;
using UnityEngine.UI;

public class BagSlotSelector : MonoBehaviour
{
    public CanvasGroup Slot1;
    public CanvasGroup Slot2;
    /// <summary>
    /// Tracks which slot is showing. Any value other than Slot1 makes NextSlot switch back to
    /// Slot1.
    /// </summary>
    public CanvasGroup currentSlot;
    public System.Collections.Generic.List<Button> nextBtn;

    void Start()
    {
        currentSlot = Slot1;

        foreach (var btn in nextBtn)
        {
            btn.onClick.AddListener(NextSlot);
        }

        StartSetup();
    }

    public void NextSlot()
    {
        if (currentSlot == Slot1)
        {
            Slot1.alpha = 0;
            Slot1.interactable = false;
            Slot1.blocksRaycasts = false;
            // Each direct child must carry a Selectable component. Deeper descendants are left as
            // they are.
            foreach (Transform son in Slot1.transform)
            {
                son.GetComponent<Selectable>().interactable = false;
            }

            Slot2.alpha = 1;
            Slot2.interactable = true;
            Slot2.blocksRaycasts = true;
            foreach (Transform son in Slot2.transform)
            {
                son.GetComponent<Selectable>().interactable = true;
            }

            currentSlot = Slot2;
        }
        else
        {
            Slot2.alpha = 0;
            Slot2.interactable = false;
            Slot2.blocksRaycasts = false;
            foreach (Transform son in Slot2.transform)
            {
                son.GetComponent<Selectable>().interactable = false;
            }
            Slot1.alpha = 1;
            Slot1.interactable = true;
            Slot1.blocksRaycasts = true;
            foreach (Transform son in Slot1.transform)
            {
                son.GetComponent<Selectable>().interactable = true;
            }

            currentSlot = Slot1;
        }
    }

    /// <summary>
    /// Puts the slots in the same state that NextSlot leaves when it returns to Slot1, whatever
    /// state they were set up in within the scene.
    /// </summary>
    void StartSetup()
    {
        Slot2.alpha = 0;
        Slot2.interactable = false;
        Slot2.blocksRaycasts = false;
        foreach (Transform son in Slot2.transform)
        {
            son.GetComponent<Selectable>().interactable = false;
        }
        Slot1.alpha = 1;
        Slot1.interactable = true;
        Slot1.blocksRaycasts = true;
        foreach (Transform son in Slot1.transform)
        {
            son.GetComponent<Selectable>().interactable = true;
        }

        currentSlot = Slot1;
    }
}
