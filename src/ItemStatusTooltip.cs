/*
 * Shows the tooltip on hover for whichever status sprite the icon currently displays, and toggles
 * the linked item cell when pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemStatusTooltip : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
    [SerializeField]
    ItemCellPool itemCellPool;

    public Image icon;
    public List<Sprite> sprites;
    public List<string> keys;

    public void OnPointerEnter(PointerEventData eventData)
    {
        var n = 0;
        // sprites and keys are parallel lists, so keys needs an entry at every index where a
        // sprite matches. Each matching sprite triggers its own tooltip and sound.
        foreach (var sprite in sprites)
        {
            if (icon.sprite == sprite)
            {
                TooltipManager.Instance.SetUpUsingKey(keys[n]);
                AudioMenuOpener.Play(Data.SoundType.Select);
            }
            n++;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        // The null check lets exit events end quietly when no TooltipManager exists.
        TooltipManager.Instance?.End();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        itemCellPool.Toggle();
    }
}
