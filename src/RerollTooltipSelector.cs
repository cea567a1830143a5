/*
 * Gives the reroll button a controller tooltip showing the reroll cost, plus a select sound. The
 * static Instance points to the last one awakened, and Button is taken from the parent at Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Data;

public class RerollTooltipSelector : MonoBehaviour, ISelectHandler, ITooltipHaver
{
    string textKey = "dicehover";
    public Button Button;

    public static RerollTooltipSelector Instance;
    
    private void Awake()
    {
        Instance = this;
        Button = transform.parent.GetComponent<Button>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        AudioMenuOpener.Play(SoundType.Selected);
    }

    public void ShowTooltip()
    {
        // Controller tooltips are placed at this object's position since there is no pointer to
        // follow.
        TooltipManager.SetControllerPosition(transform.position);
        TooltipManager.Instance.SetUpRerollCost(textKey, ShopData.Instance.RerollCost);
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
    }
}
