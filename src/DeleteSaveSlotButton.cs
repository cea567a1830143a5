/*
 * Wires this button to ask for confirmation, using localized text, before clearing the save data
 * of slot SlotIndex through WickedSaveManager.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class DeleteSaveSlotButton : MonoBehaviour
{
    private Button deleteButton;
    public int SlotIndex;

    void Start()
    {
        deleteButton = gameObject.GetComponent<Button>();
        // Drops listeners added in the Inspector, so a click only opens the confirmation.
        deleteButton.onClick.RemoveAllListeners();
        deleteButton.onClick.AddListener(DeleteFunction);
    }

    public void DeleteFunction()
    {
        ConfirmScreenManager.instance.CallConfirmScreen(
    LeanLocalization.GetTranslationText("DeleteSaveSlot"),
    () =>
    {
        Debug.Log("Delete Slot " + SlotIndex);
        WickedSaveManager.ClearSlotData(SlotIndex);
    }, "Opt_Confirm", "Opt_Cancel");
    }
}
