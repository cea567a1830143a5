using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One tab of <see cref="ClassicSwapSlot"/>'s stack: opens its screen on click and shows its
/// tooltip on hover.
/// </summary>
public class ClassicSwapSlotTab : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] private Image frame;
    [SerializeField] private Image icon;
    [SerializeField] private GameObject pip;

    private ClassicSwapSlot slot;

    public ClassicSwapSlot.Entry Entry { get; private set; }

    public bool AgainstPanel { get; set; }

    public RectTransform Rect => (RectTransform) transform;

    public void SetUp(ClassicSwapSlot owner, ClassicSwapSlot.Entry entry, Sprite iconSprite, Vector2 box)
    {
        slot = owner;
        Entry = entry;
        name = $"Tab {entry}";
        icon.sprite = iconSprite;

        // Each glyph's visible part is fitted into the box, whatever its own canvas size or
        // padding: scaled by the texture rect, offset so that part sits centred.
        Rect rect = iconSprite.rect;
        Rect texture = iconSprite.textureRect;
        // Fits by the trimmed texture rect, so transparent padding never shrinks the glyph.
        float fit = Mathf.Min(box.x / texture.width, box.y / texture.height);
        Vector2 pivot = iconSprite.textureRectOffset + texture.size * 0.5f;
        icon.rectTransform.sizeDelta = rect.size * fit;
        // Shifts the full sprite rect so its visible part, not the canvas centre, lands on the box
        // centre.
        icon.rectTransform.anchoredPosition = (rect.size * 0.5f - pivot) * fit;
    }

    /// <summary>Sets the frame sprite and the pip, writing only on an actual change.</summary>
    public void SetState(Sprite frameSprite, bool showPip)
    {
        if (frame.sprite != frameSprite) frame.sprite = frameSprite;
        if (pip.activeSelf != showPip) pip.SetActive(showPip);
    }

    /// <summary>
    /// Open ignores unavailable entries, so clicks on stale tabs do nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) => slot.Open(Entry);

    public void OnPointerEnter(PointerEventData eventData) => slot.ShowTabTooltip(Entry);

    public void OnPointerExit(PointerEventData eventData) => slot.HideTabTooltip();
}
