/*
 * Highlights a menu button's background and label in activeColor while it is hovered or selected
 * by the EventSystem, and dims it otherwise. Pointer enter also sets this object as the event's
 * selected object, and pointer exit clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class SelectMenuButton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image      buttonBg;
    [SerializeField] private Color      activeColor;
    [SerializeField] private TMP_Text textName;

    /// <summary>
    /// Set only by Disable and checked only by the pointer handlers, so OnSelect and OnDeselect
    /// still recolor a disabled button.
    /// </summary>
    private bool disabled;

    public void Start()
    {
        SetDefault();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (disabled == true)
            return;
        
        eventData.selectedObject = gameObject;
        Active();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (disabled == true)
            return;
        
        eventData.selectedObject = null;
        SetDefault();
    }

    public void SetDefault()
    {
        // Keeps activeColor's hue at a tenth of its alpha, so an alpha of 1 becomes 0.1; the label
        // goes white.
        buttonBg.color = new Color(activeColor.r, activeColor.g, activeColor.b, activeColor.a / 10f);
        textName.color = Color.white;
    }

    public void Disable()
    {
        SetDefault();
        disabled = true;
    }

    private void Active()
    {
        buttonBg.color = activeColor;
        textName.color = activeColor;
    }

    public void OnSelect(BaseEventData eventData)
    {
        Active();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        SetDefault();
    }
}
