/*
 * Shows a tooltip for the current difficulty on hover and hides it when the pointer leaves or
 * presses. Difficulty 0, 1 and 2 map to the easy, normal and hard tooltip keys; any other value
 * shows no tooltip, but the hover sound still plays.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SetTooltipBasedOnDifficulty : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        switch (DifficultyManager.Instance.GetDifficulty())
        {
            case 0:
                TooltipManager.Instance.SetUpUsingKey("easymodefasttooltip");
                break;
            case 1:
                TooltipManager.Instance.SetUpUsingKey("normalmodefasttooltip");
                break;
            case 2:
                TooltipManager.Instance.SetUpUsingKey("hardmodefasttooltip");
                break;
        }
        AudioMenuOpener.Play(Data.SoundType.ButtonHover);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }
}
