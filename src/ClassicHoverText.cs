using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// Shows a classic tooltip for this element while it is hovered.
///
/// The title is a localized key. The body joins the localized body keys and the
/// current text of the live texts, one per line, and skips the empty ones.
public class ClassicHoverText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private string titleKey;

    [SerializeField]
    private List<string> bodyKeys = new List<string>();

    [SerializeField]
    private List<TMP_Text> liveTexts = new List<TMP_Text>();

    public void OnPointerEnter(PointerEventData eventData)
    {
        // No tooltip while something is being dragged or a shop token is picked up.
        if (!ClassicTooltips.Enabled || eventData.dragging || eventData.pointerDrag || ShopTokenDisplay.currentPicked)
        {
            return;
        }

        IEnumerable<string> keyed = bodyKeys.Select(x => LeanLocalization.GetTranslationText(x));
        // The Unity null check drops texts that are unassigned or destroyed.
        IEnumerable<string> live = liveTexts.Where(x => x).Select(x => x.text);
        // Empty lines are dropped, so a missing translation or an empty live text leaves no blank
        // row.
        string body = string.Join("\n", keyed.Concat(live).Where(x => !string.IsNullOrEmpty(x)));

        TooltipManager.Instance.SetUp(LeanLocalization.GetTranslationText(titleKey), "", body, "");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Ends the tooltip even when the enter was ignored because of a drag.
        if (ClassicTooltips.Enabled)
        {
            TooltipManager.Instance.End();
        }
    }
}
