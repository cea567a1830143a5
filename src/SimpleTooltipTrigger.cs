/*
 * Shows a fixed tooltip through TooltipManager while the pointer is over the object and ends it
 * when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleTooltipTrigger : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    public string TextMain;
    [SerializeField]
    public Color Color;
    [SerializeField]
    public string TextBody;
    [SerializeField]
    public string TextFlavor;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The title is colored, the synergy line is left empty, and literal \n sequences in the
        // flavor text become line breaks. TextFlavor must not be null, since Replace is called on
        // it directly, while a null TextMain becomes an empty string.
        TooltipManager.Instance?.SetUp($"{new ColoredText(TextMain ?? "", Color)}", "", TextBody, TextFlavor.Replace("\\n", "\n"));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance?.End();
    }

    public void OnDrop(PointerEventData eventData)
    {
    }
}
