/*
 * Pointer side of the reroll tooltip: entering shows the reroll cost with a select sound, while
 * pressing or leaving hides it.
 */
using Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class RerollTooltipUpdate : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
    string textKey = "dicehover";
    public void OnPointerDown(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Nothing shows while the shop hotkeys option is off or while something is being dragged.
        if (!PauseGenericToogleOption.GetOption(PauseGenericToogleOption.ShopHotkeys) || eventData.dragging)
            return;
        
        TooltipManager.Instance.SetUpRerollCost(textKey, ShopData.Instance.RerollCost);
        AudioMenuOpener.Play(SoundType.Selected);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }
}
