/*
 * A UI cell that shows one hero skin in a selection list and tracks whether it looks equipped and
 * selected. Setup takes a SkinData, shows its non-shadow hero sprite on an epic border, resets the
 * cell to the dim unequipped look and the deselected look, and shows the lock icon for locked
 * skins. Equip brightens the cell and raises OnEquip; cells joined through HeroLink dim themselves
 * when another cell equips. Select and Deselect switch the pointer and button highlight, and only
 * Select raises an event.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkinCellPool : MonoBehaviour
{
    public SkinPool pool;
    public Sprite data;
    public bool selected = true;
    public bool lockedSkin;
    public SkinData SkinData;
    [SerializeField] private Image icon;
    [SerializeField] private Image bg;
    [SerializeField] private Image selectedPointer;
    [SerializeField] private Image selectedButton;
    [SerializeField] private Image lockIcon;
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Sprite lockedBg;
    [SerializeField] private Color hiddenColor;
    public event System.Action<SkinCellPool> OnEquip;
    public event System.Action<SkinCellPool> OnSelected;

    /// <summary>
    /// This cell's Unequip is added to the OnEquip of every other cell in the list, so any of them
    /// equipping dims this one. Skipping this cell keeps its own Equip from dimming it at once, and
    /// each call adds the handlers again.
    /// </summary>
    public void HeroLink(List<SkinCellPool> heroCells)
    {
        heroCells.ForEach(x =>
        {
            if (x != this)
            {
                x.OnEquip += Unequip;
            }
        });
    }
    
    public void Setup(SkinData skinData)
    {
        SkinData = skinData;
        icon.sprite = skinData.GetHeroSkin();
        bg.sprite = ItemManager.Instance.RarityStringToSpriteBorder("epic");
        // Every cell starts dimmed and deselected, so an equipped or selected look has to be
        // applied after Setup.
        Unequip(this);
        Deselect();
        // Equip also hides the lock icon, whatever the unlock state.
        lockIcon.gameObject.SetActive(!skinData.Unlocked);
    }

    /// <summary>
    /// Toggle only selects, so calling it on a selected cell raises OnSelected again.
    /// </summary>
    public void Toggle()
    {
        Select();
    }

    public void Equip()
    {
        bg.color = Color.white;
        icon.color = Color.white;
        lockIcon.gameObject.SetActive(false);
        OnEquip?.Invoke(this);
    }

    /// <summary>
    /// This overload matches Action&lt;SkinCellPool&gt; so it can be added to OnEquip, and it
    /// ignores the sender.
    /// </summary>
    public void Unequip (SkinCellPool a)
    {
        Unequip();
    }
    public void Unequip()
    {
        // The background is grey at half brightness, and the icon is also at 80% alpha.
        bg.color = new Color(.5f, .5f, .5f);
        icon.color = new Color(.5f, .5f, .5f, 0.8f);
    }
    public void Select()
    {
        selected = true;
        selectedPointer.enabled = true;
        selectedButton.color = Color.white;

        OnSelected?.Invoke(this);
    }
    public void Deselect()
    {
        selected = false;
        selectedPointer.enabled = false;
        selectedButton.color = hiddenColor;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioMenuOpener.Play(Data.SoundType.MOVEMENT_SELECTOR);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance?.End();
    }

    public void ShowTooltip()
    {
    }

    public void HideTooltip()
    {
        TooltipManager.Instance?.End();
    }
}
