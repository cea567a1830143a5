/*
 * Drives one cell of the hero pool screen: it shows a hero's icon, border and two synergy icons,
 * and toggles whether that hero is in HeroDataManager's pool, after which HeroPoolRef refreshes
 * the shop pool. Setup fills the cell and clears the locked state, SetLocked marks it unavailable,
 * and OnEnable re-reads membership and availability so the look matches stored data. Hero info
 * goes to SideToolTipManager on hover in classic tooltip mode, on pointer release otherwise, and
 * on gamepad Submit. While selected, the cell registers InputState with InputManager for input
 * hints unless disableCursor is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroCellPool : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler, ITooltipHaver, IPointerDownHandler, IPointerUpHandler
{
    [Header("UI References")]
    [SerializeField] private Image icon;
    [SerializeField] private Image bg;
    [SerializeField] private Image selectedPointer;
    [SerializeField] private Image selectedButton;
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Sprite lockedBg;
    [SerializeField] private Color hiddenColor;
    [SerializeField] private Image synergyIcon;
    [SerializeField] private Image synergyIcon2;
    [SerializeField] private SynergyTooltip synergyTooltip;
    [SerializeField] private SynergyTooltip synergyTooltip2;
    public static HeroCellPool currentSelected;
    [Header("Settings")]
    [SerializeField] private Vector3 offset;
    /// <summary>
    /// When true, the cell never adds, removes or redraws its InputState, so no input hints appear
    /// for it.
    /// </summary>
    [SerializeField] private bool disableCursor;
    [Header("References")]
    public HeroPool HeroPoolRef;
    public HeroDataRework data;
    /// <summary>
    /// Set by SetLocked and cleared by Setup; while true, the cell cannot be toggled, shows no hero
    /// info and hides its synergy icons.
    /// </summary>
    public bool lockedHero;
    public bool selected = true;
    public ScrollRect ScrollRect;
    private ScrollRect.MovementType originalScroll;
    public InputStateBase InputState;

    /// Whether the use must select a card twice in order to swap quickview card
    public bool SelectAgainToChangeTab;

    private void Awake()
    {
        // Hints are picked from lockedHero as it stands at Awake: a locked cell offers only the
        // tooltip hint, while others also offer select. Setup and SetLocked redraw them later.
        InputState = new PointerStateBase(gameObject)
        {
            Offset = offset,
            CursorOptions = lockedHero ?
                new List<(Sprite, string)>
            {
                (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"),
            } :
                new List<(Sprite, string)>
            {
                (InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"),
                (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift")
            }
        };
    }

    private void OnEnable()
    {
        // Runs before the skin check so that selection colors and the locked look reflect
        // HeroDataManager each time the cell is shown.
        UpdateSelected();
        if (data)
        {
            UpdateSkin();
        }
        // These subscriptions are undone in OnDisable; every enabled cell listens to the same
        // Submit action, which ShowInfoWithJoystick filters by selection.
        SkinManager.OnHeroEquipSkin += UpdateSkin;
        InputManager.PlayerControls.UI.Submit.performed += ShowInfoWithJoystick;
        // Enables the UI action map so the Submit action can fire.
        InputManager.PlayerControls.UI.Enable();
    }
    private void OnDisable()
    {
        // Removes the hint state in case the cell is disabled while it is still registered.
        if (!disableCursor)
            InputManager.RemoveState(InputState);
        SkinManager.OnHeroEquipSkin -= UpdateSkin;
        InputManager.PlayerControls.UI.Submit.performed -= ShowInfoWithJoystick;
    }
    private void UpdateSkin(string heroID)
	{
		// The skin event names a hero ID; cells showing other heroes ignore it.
		if (data && data.ID == heroID)
        	UpdateSkin();
	}
    private void UpdateSkin()
    {
        icon.sprite = lockedHero ? lockedSprite : data.Sprite;
    }

    public void Setup(HeroDataRework _hero)
    {
        // data is cleared first, so a null hero leaves an empty gray cell in which only the locked
        // flag and the hints are reset.
        data = null;
        bg.color = Color.gray;

        if (_hero)
        {
            data = _hero;

            icon.sprite = _hero.Sprite;
            bg.sprite = ItemManager.Instance.RarityStringToSpriteBorder("common");

            if (selectedPointer != null)
            {
                selectedPointer.enabled = false;
            }
            selectedButton.color = hiddenColor;

            // Reads two synergies, so each hero passed here needs at least two entries in
            // HeroSynergies.
            synergyTooltip.synergy = _hero.HeroSynergies[0];
            synergyTooltip2.synergy = _hero.HeroSynergies[1];
        }

        lockedHero = false;
        if (InputState != null && !disableCursor)
            ((PointerStateBase)InputState).RedrawOptions(new List<(Sprite, string)>
            {
                (InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"),
                (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"),
            });

        if (GetComponent<UnityEngine.EventSystems.EventTrigger>())
            GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
    }

    public void SetLocked()
    {
        // SetLocked keeps data, so UpdateSynergies can still read the hero's synergies.
        icon.sprite = lockedSprite;
        bg.sprite = lockedBg;

        if (selectedPointer != null)
        {
            selectedPointer.enabled = false;
        }
        selectedButton.color = hiddenColor;

        // Setup clears lockedHero when the cell is reused.
        lockedHero = true;

        if (InputState != null && !disableCursor)
            ((PointerStateBase)InputState).RedrawOptions(new List<(Sprite, string)>
            {
                (InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift")
            });
    }

    public void Toggle()
    {
        // Should not be able to deselect
        if (selected && HeroDataManager.GetHeroPool().Count <= 12)
        {
            return;
        }

        if (lockedHero)
        { return; }

        selected = !selected;

        // Select and Deselect change HeroDataManager's pool here, so the shop pool update below
        // sees the new membership.
        if (selected)
            Select();
        else
            Deselect();

        // Update shop pool based on hero pool changes.
        HeroPoolRef.UpdateShopPool();
    }

    /// <summary>
    /// Setter for the selected state. 
    /// </summary>
    public void Select(bool isLoading = false)
    {
        selected = true;
        if (selectedPointer != null)
            selectedPointer.enabled = true;
        selectedButton.color = Color.white;
        bg.color = Color.white;
        icon.color = Color.white;
        // isLoading is true when the call only mirrors existing membership, as in UpdateSelected,
        // so the pool is left unchanged.
        if (!isLoading)
            HeroDataManager.AddHeroPool(data);
    }

    /// <summary>
    /// Setter for the selected state. 
    /// </summary>
    public void Deselect(bool isLoading = false)
    {
        selected = false;
        if (selectedPointer != null)
            selectedPointer.enabled = false;
        selectedButton.color = hiddenColor;
        bg.color = Color.gray;
        icon.color = Color.gray;
        if (!isLoading)
            HeroDataManager.RemoveHeroPool(data);

    }

    /// <summary>
    /// Grabs if being selected or not, and sets relative colors.
    /// </summary>
    private void UpdateSelected()
    {
        // safe-check
        if (!data)
            return;

        // Order matters: Select or Deselect sets the colors first, SetLocked then overrides the
        // sprites and selection color, and UpdateSynergies reads the resulting lockedHero.
        if (HeroDataManager.IsHeroInPool(data))
            Select(true);
        else
            Deselect(true);

        if (!HeroDataManager.IsHeroAvailable(data))
        {
            SetLocked();
        }

        UpdateSynergies();
    }

    private void UpdateSynergies()
    {
        // only update pool synergies, not grid icons
        if (synergyIcon)
        {
            synergyIcon.sprite = data.HeroSynergies[0].Sprite;
            synergyIcon2.sprite = data.HeroSynergies[1].Sprite;

            synergyIcon.color = data.HeroSynergies[0].Color;
            synergyIcon2.color = data.HeroSynergies[1].Color;

            // Locked heroes still get their synergy sprites and colors, but both icons are hidden.
            if (lockedHero)
            {
                synergyIcon.gameObject.SetActive(false);
                synergyIcon2.gameObject.SetActive(false);
            }
            else
            {
                synergyIcon.gameObject.SetActive(true);
                synergyIcon2.gameObject.SetActive(true);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Requires a BounceOnTrigger component on the same object.
        GetComponent<BounceOnTrigger>().AnimateBounce();

        AudioMenuOpener.Play(Data.SoundType.UI_Tick);

        // If classic tooltips are enabled...
        if (ClassicTooltips.Enabled)
            ExecuteShowInfo();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // If classic tooltips are enabled...
        if (ClassicTooltips.Enabled)
            TooltipManager.Instance?.End();
    }

    public void ShowTooltip()
    {
        if (!lockedHero)
            SideToolTipManager.Instance?.ShowShopHero(data);
    }

    public void HideTooltip()
    {
    }

    public virtual void OnSelect(BaseEventData eventData)
    {
        AudioMenuOpener.Play(Data.SoundType.UI_Tick);
        if (disableCursor)
            return;
        // Both branches register InputState; on gamepad, the canvas layout is forced up to date
        // and the scroll view's movement type is recorded first.
        if (InputManager.IsMouseActive)
        {
            InputManager.AddState(InputState);
        }
        else
        {
            Canvas.ForceUpdateCanvases();
            originalScroll = ScrollRect.movementType;
            InputManager.AddState(InputState);
        }
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        if (disableCursor)
            return;
        InputManager.RemoveState(InputState);
    }

    public void ShowInfoWithJoystick(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (!context.performed) return;
        // Every enabled cell receives Submit, so each one checks whether it is the selected
        // object.
        bool currentlySelected = EventSystem.current?.currentSelectedGameObject == gameObject;
        // If the card is not selected yet, wait for the selection to settle before showing its info
        if (!currentlySelected)
        {
            StartCoroutine(WaitAndShowInfo());
            return;
        }
        ExecuteShowInfo();
    }

    IEnumerator WaitAndShowInfo()
    {
        // Wait one frame
        yield return null;

        // If the object is still the selected object, show its info
        if (EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            ExecuteShowInfo();
        }
    }

    public void ExecuteShowInfo()
    {
        // Locked heroes hide the side panel instead of showing info; otherwise the hero is shown,
        // the Crowpendium display sprite is updated and the tooltip tab is changed, in that order.
        if(lockedHero)
        {
            SideToolTipManager.Instance.Panel.gameObject.SetActive(false);
        } else {
            AudioMenuOpener.Play(Data.SoundType.UI_Tick);
            SideToolTipManager.Instance.ShowShopHero(data);
            CrowpendiumController.instance.UpdateCurrentDisplaySprite(data.Sprite);
            SideToolTipManager.Instance.ChangeTab();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // If the tooltip mode is classic, the tooltip is shown on hover instead
        if (ClassicTooltips.Enabled)
            return;

        ExecuteShowInfo();

        // If the tooltip mode is not classic, show the tooltip when you press the button and stop hovering
    }
}
