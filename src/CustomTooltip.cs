/*
 * Shows a tooltip through TooltipManager when the pointer enters, and hides it on pointer down or
 * exit. The four text fields come either from the override strings or from localization keys built
 * on baseKey. ChangeTooltip swaps the content and redraws right away if the tooltip is currently
 * showing.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomTooltip : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, ITooltipHaver
{
    [SerializeField] //The key of the tooltip. TITLE is base, SYNERGY is +1, DESC is +2 and SMALL is +3.
    string baseKey = "";

    [SerializeField] //If it isn't "", use this text instead
    string titleOverride = "";

    [SerializeField] //Idem, but for Synergy
    string synergyOverride = "";

    [SerializeField] //Idem, but for Desc
    string descriptionOverride = "";

    [SerializeField] //Idem, but for Small
    string smallOverride = "";


    /// <summary>
    /// Tracks whether this component has the tooltip shown, so ChangeTooltip knows whether to
    /// refresh it.
    /// </summary>
    bool isActive;

    public void OnPointerDown(PointerEventData eventData)
    {
        HideTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideTooltip();
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
        isActive = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Entering while dragging neither plays the sound nor shows the tooltip.
        if (eventData.dragging) return;

        AudioMenuOpener.Play(Data.SoundType.Toss);

        ShowTooltip();
    }

    public void ShowTooltip()
    {
        isActive = true;

        // With no base key, the overrides are passed as they are, including empty ones.
        if (baseKey == "")
        {
            TooltipManager.Instance.SetUp(titleOverride, synergyOverride, descriptionOverride, smallOverride);
            return;
        }

        // baseKey + 1 concatenates text, so a base key "Sword" looks up "Sword", "Sword1",
        // "Sword2" and "Sword3". A literal backslash-n in the translation becomes a real line
        // break.
        TooltipManager.Instance.SetUp(titleOverride != "" ? titleOverride : LeanLocalization.GetTranslationText(baseKey, "", titleOverride).Replace("\\n", "\n"),
        synergyOverride != "" ? synergyOverride : LeanLocalization.GetTranslationText(baseKey + 1, "", synergyOverride).Replace("\\n", "\n"),
        descriptionOverride != "" ? descriptionOverride : LeanLocalization.GetTranslationText(baseKey + 2, "", descriptionOverride).Replace("\\n", "\n"),
        smallOverride != "" ? smallOverride : LeanLocalization.GetTranslationText(baseKey + 3, "", smallOverride).Replace("\\n", "\n"));
    }

    /// <summary>
    /// Each argument left out resets its field to "", so any earlier overrides are cleared.
    /// </summary>
    public void ChangeTooltip(string baseKey = "", string titleOverride = "", string synergyOverride = "", string descriptionOverride = "", string smallOverride = "")
    {
        this.baseKey = baseKey;
        this.titleOverride = titleOverride;
        this.synergyOverride = synergyOverride;
        this.descriptionOverride = descriptionOverride;
        this.smallOverride = smallOverride;

        if (isActive)
        {
            ShowTooltip();
        }
    }
}
