/*
 * Deity selection panel. Open loads the active deities and sets a localized title. SelectDeity
 * adds or removes indices, keeping at most TotalDeities of them. Close with confirm writes the
 * selection back to MythicData. Every deity controller is redrawn from currentSelected after each
 * change.
 */
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShrineOverlay : MonoBehaviour {
    public static ShrineOverlay Instance;

    [SerializeField] private List<DeityController> deities = new List<DeityController>();

    private List<int> currentSelected = new List<int>();

    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text title;
    [SerializeField] private Button continueButton;

    [SerializeField] private DeityIconController iconController;
    [SerializeField] private TextMeshProUGUI deityName, deityDescription;

    private void Awake() {
        Instance = this;
    }

    public void SelectDeity(int index, bool selecting) {
        // Continue becomes usable only once a swap is unlocked. Open starts it disabled until the
        // first selection change.
        continueButton.interactable = MythicData.CanSwap;

        if (!selecting) {
            currentSelected.Remove(index);
            deities.ForEach(x => x.SetState(currentSelected.Contains(x.Index)));

            return;
        }

        currentSelected.Add(index);

        // The oldest choices drop first. For example, with TotalDeities 2 and [3,5] selected,
        // picking 7 gives [3,5,7] and then [5,7].
        while (currentSelected.Count > MythicData.TotalDeities) {
            currentSelected.RemoveAt(0);
        }

        deities.ForEach(x => x.SetState(currentSelected.Contains(x.Index)));
    }

    public void Open() {
        currentSelected = new List<int>(MythicData.GetActiveDeities());
        deities.ForEach(x => x.SetState(currentSelected.Contains(x.Index)));
        continueButton.interactable = false;

        // With a swap unlocked, the title asks the player to select TotalDeities deities, using
        // the singular suffix for one. Otherwise it asks for a payment of one.
        title.text = MythicData.CanSwap
                         ? LeanLocalization.GetTranslationText("MythicTitleSelectPre") +
                           $" {MythicData.TotalDeities} " +
                           (MythicData.TotalDeities > 1
                                ? LeanLocalization.GetTranslationText("MythicTitleSelectPost")
                                : LeanLocalization.GetTranslationText("MythicTitleSelectPostSingular"))
                         : LeanLocalization.GetTranslationText("MythicTitlePayPre") + " 1 " +
                           LeanLocalization.GetTranslationText("MythicTitlePayPost");
        
        panel.SetActive(true);
    }

    public void Close(bool confirm) {
        if (confirm) {
            MythicData.SetActiveDeities(currentSelected);
        }

        panel.SetActive(false);
    }
    
    public void SetNameAndDescription(string nameKey, string descKey) {
        // Without a name text assigned, neither text is changed.
        if (!deityName) {
            return;
        }
        
        deityName.text = SideToolTipManager.ReplaceColors(nameKey);
        deityDescription.text = SideToolTipManager.ReplaceColors(descKey);
    }
}
