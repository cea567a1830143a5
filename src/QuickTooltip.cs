/*
 * Shows a fixed four-part tooltip through TooltipManager while the pointer hovers, and plays a
 * hover sound. The tooltip is hidden when the pointer leaves or presses.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class QuickTooltip : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
    [SerializeField] [TextArea(2,5)] private string textTitle;
    [SerializeField] [TextArea(2,5)] private string textSynergy;
    [SerializeField] [TextArea(2,5)] private string textDescription;
    [SerializeField] [TextArea(2,5)] private string textSmall;

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press hides the tooltip even while the pointer is still over the element.
        TooltipManager.Instance.End();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Entering while a drag is in progress shows nothing and plays no sound.
        if (eventData.dragging) 
        {
            return;
        }
        TooltipManager.Instance.SetUp(
            textTitle,
            textSynergy,
            textDescription,
            textSmall);
        AudioMenuOpener.Play(Data.SoundType.HOVER); 
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }
}
