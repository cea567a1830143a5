/*
 * Fills and shows the shared side tooltip panel when this element is pressed, using localized text
 * looked up from two keys.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class ModifierTooltip : MonoBehaviour, IPointerDownHandler
{
    public string textKey;
    public string titleKey;

    public void OnPointerDown(PointerEventData eventData)
    {
        ShowTooltip();
    }

    public void ShowTooltip()
    {
        // The panel is cleared and switched to the description view before cells are added. An
        // empty key skips its text cell or title update. The panel is shown only after the
        // synergies, level bar and tabs are set.
        SideToolTipManager.Instance.ResetText();
        SideToolTipManager.Instance.UpdateCurrentDisplay(SideToolTipManager.CurrentFocus.DESCRIPTION);
        if (!string.IsNullOrEmpty(textKey))
            SideToolTipManager.Instance.CreateTextCell(Lean.Localization.LeanLocalization.GetTranslationText(textKey));

        if (!string.IsNullOrEmpty(titleKey))
            SideToolTipManager.Instance.UpdateTitle(Lean.Localization.LeanLocalization.GetTranslationText(titleKey));
        SideToolTipManager.Instance.UpdateSinergiesDisplay(null);
        SideToolTipManager.Instance.levelBarDisplay.gameObject.SetActive(false);
        SideToolTipManager.Instance.DisableTabButtons();
        SideToolTipManager.Instance.Panel.gameObject.SetActive(true);
    }

}
