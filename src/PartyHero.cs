/*
 * Drives one party slot in the shop screen. It mirrors a hero from PartyData into the cell's
 * visuals and turns clicks, gamepad selection and drag-and-drop into party changes. A dropped
 * object is routed by its component type through FilterDragInteraction to token leveling, item
 * equipping, hero swapping or buying, and DraggerContext previews the same outcome as a tooltip
 * while the drag hovers. SetHero and SetSold keep PartyData.Instance.HeroesRework, the hero's
 * TooltipAttributeOperator and the cell UI in step, and move the sell-shortcut and item-change
 * subscriptions as the hero changes. Static fields share click counting and the currently picked
 * cell across all instances, and bag overflow when receiving items is handled by coroutines
 * guarded by canReceive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Data;
using Lean.Localization;
using Synergies;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PartyHero : MonoBehaviour, ISelectHandler, IEventSystemHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IHotkeyObject, ITooltipHaver
{
    /// <summary>
    /// Slot role of this cell. In classic scenes Awake derives it from Index, and elsewhere the
    /// serialized value is kept. SetHero and SwapHero map it to a HeroesRework index (UP 0, LEFT 1,
    /// DOWN 2, RIGHT 3); KING has no entry there.
    /// </summary>
    public PartyHero.SlotPosition myPositionSlot;

    [SerializeField]
    private ShopItemCellImage cellImage;

    [SerializeField]
    private ShopHeroTier heroTier;

    [SerializeField]
    public ShopHeroItems heroItems;

    [SerializeField]
    private ParticleBoxTrigger particleTrigger;

    [SerializeField]
    public ParticleBoxControl particleBox;

    [SerializeField]
    public BounceOnTrigger animationFeedback;

    [SerializeField]
    private ParticleSystem synergyParticleEffect;

    [SerializeField]
    private GameObject consumeFx;

    /// <summary>
    /// When set, the cell refuses hero picking, dragging, swapping and selling, and SetSold leaves
    /// it untouched; tokens and items can still be dropped on it.
    /// </summary>
    public bool Locked;

    /// <summary>
    /// Position in PartyData.Instance.HeroesRework read by RefreshCell, and the key for
    /// GetPositionName; 4 is the center slot, which Awake leaves on its serialized slot role.
    /// </summary>
    public int Index;

    /// <summary>
    /// Hero shown by this cell; null means the slot is empty, and most handlers return early in
    /// that case.
    /// </summary>
    public HeroDataRework HeroDataL;

    /// <summary>
    /// Per-instance purchase callback, raised by BuyHero with the shop hero's data before the
    /// static OnAnyHeroBuy.
    /// </summary>
    public Action<HeroDataRework> OnBuyHero;

    public Image leftSinergyIcon;

    public Image rightSinergyIcon;

    public Image CanEvolveIcon;

    public bool blockOpenTooltip;

    /// <summary>
    /// Raised by FullPick once the dragger and WASD trigger are set up, just before this cell
    /// becomes currentPicked.
    /// </summary>
    public Action OnFullPick;

    /// <summary>
    /// Armed when a ShopItem or PartyItem drag hovers this occupied cell, and cleared when the 0.5
    /// s cooldown ends or the pointer leaves. While armed it also keeps a second cooldown from
    /// starting.
    /// </summary>
    private bool canOpenTooltipOnHovering;

    /// <summary>
    /// Added to InputManager while this cell is selected with a non-mouse device, and returned by
    /// GetMyState so HasPickedHero can restore it.
    /// </summary>
    private PartyHeroInputState inputState;

    /// <summary>
    /// Added only in FullPick when the last device is the mouse, and removed again in OnPointerUp.
    /// </summary>
    private PartyHeroSwapInputState inputStateMouse;

    /// <summary>
    /// Shared by every cell: the cell clicked last, and how many further clicks in a row it
    /// received, counted by LeftClick to trigger petting.
    /// </summary>
    private static PartyHero lastClickedHero;

    private static int lastClickedAmount;

    /// <summary>
    /// The cell whose hero is currently picked, shared across cells; FullPick sets it and Unpick
    /// clears it.
    /// </summary>
    public static PartyHero currentPicked;

    /// <summary>
    /// True after this cell is fully picked; Reselect clears it once the picked cell's input state
    /// has been restored.
    /// </summary>
    private bool selected;

    /// <summary>
    /// Set in OnBeginDrag for a draggable hero and cleared in OnPointerUp.
    /// </summary>
    private bool dragInput;

    public Selectable Selectable { get; set; }

    /// <summary>
    /// Creates both input states and looks up the Selectable. In a classic scene a non-center cell
    /// takes its slot from Index: 0 UP, 1 LEFT, 2 DOWN, any other value RIGHT. This matches the
    /// indexes SetHero writes back, so Index 1 ends up at HeroesRework[1].
    /// </summary>
    private void Awake()
    {
        this.inputState = new PartyHeroInputState(base.gameObject);
        this.inputStateMouse = new PartyHeroSwapInputState(base.gameObject);
        this.Selectable = base.GetComponent<Selectable>();
        if (Index != 4)
            myPositionSlot = ClassicTooltips.IsClassicScene(base.gameObject.scene) ? Index switch
            {
                0 => PartyHero.SlotPosition.UP,
                1 => PartyHero.SlotPosition.LEFT,
                2 => PartyHero.SlotPosition.DOWN,
                _ => PartyHero.SlotPosition.RIGHT,
            } : myPositionSlot;
    }

    public InputStateBase GetMyState()
    {
        return this.inputState;
    }

    /// <summary>
    /// Mirrored by OnDisable, which also removes the gamepad input state so it doesn't stay added
    /// after the cell is disabled.
    /// </summary>
    private void OnEnable()
    {
        SkinManager.OnHeroEquipSkin += this.UpdateSkin;
        ShopData.Instance.OnTokensChange += this.CanLevelUpCheck;
    }

    private void OnDisable()
    {
        SkinManager.OnHeroEquipSkin -= this.UpdateSkin;
        ShopData.Instance.OnTokensChange -= this.CanLevelUpCheck;
        this.RemoveState();
    }

    /// <summary>
    /// Shows the evolve marker only for an occupied cell below level 3 whose hero HeroFastLevelUp
    /// accepts. It runs on every token change through the OnEnable subscription, and after each
    /// SetHero.
    /// </summary>
    public void CanLevelUpCheck()
    {
        if (this.CanEvolveIcon == null)
            return;
        if (!HeroDataL || HeroDataL.Level >= 3)
        {
            CanEvolveIcon.gameObject.SetActive(false);
            return;
        }

        CanEvolveIcon.gameObject.SetActive(HeroFastLevelUp.CanFastLevelUp(HeroDataL));
    }

    /// <summary>
    /// Skin changes are broadcast for any hero; only the cell whose hero ID equals heroID redraws
    /// its image.
    /// </summary>
    private void UpdateSkin(string heroID)
    {
        if (!HeroDataL)
            return;
        if (!(HeroDataL.ID != heroID))
            this.cellImage.SetHero(HeroDataL); 
    }

    /// <summary>
    /// Fills the cell from PartyData first. For the hero with ID "king" it then waits one frame,
    /// sets its max loop level and redraws, so the tier display shows that level.
    /// </summary>
    private IEnumerator Start()
    {
        this.RefreshCell();
        if (!this.HeroDataL || !(this.HeroDataL.ID == "king"))
            yield break;

        yield return null;
        this.HeroDataL.SetMaxLoopLevel();
        this.RefreshCell();
    }

    private void FilterDragActionInputAction(InputAction.CallbackContext context)
    {
        if (ShopPartyCellOwner.Instance.ObjectToTrigger && ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<PartyItem>() && this.HeroDataL == null)
        {
            Debug.Log("SET ITEM TO HERO");
            if (this.HeroDataL == null)
                return;
            ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject.GetComponent<PartyItem>().Unpick();
            DraggerContainer.Instance.End();
            this.StartCoroutine(this.SelectRoutine(ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject));
        }
        else if (ShopPartyCellOwner.Instance.ObjectToTrigger && ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<ShopItem>() && this.HeroDataL == null)
        {
            if (this.HeroDataL == null)
                return;
            ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject.GetComponent<ShopItem>().Unpick();
            DraggerContainer.Instance.End();
        }
        else if (ShopPartyCellOwner.Instance.ObjectToTrigger && ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<ShopItem>() && ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<ShopItem>().Locked)
        {
            ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject.GetComponent<ShopItem>().Unpick();
            DraggerContainer.Instance.End();
        }
        else if (ShopPartyCellOwner.Instance.ObjectToTrigger && ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<ShopHero>() && this.HeroDataL != null)
        {
            ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject.GetComponent<ShopHero>().Unpick();
            DraggerContainer.Instance.End();
        }
        else
        {
            if (!ShopPartyCellOwner.Instance.ObjectToTrigger)
                return;
            this.FilterDragInteraction(ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject);
        }
    }

    /// <summary>
    /// Ignored while a tutorial blocks input; otherwise plays the selection sound and adds the
    /// gamepad input state, which AddState skips for the mouse.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        if (TutorialManager.Instance && !TutorialManager.canUseInputsWhileTutorial)
            return;
        
        AudioMenuOpener.Play(SoundType.toggle_etched);
        this.AddState();
    }

    private IEnumerator SelectRoutine(GameObject toSelect)
    {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(toSelect);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        this.RemoveState();
    }

    /// <summary>
    /// Input states are only added or removed for non-mouse devices; mouse picking uses
    /// inputStateMouse instead.
    /// </summary>
    private void AddState()
    {
        if (InputManager.IsLastDeviceMouse)
            return;
        
        InputManager.AddState(this.inputState);
    }

    private void RemoveState()
    {
        if (InputManager.IsLastDeviceMouse)
            return;
        
        InputManager.RemoveState(this.inputState);
    }

    public void RefreshState()
    {
        this.RemoveState();
        this.AddState();
    }

    public void ShowTooltip()
    {
        SideToolTipManager.Instance.ShowPartyHero(this);
    }

    /// <summary>
    /// Only the classic tooltip is closed here; the side tooltip opened by ShowTooltip is left
    /// open.
    /// </summary>
    public void HideTooltip()
    {
        if (!ClassicTooltips.Enabled)
            return;
        
        TooltipManager.Instance?.End();
    }

    /// <summary>
    /// An Index past the end of HeroesRework leaves the cell untouched. Otherwise the stored entry
    /// is applied, where a null entry empties the cell, and the synergy effects are spawned.
    /// </summary>
    public void RefreshCell()
    {
        if (this.Index >= PartyData.Instance.HeroesRework.Count)
            return;
        
        this.SetHero(PartyData.Instance.HeroesRework[Index]);
        this.SpawnSynergyFeedback();
    }

    /// <summary>
    /// Decides by the selected object's component, in this order. Tokens go through
    /// CanReceiveToken. A party item needs this cell occupied and either no owner hero or a
    /// different one. A shop item needs an occupied cell. Only after these checks does Locked
    /// refuse: another party cell is accepted if it isn't this one, and a shop hero is accepted on
    /// an empty cell or when CanConsumeShopHero passes.
    /// </summary>
    public bool HotkeyCanReceive(GameObject selectedObject)
    {
        ShopTokenDisplay token = selectedObject.GetComponent<ShopTokenDisplay>();
        if (token)
            return this.CanReceiveToken(token);
        
        PartyItem partyItem = selectedObject.GetComponent<PartyItem>();
        if (partyItem)
        {
            if (this.HeroDataL)
            {
                if (!partyItem.heroController)
                    return true;
                
                return partyItem.heroController.HeroDataL != this.HeroDataL;
            }
            return false;
        }
        
        if (selectedObject.GetComponent<ShopItem>())
            return (bool)this.HeroDataL;
        
        if (this.Locked)
            return false;
        
        PartyHero partyHero = selectedObject.GetComponent<PartyHero>();
        if (partyHero)
            return partyHero != this;
        
        ShopHero shopHero = selectedObject.GetComponent<ShopHero>();
        return !shopHero
            ? false
            : !HeroDataL
                ? true
                : this.CanConsumeShopHero(shopHero);
    }

    /// <summary>
    /// A null hero empties the cell through SetSold. Otherwise the hero is recorded in HeroesRework
    /// at this slot's index and moved under HeroHolder, with EnterParty called only when it arrives
    /// from elsewhere. Image, tier, items and the evolve marker are then refreshed.
    /// </summary>
    public void SetHero(HeroDataRework heroData)
    {
        if (!heroData)
        {
            this.particleBox.SetIfIsOccupied(false);
            this.SetSold();
        }
        else
        {
            if (leftSinergyIcon != null && heroData.HeroSynergies.Count > 0)
            {
                this.leftSinergyIcon.color = heroData.HeroSynergies[0].Color;
                this.rightSinergyIcon.color = heroData.HeroSynergies[1].Color;
            }
            this.particleBox.SetIfIsOccupied(true);
            SetHeroDataL(heroData);
            switch (myPositionSlot)
            {
                case PartyHero.SlotPosition.UP:
                    PartyData.Instance.HeroesRework[0] = this.HeroDataL;
                    break;
                case PartyHero.SlotPosition.DOWN:
                    PartyData.Instance.HeroesRework[2] = this.HeroDataL;
                    break;
                case PartyHero.SlotPosition.LEFT:
                    PartyData.Instance.HeroesRework[1] = this.HeroDataL;
                    break;
                case PartyHero.SlotPosition.RIGHT:
                    PartyData.Instance.HeroesRework[3] = this.HeroDataL;
                    break;
            }
            TooltipAttributeOperator tooltipOperator = HeroDataL.GetComponent<TooltipAttributeOperator>();
            tooltipOperator.SetPosition(this);
            if (heroData.transform.parent != PartyData.Instance.HeroHolder)
            {
                heroData.transform.SetParent(PartyData.Instance.HeroHolder);
                tooltipOperator.EnterParty(false);
            }
            this.RefreshImage();
            this.heroTier.SetUp(heroData.GetTotalLevel(), heroData.GetTotalMaxLevel(), heroData.TokensForNextLevel, heroData.Tokens);
            this.heroItems.SetUp(this);
            this.CanLevelUpCheck();
            if (this.animationFeedback == null)
                Debug.Log(base.gameObject.name + "missing");
            this.animationFeedback.AnimateBounce(false);
            this.CheckIfCanReceiveItems();
            // Unsubscribing before subscribing keeps a single sell handler when SetHero runs again
            // on an occupied cell.
            InputManager.PlayerControls.ShopActions.Sell.performed -= this.SellHeroShortcut;
            InputManager.PlayerControls.ShopActions.Sell.performed += this.SellHeroShortcut;
        }
    }

    /// <summary>
    /// Raised by BuyHero for each successful purchase on any cell, after the instance OnBuyHero.
    /// </summary>
    public static event Action<HeroDataRework> OnAnyHeroBuy;

    /// <summary>
    /// Detaches from the sell action and from the hero's events, because the hero object lives
    /// under HeroHolder rather than under this cell and could otherwise call back into it.
    /// </summary>
    private void OnDestroy()
    {
        InputManager.PlayerControls.ShopActions.Sell.performed -= this.SellHeroShortcut;
        if (this.HeroDataL != null)
        {
            this.HeroDataL.OnItemChange -= new System.Action<ItemData, ItemData>(this.OnItemChange);
            this.HeroDataL.OnLevelChange -= new Action<int>(this.LevelUpAux);
            this.HeroDataL.OnLoopLevelChange -= new Action<int>(this.LevelUpAux);
        }
    }

    /// <summary>
    /// Moves the OnItemChange subscription from the previous hero to the new one, so only the
    /// current hero refreshes this cell's items; passing null just unsubscribes.
    /// </summary>
    private void SetHeroDataL(HeroDataRework newHero)
    {
        if (this.HeroDataL != null)
            this.HeroDataL.OnItemChange -= new System.Action<ItemData, ItemData>(this.OnItemChange);
        this.HeroDataL = newHero;
        if (this.HeroDataL == null)
            return;
        this.HeroDataL.OnItemChange += new System.Action<ItemData, ItemData>(this.OnItemChange);
    }

    private void OnItemChange(ItemData newItem, ItemData oldItem)
    {
        // `!this` is Unity's destroyed-object check, which covers the hero raising the event after
        // this component is gone.
        if (!this || !this.heroItems)
            return;

        this.heroItems.SetUp(this);
    }

    public void RefreshImage()
    {
        if (this.HeroDataL)
        {
            this.cellImage.SetHero(this.HeroDataL);
        }
        else
        {
            this.particleBox.SetIfIsOccupied(false);
            this.SetSold();
        }
    }

    /// <summary>
    /// For each of this hero's synergies, scans every PartyHero in the scene, this one included,
    /// and spawns a copy of the particle effect tinted with that synergy's color on each cell whose
    /// hero has a synergy of the same name. A neighbor sharing two synergies therefore gets two
    /// effects, one per color.
    /// </summary>
    public void SpawnSynergyFeedback()
    {
        if (!this.synergyParticleEffect || !this.HeroDataL)
            return;

        using (List<SynergyData>.Enumerator enumerator = this.HeroDataL.HeroSynergies.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                SynergyData synergy = enumerator.Current;
                foreach (PartyHero partyHero in UnityEngine.Object.FindObjectsByType<PartyHero>(FindObjectsSortMode.None)) {
                    if (!(partyHero.HeroDataL == null) && partyHero.HeroDataL.HeroSynergies.Exists(otherSynergy => otherSynergy.Name == synergy.Name))
                    {
                        ParticleSystem.MainModule main = UnityEngine.Object.Instantiate<ParticleSystem>(this.synergyParticleEffect, partyHero.transform.position, Quaternion.identity, partyHero.transform).main;
                        main.startColor = synergy.Color;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A locked cell keeps its hero. The hero's TooltipAttributeOperator is told before HeroDataL
    /// is cleared. Icons then return to white, the tier, items and evolve marker are cleared, and
    /// the sell shortcut is dropped because there is nothing left to sell.
    /// </summary>
    public void SetSold()
    {
        if (this.Locked)
            return;
        
        if (this.HeroDataL)
            this.HeroDataL.GetComponent<TooltipAttributeOperator>().SetSold(this);
            
        this.SetHeroDataL(null);
        if (this.leftSinergyIcon != null)
        {
            this.leftSinergyIcon.color = UnityEngine.Color.white;
            this.rightSinergyIcon.color = UnityEngine.Color.white;
        }
        this.cellImage.SetSold();
        this.heroTier.Clear();
        this.heroItems.Clear();
        if (this.CanEvolveIcon != null)
            this.CanEvolveIcon.gameObject.SetActive(false);
        InputManager.PlayerControls.ShopActions.Sell.performed -= this.SellHeroShortcut;
        this.CheckIfCanReceiveItems();
        
        if (ShopSellPoint.Instance != null && ShopSellPoint.Instance.gameObject.activeSelf)
            ShopSellPoint.Instance.MoveDown();
    }

    /// <summary>
    /// Empty cells ignore presses. A right press, or the RightClick action, goes to RightClick. A
    /// press that is not left and comes from a negative pointer id is ignored, and anything else
    /// counts as a left click.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (this.HeroDataL == null)
            return;

        if (eventData.button == PointerEventData.InputButton.Right || InputManager.PlayerControls.UI.RightClick.triggered)
        {
            RightClick();
            return;
        }

        if (eventData.button != PointerEventData.InputButton.Left && eventData.pointerId < 0)
            return;

        LeftClick();
    }

    /// <summary>
    /// The first click on a cell sets the count to 0 and each further click adds 1, so the 8th
    /// click in a row reaches 7 and tries a petting RightClick. If the hero is petable that click
    /// ends there, and because RightClick resets the count, the 7th click after that pets again.
    /// Otherwise the click picks the hero.
    /// </summary>
    private void LeftClick()
    {
        if (lastClickedHero != this)
        {
            lastClickedAmount = 0;
            lastClickedHero = this;
        }
        else
        {
            lastClickedAmount++;
            if (lastClickedAmount > 6 && RightClick(true))
                return;
        }
        FullPick();
    }

    /// <summary>
    /// Every occupied cell subscribes, so these checks let only the cell that is the selected
    /// GameObject act. They also require a party hero as the WASD trigger and no auto-level
    /// tutorial. The handler ends the pick and drag before selling, clears input states, then
    /// reselects this cell.
    /// </summary>
    public void SellHeroShortcut(InputAction.CallbackContext context)
    {
        if (TutorialFlow.Instance.tutorialType == TutorialFlow.TutorialType.USE_AUTO_LEVEL || this.Locked || !ShopPartyCellOwner.Instance.ObjectToTrigger || !ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<PartyHero>() || this.HeroDataL == null || EventSystem.current.currentSelectedGameObject != base.gameObject)
            return;
        ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject.GetComponent<PartyHero>().Unpick();
        DraggerContainer.Instance.End();
        ShopSellPoint.Instance.SellHero(this);
        InputManager.Instance.ClearStates();
        EventSystem.current.SetSelectedGameObject(base.gameObject);
    }

    /// <summary>
    /// With Shift held and no petBypass, the hero is sold at once and false is returned. Otherwise
    /// a petable hero is petted, and true tells LeftClick the click was used.
    /// </summary>
    private bool RightClick(bool petBypass = false)
    {
        lastClickedAmount = 0;
        if (
            !petBypass && InputManager.PlayerControls.ShopActions.Shift.IsPressed())
        {
            ShopSellPoint.Instance.SellHero(this);
            return false;
        }
        if (this.HeroDataL.Petable)
        {
            this.PetTheDog();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The hero's OnPet runs before the cell plays its dance animation.
    /// </summary>
    public void PetTheDog()
    {
        if (!this.HeroDataL.Petable)
            return;
        Action onPet = this.HeroDataL.OnPet;
        if (onPet != null)
            onPet();
        this.cellImage.PetDance();
    }

    /// <summary>
    /// A locked cell only handles the release when it is the KING slot, whose enum value is 0. The
    /// release ends any pick, clears the sell point's drag source and lowers it, and drops the
    /// mouse swap state. dragInput is cleared after a drag, and also whenever eventData is null.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (this.Locked && this.myPositionSlot != 0)
            return;
        this.Unpick();
        if (ShopSellPoint.Instance)
        {
            ShopSellPoint.Instance.DragSellContainer = null;
            if (ShopSellPoint.Instance.gameObject.activeSelf)
                ShopSellPoint.Instance.MoveDown();
        }
        if (InputManager.IsLastDeviceMouse)
            InputManager.RemoveState(this.inputStateMouse);
        
        if (!this.dragInput && eventData != null)
            return;
        
        this.dragInput = false;
    }

    /// <summary>
    /// Gives the dragger this hero's context and makes this cell the WASD trigger; locked or empty
    /// cells are skipped.
    /// </summary>
    private void BasePick()
    {
        if (this.Locked || this.HeroDataL == null)
            return;
        DraggerContainer.Instance.SetUpContex(this.HeroDataL);
        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(base.gameObject);
    }

    /// <summary>
    /// Blocked during tutorials and for locked or empty cells, except the KING slot, which only
    /// opens the tooltip. Picking the cell that is already picked and selected goes to
    /// HasPickedHero instead of picking twice. A normal pick shows hotkey targets, sets up the
    /// dragger, fires OnFullPick and becomes currentPicked; with the mouse it also adds the swap
    /// state that OnPointerUp later removes.
    /// </summary>
    public void FullPick()
    {
        if (TutorialManager.Instance && !TutorialManager.canUseInputsWhileTutorial || (this.Locked || this.HeroDataL == null) && this.myPositionSlot != PartyHero.SlotPosition.KING) {
            return;
        }
        if (PartyHero.currentPicked == this && this.selected)
        {
            this.HasPickedHero();
        }
        else
        {
            if (this.myPositionSlot == PartyHero.SlotPosition.KING)
            {
                this.ShowTooltip();
            }
            else
            {
                this.selected = true;
                HotkeyManager.ShowHotkeyObjects(base.gameObject);
                this.BasePick();
                if (this.particleTrigger != null)
                    this.particleTrigger.TriggerApply();
                DraggerContainer.Instance.SetUpContex(this.HeroDataL);
                Action onFullPick = this.OnFullPick;
                if (onFullPick != null)
                    onFullPick();
                PartyHero.currentPicked = this;
                if (InputManager.IsLastDeviceMouse)
                    InputManager.AddState(this.inputStateMouse);
            }
        }
    }

    public void Fade()
    {
        this.cellImage.Fade();
    }

    /// <summary>
    /// Returns false when nothing is picked. Otherwise it unpicks currentPicked, clears
    /// InputManager's states, and starts Reselect on InputManager so the delayed restore runs on
    /// that object.
    /// </summary>
    public bool HasPickedHero()
    {
        if (PartyHero.currentPicked == null)
            return false;
        PartyHero pickedHero = PartyHero.currentPicked;
        PartyHero.currentPicked.Unpick();
        InputManager.Instance.ClearStates();
        InputManager.Instance.StartCoroutine(this.Reselect(pickedHero.GetMyState()));
        return true;
    }

    /// <summary>
    /// Waits three end-of-frame points before re-adding the picked cell's state, then one more
    /// before clearing this cell's selected flag.
    /// </summary>
    private IEnumerator Reselect(InputStateBase pickedState)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        InputManager.AddState(pickedState);
        yield return new WaitForEndOfFrame();
        this.selected = false;
    }

    /// <summary>
    /// Resets the shared pick state: lowers the sell point, hides hotkey targets, clears the WASD
    /// trigger and the dragger, and removes the particle highlight. currentPicked is cleared even
    /// when another cell was the picked one.
    /// </summary>
    public void Unpick()
    {
        if (ShopSellPoint.Instance && ShopSellPoint.Instance.gameObject.activeSelf)
            ShopSellPoint.Instance.MoveDown();

        HotkeyManager.HideHotkeyObjects();
        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);
        DraggerContainer.Instance.End();

        if (this.particleTrigger)
            this.particleTrigger.TriggerRemove();

        if (this.HeroDataL)
            this.cellImage.DeFade();

        PartyHero.currentPicked = null;
    }

    /// <summary>
    /// The right-button flag makes right-drops accept tokens only.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        this.FilterDragInteraction(eventData.pointerDrag, eventData.button == PointerEventData.InputButton.Right);
    }

    /// <summary>
    /// Returns true whenever a token lands on an occupied cell, even if ReceiveToken then rejects
    /// it, and that stops FilterDragInteraction. The side tooltip is redrawn when it is showing
    /// this hero.
    /// </summary>
    private bool TokenDragged(GameObject draggedPointer)
    {
        ShopTokenDisplay token = draggedPointer.GetComponent<ShopTokenDisplay>();
        if (!token || !this.HeroDataL)
            return false;
        this.animationFeedback.AnimateBounce(false);
        this.ReceiveToken(token);
        if (this.HeroDataL == SideToolTipManager.Instance.currentHero)
            SideToolTipManager.Instance.PartyHeroShowTooltip(this.HeroDataL);
        return true;
    }

    /// <summary>
    /// Ends the dragged item's own drag through OnPointerUp(null) before ReceiveItem acts on it.
    /// </summary>
    private bool ItemDragged(GameObject draggedPointer)
    {
        PartyItem partyItem = draggedPointer.GetComponent<PartyItem>();
        if (!partyItem || !this.HeroDataL)
            return false;
        partyItem.OnPointerUp(null);
        this.ReceiveItem(partyItem);
        return true;
    }

    /// <summary>
    /// Locked shop items are refused before anything else. Otherwise the same pattern applies,
    /// ending the drag and then calling ReceiveBoughtItem.
    /// </summary>
    private bool ShopItemDragged(GameObject draggedPointer)
    {
        ShopItem shopItem = draggedPointer.GetComponent<ShopItem>();
        if (shopItem && shopItem.Locked)
            return false;
        if (!shopItem || !this.HeroDataL)
            return false;
        shopItem.OnPointerUp(null);
        this.ReceiveBoughtItem(shopItem);
        return true;
    }

    /// <summary>
    /// Returns true for any shop hero, even when BuyHero then refuses the purchase.
    /// </summary>
    private bool BuyHeroDragged(GameObject draggedPointer)
    {
        ShopHero shopHero = draggedPointer.GetComponent<ShopHero>();
        if (!shopHero)
            return false;
        shopHero.OnPointerUp(null);
        this.BuyHero(shopHero);
        return true;
    }

    /// <summary>
    /// Hides this cell's bag before swapping, even when SwapHero refuses a locked source.
    /// </summary>
    private bool PartyHeroDragged(GameObject draggedPointer)
    {
        PartyHero partyHero = draggedPointer.GetComponent<PartyHero>();
        if (!partyHero)
            return false;
        this.heroItems.GetBagParent().gameObject.SetActive(false);
        this.SwapHero(partyHero);
        SideToolTipManager.Instance.CloseSideTooltip();
        return true;
    }

    /// <summary>
    /// Order matters here. The WASD trigger is cleared first for every drop. Tokens are accepted
    /// even on a right-button drop, while other drops need the left button. Items are handled
    /// before the Locked check, so locked cells still equip them, and only hero swaps and purchases
    /// are barred by Locked. Anything unhandled plays the error sound.
    /// </summary>
    public void FilterDragInteraction(GameObject pointerDrag, bool rightClick = false)
    {
        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);

        if (TokenDragged(pointerDrag))
            return;
        
        if (rightClick)
            return;

        if (ItemDragged(pointerDrag))
        {
            SideToolTipManager.Instance.CloseSideTooltip();
            return;
        }

        if (ShopItemDragged(pointerDrag))
        {
            SideToolTipManager.Instance.CloseSideTooltip();
            return;
        }

        if (this.Locked)
        {
            AudioMenuOpener.Play(SoundType.WrongAction);
            return;
        }

        if (PartyHeroDragged(pointerDrag))
        {
            SideToolTipManager.Instance.CloseSideTooltip();
            return;
        }

        if (BuyHeroDragged(pointerDrag))
        {
            SideToolTipManager.Instance.CloseSideTooltip();
            return;
        }
        AudioMenuOpener.Play(SoundType.WrongAction);
    }

    /// <summary>
    /// Empty or locked cells cancel the drag by clearing pointerDrag. Otherwise the cell marks
    /// dragInput and shows the sell point with this hero's sell value as the drop target.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        lastClickedAmount = 0;
        if (this.HeroDataL == null || this.Locked)
        {
            eventData.pointerDrag = null;
        }
        else
        {
            this.dragInput = true;
            ShopSellPoint sellPoint = ShopSellPoint.Instance;
            if (sellPoint == null)
                return;
            sellPoint.StartDragHero(base.gameObject, this.HeroDataL, ShopSellPoint.HeroGoldOnSell(this.HeroDataL), true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// An empty cell reacts only with classic tooltips, showing either a drag preview or a hint
    /// that names the position. An occupied cell arms the item-hover cooldown; while dragging it
    /// hides any TutorialMaw and previews the drop, and otherwise it plays a sound, fades in the
    /// item slots and, with classic tooltips, shows the tooltip.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (this.HeroDataL == null)
        {
            if (!ClassicTooltips.Enabled)
                return;
            if (eventData.dragging)
            {
                this.DraggerContext(eventData);
            }
            else
            {
                TooltipManager.Instance?.SetUp("",
                    LeanLocalization.GetTranslationText(GetPositionName(Index)),
                    "",
                    LeanLocalization.GetTranslationText("BuyShopHeroesDraggingHere"));
            }
        }
        else
        {
            this.CheckItemHoverToOpenTooltip(eventData);
            if (eventData.dragging)
            {
                TutorialMaw tutorialMaw = UnityEngine.Object.FindAnyObjectByType<TutorialMaw>();
                if (tutorialMaw)
                    tutorialMaw.Hide();
                this.DraggerContext(eventData);
            }
            else
            {
                AudioMenuOpener.Play(SoundType.toggle_etched);
                this.ShowItemsOnHover(true);
                if (!ClassicTooltips.Enabled)
                    return;
                ShowTooltip();
            }
        }
    }

    /// <summary>
    /// Does nothing without a drag or while already armed, so at most one cooldown runs at a time;
    /// only a ShopItem or PartyItem being dragged arms it.
    /// </summary>
    private void CheckItemHoverToOpenTooltip(PointerEventData eventData)
    {
        if (eventData == null || eventData.pointerDrag == null || this.canOpenTooltipOnHovering)
            return;
        ShopItem incomingShopItem = null;
        PartyItem incomingPartyItem = null;
        if (eventData.pointerDrag.GetComponent<ShopItem>())
            incomingShopItem = eventData.pointerDrag.GetComponent<ShopItem>();
        if (eventData.pointerDrag.GetComponent<PartyItem>())
            incomingPartyItem = eventData.pointerDrag.GetComponent<PartyItem>();
        this.canOpenTooltipOnHovering = incomingShopItem || incomingPartyItem;
        if (!this.canOpenTooltipOnHovering)
            return;
        this.StartCoroutine(this.CooldownToOpenTooltipOnHovering());
    }

    /// <summary>
    /// After half a second the tooltip opens only if the flag survived. OnPointerExit clears it, so
    /// leaving earlier cancels, and the reset afterwards lets the next hover arm it again.
    /// </summary>
    private IEnumerator CooldownToOpenTooltipOnHovering()
    {
        yield return new WaitForSeconds(0.5f);
        
        if (this.canOpenTooltipOnHovering)
            this.ShowTooltip();
        this.canOpenTooltipOnHovering = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.canOpenTooltipOnHovering = false;
        this.ShowItemsOnHover(false);
        if (!ClassicTooltips.Enabled)
            return;
        TooltipManager.Instance?.End();
    }

    /// <summary>
    /// Item slots fade on hover only for mouse users and occupied cells.
    /// </summary>
    private void ShowItemsOnHover(bool show)
    {
        if (!this.HeroDataL || this.heroItems == null || !InputManager.IsLastDeviceMouse)
            return;
        this.heroItems.Fader(show);
    }

    /// <summary>
    /// A locked source only plays the error sound. Otherwise occupied flags are exchanged, the
    /// source's HeroesRework entry is cleared first, and both cells take each other's heroes.
    /// Clearing first matters when this cell is empty: partyHero.SetHero(null) only empties the
    /// cell without writing HeroesRework. For example, LEFT dragged onto an empty UP leaves
    /// HeroesRework[1] null and HeroesRework[0] set to the hero.
    /// </summary>
    private void SwapHero(PartyHero partyHero)
    {
        if (partyHero.Locked)
        {
            AudioMenuOpener.Play(SoundType.WrongAction);
        }
        else
        {
            bool partyHeroOccupied = partyHero.particleBox.GetIfIsOccupied();
            partyHero.particleBox.SetIfIsOccupied(this.particleBox.GetIfIsOccupied());
            this.particleBox.SetIfIsOccupied(partyHeroOccupied);
            int index = 0;
            switch (partyHero.myPositionSlot)
            {
                case PartyHero.SlotPosition.UP:
                    index = 0;
                    break;
                case PartyHero.SlotPosition.DOWN:
                    index = 2;
                    break;
                case PartyHero.SlotPosition.LEFT:
                    index = 1;
                    break;
                case PartyHero.SlotPosition.RIGHT:
                    index = 3;
                    break;
            }
            PartyData.Instance.HeroesRework[index] = null;
            HeroDataRework oldHero = this.HeroDataL;
            this.SetHero(partyHero.HeroDataL);
            partyHero.SetHero(oldHero);
            this.SpawnSynergyFeedback();
            AudioMenuOpener.Play(SoundType.DragItemToInventoryFromParty);
            this.CheckIfCanReceiveItems();
        }
    }

    /// <summary>
    /// A shop hero can be consumed only if it shares a synergy name with this hero and this hero is
    /// below max level, a limit lifted in creative mode.
    /// </summary>
    private bool CanConsumeShopHero(ShopHero shopHero)
    {
        return this.HeroesShareSynergy(this.HeroDataL, shopHero.HeroDataL) && !(this.HeroDataL.IsMaxLevel() && !IsCreativeModeAux.IsCreativeMode);
    }

    /// <summary>
    /// Refuses missing heroes and the "JKJK" game mode outside duels. On an occupied cell the shop
    /// hero must be consumable, and the price becomes cost minus sell value (cost 5 and sell 2 give
    /// 3 gold); an empty cell pays full cost. With enough gold the cell pays, places or levels the
    /// hero, marks the shop hero sold and raises both buy events and the token-change event.
    /// </summary>
    public void BuyHero(ShopHero shopHero)
    {
        if (!shopHero || !shopHero.HeroDataL || WickedSaveManager.CurrentGameMode == "JKJK" && !DuelProgressManager.IsGameModeDuel)
            return;
        if (this.HeroDataL && !this.CanConsumeShopHero(shopHero))
        {
            AudioMenuOpener.Play(SoundType.WrongAction);
        }
        else
        {
            int heroCost = ShopSellPoint.HeroGoldCost(shopHero.HeroDataL);
            // Reaching here with an occupied cell already implies a shared synergy, since
            // CanConsumeShopHero requires it.
            if (this.HeroDataL && this.HeroesShareSynergy(this.HeroDataL, shopHero.HeroDataL))
                heroCost = ShopSellPoint.HeroGoldCost(shopHero.HeroDataL) - ShopSellPoint.HeroGoldOnSell(shopHero.HeroDataL);
            
            if (heroCost > ShopData.Instance.Gold)
            {
                AudioMenuOpener.Play(SoundType.WrongAction);
            }
            else
            {
                this.particleBox.SetIfIsOccupied(true);
                ShopData.Instance.ChangeGold(-heroCost, true);
                
                if (!this.HeroDataL || !this.HeroesShareSynergy(this.HeroDataL, shopHero.HeroDataL))
                    this.PlaceHero(shopHero);
                else
                    this.LevelHero(shopHero);
                
                this.SpawnSynergyFeedback();
                shopHero.SetSold();
                
                Action<HeroDataRework> onBuyHero = this.OnBuyHero;
                if (onBuyHero != null)
                    onBuyHero(shopHero.HeroDataL);
                
                Action<HeroDataRework> onAnyHeroBuy = PartyHero.OnAnyHeroBuy;
                if (onAnyHeroBuy != null)
                    onAnyHeroBuy(shopHero.HeroDataL);
                
                this.CheckIfCanReceiveItems();
                
                // Raising the token-change event here makes every subscribed cell re-run
                // CanLevelUpCheck after the purchase.
                Action onTokensChange = ShopData.Instance?.OnTokensChange;
                if (onTokensChange != null)
                    onTokensChange();
                
                // Deferred to end of frame. The effects run on this.HeroDataL, which is either the
                // placed shop hero or the existing hero that consumed it.
                this.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
                {
                    foreach (OnPurchaseEffect purchaseEffect in this.HeroDataL.GetComponents<OnPurchaseEffect>())
                        purchaseEffect.Purchase(this.HeroDataL, this);
                }));
            }
        }
    }

    /// <summary>
    /// Compares synergies by Name, unlike CanReceiveToken, which compares synergy objects; a
    /// missing hero on either side gives false.
    /// </summary>
    private bool HeroesShareSynergy(HeroDataRework _heroA, HeroDataRework _heroB) {
        if (!_heroA || !_heroB)
            return false;
        foreach (SynergyData a in _heroA.HeroSynergies) {
            foreach (SynergyData b in _heroB.HeroSynergies) {
                if (a.Name == b.Name)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ConsumeHero yields (synergy, amount) pairs for the shop hero. Tokens of the synergies this
    /// hero also has are spent through ConsumeToken, stopping after the first pair that produces a
    /// level up.
    /// </summary>
    private void LevelHero(ShopHero shopHero)
    {
        foreach ((SynergyData synergy, int amount) in ShopSellPoint.Instance.ConsumeHero(shopHero.HeroDataL))
        {
            if (this.HeroDataL.HeroSynergies.Contains(synergy) && ConsumeToken(synergy, amount))
                break;
        }
    }

    private void PlaceHero(ShopHero shopHero)
    {
        this.SetHero(shopHero.HeroDataL);
        SynergyManager.Instance.RefreshSynergies();
    }

    // Returns true if leveled up
    private bool ConsumeToken(SynergyData synergy, int amount)
    {
        if (!this.CanReceiveToken(synergy))
            return false;

        // tokensMissing is how many tokens are still missing for the next level. For example,
        // Tokens 1 and TokensForNextLevel 3 with amount 5 spend at most 2 tokens.
        int tokensMissing = HeroDataL.TokensForNextLevel - HeroDataL.Tokens;
        int levelBefore = this.HeroDataL.GetTotalLevel();
        // Level events are watched only during the spend loop, so each level gained animates the
        // tier through LevelUpAux.
        this.HeroDataL.OnLevelChange += new Action<int>(this.LevelUpAux);
        this.HeroDataL.OnLoopLevelChange += new Action<int>(this.LevelUpAux);
        // Each pass spends one token. Because of the condition order, AddXP is not called once
        // amount or tokensMissing is reached, and no token is removed when AddXP returns false.
        for (int index = 0; index < amount && index < tokensMissing && this.HeroDataL.AddXP(); ++index)
            ShopData.Instance.RemoveTokens((synergy, 1));
        this.HeroDataL.OnLevelChange -= new Action<int>(this.LevelUpAux);
        this.HeroDataL.OnLoopLevelChange -= new Action<int>(this.LevelUpAux);
        bool leveledUp = false;
        // A level up is detected by comparing total levels before and after the loop; the tier is
        // redrawn with final values either way.
        if (levelBefore != this.HeroDataL.GetTotalLevel())
        {
            this.heroTier.GainTokens();
            leveledUp = true;
        }
        this.heroTier.SetUp(this.HeroDataL.GetTotalLevel(), this.HeroDataL.GetTotalMaxLevel(), this.HeroDataL.TokensForNextLevel, this.HeroDataL.Tokens);
        return leveledUp;
    }

    /// <summary>
    /// Paired with StopWatchingLevelUp so level changes made elsewhere animate the tier; requires
    /// an occupied cell.
    /// </summary>
    public void StartWatchingLevelUp()
    {
        this.HeroDataL.OnLevelChange += new Action<int>(this.LevelUpAux);
        this.HeroDataL.OnLoopLevelChange += new Action<int>(this.LevelUpAux);
    }

    /// <summary>
    /// Unsubscribes and redraws the tier with the hero's final level and token values.
    /// </summary>
    public void StopWatchingLevelUp()
    {
        this.HeroDataL.OnLevelChange -= new Action<int>(this.LevelUpAux);
        this.HeroDataL.OnLoopLevelChange -= new Action<int>(this.LevelUpAux);
        this.heroTier.SetUp(this.HeroDataL.GetTotalLevel(), this.HeroDataL.GetTotalMaxLevel(), this.HeroDataL.TokensForNextLevel, this.HeroDataL.Tokens);
    }

    /// <summary>
    /// Adapts the int-argument level events to the parameterless handler; the level value is
    /// ignored.
    /// </summary>
    public void LevelUpAux(int level)
    {
        this.LevelUpAux();
    }

    /// <summary>
    /// Animates the tier, refreshes the item cells and reports the hero to AchievementManager when
    /// anyone listens.
    /// </summary>
    public void LevelUpAux()
    {
        this.heroTier.LevelUp();
        this.heroItems.SetUp(this);
        Action<HeroDataRework> onHeroUpdate = AchievementManager.OnHeroUpdate;
        if (onHeroUpdate == null)
            return;
        onHeroUpdate(this.HeroDataL);
    }

    private void ReceiveToken(ShopTokenDisplay token)
    {
        // A single-token display spends 1; otherwise the whole stack count is offered, and
        // ConsumeToken caps it at the tokens missing for the next level.
        int amount = token.singleToken ? 1 : token.GetCount();
        if (!this.CanReceiveToken(token))
            return;
        ConsumeToken(token.Data, amount);
        AudioMenuOpener.Play(SoundType.equip_etched);
    }

    /// <summary>
    /// Both overloads require the hero to own that exact synergy object, matched with == rather
    /// than by name, and to be below max level unless creative mode is on.
    /// </summary>
    public bool CanReceiveToken(ShopTokenDisplay token)
    {
        SynergyData synergy = token.Data;
        if (!this.HeroDataL || !this.HeroDataL.HeroSynergies.Find(a => a == synergy))
            return false;
        return !this.HeroDataL.IsMaxLevel() || IsCreativeModeAux.IsCreativeMode;
    }

    public bool CanReceiveToken(SynergyData synergy)
    {
        if (!this.HeroDataL || !this.HeroDataL.HeroSynergies.Find(a => a == synergy))
            return false;
        return !this.HeroDataL.IsMaxLevel() || IsCreativeModeAux.IsCreativeMode;
    }

    /// <summary>
    /// Three paths. A smith-slot item is placed in a free cell through ReceiveSmithtItem, its
    /// source cell is cleared, and OnItemChange(null, null) refreshes listeners. A consumable is
    /// equipped on the hero's EntityController, removed, and shown with an effect destroyed after 2
    /// s. Any other item is exchanged with the hero's swap slot, with the old item written back to
    /// the dragged item's owner and index.
    /// </summary>
    public void ReceiveItem(PartyItem partyItem)
    {
        if (!partyItem || !partyItem.ItemDataL)
            return;
        if (partyItem && partyItem.ItemDataL && partyItem.SmithSlot)
        {
            this.ReceiveSmithtItem(partyItem.ItemDataL);
            partyItem.SetSold(false);
            AudioMenuOpener.Play(SoundType.equip_etched);
            Action<ItemData, ItemData> onItemChange = this.HeroDataL.OnItemChange;
            if (onItemChange != null)
                onItemChange(null, null);
            this.CheckIfCanReceiveItems();
        }
        else
        {
            if (partyItem && partyItem.ItemDataL && partyItem.ItemDataL.IsConsumable)
            {
                EntityController heroEntity = WickedExtensions.GetComponentPlugged<EntityController>(this.HeroDataL.gameObject);
                partyItem.ItemDataL.EquipItem(heroEntity, false);
                partyItem.SetSold(false);
                Action<ItemData, ItemData> onItemChange = this.HeroDataL.OnItemChange;
                if (onItemChange != null)
                    onItemChange(null, null);
                WickedAudio.Instance.Play("consume");
                if (this.consumeFx != null)
                    UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate<GameObject>(this.consumeFx, this.transform), 2f);
            }
            else
            {
                AudioMenuOpener.Play(SoundType.DragItemToInventoryFromParty);
                ItemData oldItem = this.HeroDataL.GetItems()[this.HeroDataL.GetSwapSlot()];
                this.HeroDataL.SetItemInIndex(partyItem.GetSwapItemData(), this.HeroDataL.GetSwapSlot());
                partyItem.GetSwapOwner().SetItemInIndex(oldItem, partyItem.GetSwapIndex());
                this.CheckIfCanReceiveItems();
            }
        }
    }

    /// <summary>
    /// Guard shared by ReceiveBoughtItem and ReceiveSmithtItem. It is false while a placement is in
    /// progress, including the frame a check routine waits before retrying.
    /// </summary>
    private bool canReceive = true;

    /// <summary>
    /// A locked shop item is only unpicked. Otherwise the item is bought into an empty item cell.
    /// With no empty cell but room in the bag, BuyItemCheckRoutine frees a slot and retries, and
    /// this call returns early with the guard still set; with a full bag nothing is bought. The
    /// shop item is then selected again and the guard released.
    /// </summary>
    public void ReceiveBoughtItem(ShopItem shopItem)
    {
        if (!this.canReceive)
            return;
        
        if (shopItem.Locked)
        {
            shopItem.Unpick();
        }
        else
        {
            this.canReceive = false;
            PartyItem emptyCell = this.heroItems.GetEmptyItemCell();
            
            if (emptyCell)
                emptyCell.BuyItem(shopItem);
            
            if (!emptyCell)
            {
                if (BagData.Instance.IsBagFull())
                {
                    Debug.Log("SEM ESPAÇOS SUFICIENTES");
                }
                else
                {
                    this.StartCoroutine(this.BuyItemCheckRoutine(shopItem));
                    return;
                }
            }
            EventSystem.current.SetSelectedGameObject(shopItem.gameObject);
            this.CheckIfCanReceiveItems();
            this.canReceive = true;
        }
    }

    /// <summary>
    /// Same flow as ReceiveBoughtItem for a smith item: an empty cell takes it directly, otherwise
    /// ReceiveSmithCheckRoutine frees a slot when the bag has room, and a full bag leaves the item
    /// unplaced.
    /// </summary>
    public void ReceiveSmithtItem(ItemData smithItem)
    {
        if (!this.canReceive)
            return;
        this.canReceive = false;
        Debug.Log("SMITH ITEM");
        PartyItem emptyCell = this.heroItems.GetEmptyItemCell();
        
        if (emptyCell)
            emptyCell.SetItem(smithItem);
        
        if (!emptyCell)
        {
            if (BagData.Instance.IsBagFull())
            {
                Debug.Log("SEM ESPAÇOS SUFICIENTES");
            }
            else
            {
                this.StartCoroutine(this.ReceiveSmithCheckRoutine(smithItem));
                return;
            }
        }
        this.CheckIfCanReceiveItems();
        this.canReceive = true;
    }

    /// <summary>
    /// Frees a hero slot, slot 0 at level 1 or lower and slot 2 otherwise, by sending its item to
    /// the bag and nulling the entry. Listeners are notified, then after end of frame the guard is
    /// released and the placement retried so it can use the freed cell.
    /// </summary>
    private IEnumerator ReceiveSmithCheckRoutine(ItemData smithItem)
    {
        int itemSlot = 0;
        itemSlot = HeroDataL.Level <= 1 ? 0 : 2;
        HeroDataL.SendLastItemToBag(itemSlot);
        HeroDataL.GetItems()[itemSlot] = null;
        CheckIfCanReceiveItems();
        Action<ItemData, ItemData> onItemChange = HeroDataL.OnItemChange;
        if (onItemChange != null)
            onItemChange(null, null);
        yield return new WaitForEndOfFrame();
        this.canReceive = true;
        this.ReceiveSmithtItem(smithItem);
    }

    /// <summary>
    /// Same slot choice as ReceiveSmithCheckRoutine (level 1 or lower frees slot 0, otherwise slot
    /// 2), followed by a retry of the purchase one frame later.
    /// </summary>
    private IEnumerator BuyItemCheckRoutine(ShopItem shopItem)
    {
        if (shopItem.Locked || !HeroDataL)
            yield break;

        int itemSlot = 0;
        itemSlot = HeroDataL.Level <= 1 ? 0 : 2;
        this.HeroDataL.SendLastItemToBag(itemSlot);
        this.HeroDataL.GetItems()[itemSlot] = null;
        this.CheckIfCanReceiveItems();
        Action<ItemData, ItemData> onItemChange = this.HeroDataL.OnItemChange;
        if (onItemChange != null)
            onItemChange(null, null);
        yield return new WaitForEndOfFrame();
        this.canReceive = true;
        this.ReceiveBoughtItem(shopItem);
    }

    public void CheckIfCanReceiveItems()
    {
        // Highlights the cell while at least one item cell is empty.
        this.particleBox.SetIfCanReceiveItems((bool)this.heroItems.GetEmptyItemCell());
    }

    /// <summary>
    /// Maps Index to a translation key; indexes outside 0 to 4 give an empty string.
    /// </summary>
    private string GetPositionName(int index) {
		switch (index) {
		case 0:
			return "Front";
		case 1:
			return "Left";
		case 2:
			return "Back";
		case 3:
			return "Right";
		case 4:
			return "Center";
		default:
			return "";
		}
	}

	private static string Tr(string key) {
		return LeanLocalization.GetTranslationText(key);
	}

    /// <summary>
    /// Drag previews appear only when classic tooltips are enabled; the caller still plays its
    /// sound either way.
    /// </summary>
    private static void ClassicDragTip(string title, string synergy, string description, string flavor) {
        if (ClassicTooltips.Enabled)
            TooltipManager.Instance?.SetUp(title, synergy, description, flavor);
    }

	/// <summary>
	/// Wraps a translated key between two red X marks to show a refused drop.
	/// </summary>
	private static string Crossed(string key) {
		return (string)new ColoredText("X", Color.red) + " " + Tr(key) + " " + (string)new ColoredText("X", Color.red);
	}

	/// <summary>
	/// Previews what FilterDragInteraction and BuyHero would do with the dragged object and plays
	/// the error or toggle sound to match. For a shop hero, a locked cell refuses. An occupied cell
	/// needs a shared synergy and a hero below max level, and then shows the discounted price; an
	/// empty cell shows the full price, except in "JKJK" mode outside duels.
	/// </summary>
	private void DraggerContext(PointerEventData eventData) {
		if (!eventData.pointerDrag) return;

        ShopHero incomingShopHero = eventData.pointerDrag.GetComponent<ShopHero>();
		if (incomingShopHero) {
			if (Locked) {
				ClassicDragTip("", Crossed("CantMoveHere"), "", Tr("Find another spot!"));
				AudioMenuOpener.Play(SoundType.WrongAction); return;
			}
			if (HeroDataL) {
				bool shares = HeroesShareSynergy(HeroDataL, incomingShopHero.HeroDataL);
				bool maxHero = HeroDataL.IsMaxLevel() && !IsCreativeModeAux.IsCreativeMode;
				if (!shares) ClassicDragTip("", Crossed("PositionOccupied"), "", Tr("SellmeOrFindAnotherSpot"));
				else if (maxHero) ClassicDragTip("", Crossed("Already at max level!"), "", "");
				else {
					int cost = ShopSellPoint.HeroGoldCost(incomingShopHero.HeroDataL) - ShopSellPoint.HeroGoldOnSell(incomingShopHero.HeroDataL);
					ClassicDragTip(Tr("Costs") + " " + (string)new ColoredText(cost.ToString(), Color.yellow) + " " + Tr("gold"), "",
                        "", Tr("The shop hero will be") + " " + (string)new ColoredText(Tr("consumed"), Color.red) + ".");
				}
				AudioMenuOpener.Play(!shares || maxHero ? SoundType.WrongAction : SoundType.toggle_etched);
				return;
			}
			bool justKing = incomingShopHero.HeroDataL && WickedSaveManager.CurrentGameMode == "JKJK" && !DuelProgressManager.IsGameModeDuel;
			if (justKing)
				ClassicDragTip("", Crossed("CantMoveHere"), "", Tr("JustKingRunCantBuy"));
			else if (incomingShopHero.HeroDataL)
				ClassicDragTip("", Tr("This slot is empty"), Tr("Buy hero for") + string.Format(" {0}", (object)new ColoredText(string.Format("{0} ", (object)ShopSellPoint.HeroGoldCost(incomingShopHero.HeroDataL)) + Tr("gold"), Color.yellow)), "");
			AudioMenuOpener.Play(justKing ? SoundType.WrongAction : SoundType.toggle_etched);
			return;
		}

        // Only this cell's Locked flag is checked here; the preview names both positions of the
        // swap.
        PartyHero incomingPartyHero = eventData.pointerDrag.GetComponent<PartyHero>();
		if (incomingPartyHero) {
			if (Locked) ClassicDragTip("", Crossed("CantMoveHere"), "", Tr("Find another spot!"));
			else ClassicDragTip("", Tr("Swap"), Tr(GetPositionName(incomingPartyHero.Index)) + " <-> " + Tr(GetPositionName(Index)), "");
			AudioMenuOpener.Play(Locked ? SoundType.WrongAction : SoundType.toggle_etched);
			return;
		}

        ShopTokenDisplay incomingToken = eventData.pointerDrag.GetComponent<ShopTokenDisplay>();
		if (incomingToken) {
			// An empty cell shows no token preview and plays no sound.
			if (!HeroDataL) return;
			// `lacksSynergy` is true when none of the hero's synergies is the token's synergy object.
			bool lacksSynergy = !HeroDataL.HeroSynergies.Any(s => s == incomingToken.Data);
			bool maxHero = HeroDataL.IsMaxLevel() && !IsCreativeModeAux.IsCreativeMode;
			if (lacksSynergy) ClassicDragTip("", string.Format("{0} ", (object)new ColoredText("X", Color.red)) + Tr("This hero is not a") + string.Format(" {0}! {1}", (object)new ColoredText(incomingToken.Data.GetTranslatedName(), incomingToken.Data.Color), (object)new ColoredText("X", Color.red)), "", "");
			else if (maxHero) ClassicDragTip("", Crossed("Already at max level!"), "", "");
			AudioMenuOpener.Play(lacksSynergy || maxHero ? SoundType.WrongAction : SoundType.toggle_etched);
			return;
		}

		// Consumables show their translated name. Non-consumables with no empty item cell warn
		// instead, adding "Replace something." only for party items, which ReceiveItem swaps into
		// the hero's swap slot.
		PartyItem incomingItem = eventData.pointerDrag.GetComponent<PartyItem>();
		ShopItem incomingShopItem = eventData.pointerDrag.GetComponent<ShopItem>();
		if (incomingItem || incomingShopItem) {
			if (!HeroDataL) return;
			ShowItemsOnHover(true);
			ItemData itemDataL = incomingItem?.ItemDataL ?? incomingShopItem?.ItemDataL;
			bool fullInventory = !itemDataL.IsConsumable && heroItems.GetEmptyItemCell() == null;
			if (itemDataL.IsConsumable) ClassicDragTip("", Tr("Consume") + " " + Tr("itemTitle_" + itemDataL.Name), "", "");
			else if (fullInventory) ClassicDragTip("", Crossed("Too many items!"), "", incomingItem ? Tr("Replace something.") : "");
			AudioMenuOpener.Play(fullInventory ? SoundType.WrongAction : SoundType.toggle_etched);
			return;
		}
	}

    /// <summary>
    /// Party cells expose no hotkey action of their own.
    /// </summary>
    public InputAction GetHotkeyAction()
    {
        return null;
    }

    /// <summary>
    /// KING comes first, so its value is 0, which OnPointerUp compares against.
    /// </summary>
    public enum SlotPosition
    {
        KING,
        UP,
        DOWN,
        LEFT,
        RIGHT,
    }
}
