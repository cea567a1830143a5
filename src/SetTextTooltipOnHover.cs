/*
 * Writes the localized tooltip text into displayText when the pointer enters or the EventSystem
 * selects this object. Literal backslash-n sequences in the translation become real line breaks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Lean.Localization;

public class SetTextTooltipOnHover : MonoBehaviour, IPointerEnterHandler, ISelectHandler
{
    [SerializeField] TMP_Text displayText;
    [SerializeField] TranslatedTooltip tooltip;

    public void OnPointerEnter(PointerEventData eventData)
    {
        displayText.text = LeanLocalization.GetTranslationText(tooltip.textKey, "", "", true).Replace(@"\n", "\n");
    }

    public void OnSelect(BaseEventData eventData)
    {
        displayText.text = LeanLocalization.GetTranslationText(tooltip.textKey, "", "", true).Replace(@"\n", "\n");
    }
}
