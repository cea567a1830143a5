/*
 * Runs one hero slot in the shop. SetHero fills the cell's image, cost, light, lock icon and
 * synergy colours from a HeroDataRework, and SetSold or DisableHero empty the slot by nulling
 * HeroDataL, which most handlers check before acting. Pointer, drag, select and gamepad or
 * keyboard input go through FullPick and Unpick, which share the static currentPicked with every
 * ShopHero and push or pop the two input states on InputManager. Two static events link all slots:
 * OnDisableAllHeroes empties every live slot, and OnSameEnergyRefres makes each active slot
 * recheck whether its synergies match a hero in the party.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShopHero : MonoBehaviour, ISelectHandler, IEventSystemHandler, IDeselectHandler,
    IPointerDownHandler, IPointerUpHandler, IDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler,
    ITooltipHaver, IBeginDragHandler
{
    [SerializeField]
    private ShopItemCellImage cellImage;

    [SerializeField]
    private ShopSellerCost cellCost;

    [SerializeField]
    private ShopSellerLight cellLight;

    [SerializeField]
    private ShopLockedIcon cellLocker;

    [SerializeField]
    private ParticleBoxTrigger particleTrigger;


    [SerializeField]
    private bool vizualizeOnly;

    /// <summary>
    /// The hero offered in this slot. Null means the slot is sold or disabled, and it is tested
    /// both with == null and as a Unity object bool.
    /// </summary>
    public HeroDataRework HeroDataL;

    private HeroDataRework HeroDataCopy;

    public Selectable Selectable { get; set; }

    public Image leftSingergyIcon;

    public Image rightSinergyIcon;

    [SerializeField] public bool canAutoSell = true;

    [SerializeField]
    private Image SameSynergy;

    /// <summary>
    /// Each instance subscribes in Awake and unsubscribes in OnDestroy, so one Invoke reaches every
    /// live slot, inactive ones included; CheckSameSynergy then skips the inactive ones.
    /// </summary>
    public static Action OnSameEnergyRefres;

    /// <summary>
    /// Pushed onto InputManager while this slot is the EventSystem selection (OnSelect), and
    /// removed in OnDeselect.
    /// </summary>
    private ShopHeroInputState inputState;

    /// <summary>
    /// Pushed only on a mouse pick in FullPick, and removed again in OnPointerUp.
    /// </summary>
    private ShopHeroOptionsInputState inputStateMouse;
    public static Action OnDisableAllHeroes;

    public Image priceTagColor;
    
    /// <summary>
    /// A locked slot ignores selling, picking, drag start and SetSold.
    /// </summary>
    public bool Locked = false;

    private EventTrigger myTrigger;

    private void Awake()
    {
        inputState = new ShopHeroInputState(gameObject);
        inputStateMouse = new ShopHeroOptionsInputState(gameObject);
        Selectable = GetComponent<Selectable>();
        OnDisableAllHeroes += DisableHero;
        OnSameEnergyRefres += CheckSameSynergy;
        myTrigger = GetComponent<EventTrigger>();
        if (myTrigger != null)
        {
            // Replacing the list drops every entry set up on the EventTrigger, so the trigger
            // fires no callbacks of its own.
            myTrigger.triggers = new List<EventTrigger.Entry>();
        }
        
    }
    
    public InputStateBase GetMyState()
    {
        return inputState;
    }
    
    private void Start()
    {
        // With the random hero picker active, every slot starts out empty.
        if (RandomHeroPicker.RandomHeroPickerActivated)
        {
            DisableHero();
        }
    }

    private void OnDestroy()
    {
        OnDisableAllHeroes -= DisableHero;
        OnSameEnergyRefres -= CheckSameSynergy;
    }

    private void OnEnable()
    {
        SkinManager.OnHeroEquipSkin += UpdateSkin;

        // Subscribed per enable, so only enabled slots recolour their price tag when gold changes.
        ShopData.Instance.OnGoldChange += cellCost.HardSetTagBasedOnActualValue;

        // Party changes made while the slot was inactive are not seen, so the marker is checked
        // again on enable.
        CheckSameSynergy();
    }

    private void OnDisable()
    {
        SkinManager.OnHeroEquipSkin -= UpdateSkin;

        ShopData.Instance.OnGoldChange -= cellCost.HardSetTagBasedOnActualValue;
    }

    private void Update()
    {
        // The first matching input returns, so the tooltip is requested at most once per frame
        // while this slot is selected.
        if (ClassicInput.Active) return;
        if (EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject &&
            Gamepad.current != null && InputManager.GamePadPressed(InputManager.GamePadComand.SELECT))
        {
            ShowTooltip();
            return;
        }
        if (EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject &&
            Keyboard.current != null && InputManager.AltPressed())
        {
            ShowTooltip();
            return;
        }
    }

    /// <summary>
    /// The synergy colours read HeroSynergies[0] for the left icon and [1] for the right, so the
    /// hero must carry at least two entries. A present hero registers this slot with its tooltip
    /// operator and plays a 1.2 scale pulse over 0.1; otherwise the icons go back to white.
    /// </summary>
    public void SetHero(HeroDataRework heroData)
    {
        HeroDataL = heroData;
        HeroDataCopy = heroData;
        cellImage.SetHero(HeroDataL);
        cellCost.SetCost(ShopSellPoint.HeroGoldCost(HeroDataL));
        cellCost.SetDiff(ShopSellPoint.HeroGoldOnSell(heroData));
        cellLight?.SetHeroColor(HeroDataL);
        cellLocker.SetUp();
        if (priceTagColor != null)
        {
            priceTagColor.color = Color.white;
        }
        
        
        if (rightSinergyIcon != null) rightSinergyIcon.color = heroData.HeroSynergies[1].Color;
        if (leftSingergyIcon != null) leftSingergyIcon.color = heroData.HeroSynergies[0].Color;


        if (HeroDataL)
        {
            HeroDataL.GetComponent<TooltipAttributeOperator>().SetShop(this);
            if (gameObject.TryGetComponent(out Navigate_Button navigateButton))
            {
                navigateButton.ManualScaleFx(1.2f, 0.1f);
            }
        }
        else
        {
            ResetSynergyIcons();
        }
    }

    /// <summary>
    /// Sells only when a ShopHero is the current WASD trigger object, this slot holds a hero and it
    /// is the EventSystem selection. The triggered hero is unpicked and the drag context ended
    /// before the sale.
    /// </summary>
    public void SellHeroShortcut(InputAction.CallbackContext context)
    {
        if (Locked) return;
        if (ShopPartyCellOwner.Instance.ObjectToTrigger &&
            ShopPartyCellOwner.Instance.ObjectToTrigger.GetComponent<ShopHero>() && !(HeroDataL == null) &&
            EventSystem.current.currentSelectedGameObject == gameObject)
        {
            ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject.GetComponent<ShopHero>().Unpick();
            DraggerContainer.Instance.End();
            ShopSellPoint.Instance.DirectSellHero(this);
        }
    }

    /// <summary>
    /// Coroutines can't start on an inactive GameObject, so inactive slots skip the check.
    /// </summary>
    private void CheckSameSynergy()
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(SameEnergyRoutine());
        }
    }

    /// <summary>
    /// Waiting to end of frame lets the check see party changes made later in the same frame. The
    /// marker is hidden first and shown only on a match.
    /// </summary>
    private IEnumerator SameEnergyRoutine()
    {
        yield return new WaitForEndOfFrame();
        if (HeroDataL == null) yield break;
        if (SameSynergy == null) yield break;
        SameSynergy.gameObject.SetActive(false);
        SameSynergy.enabled = true;
        // The left synergy is searched across the whole party before the right one, so left wins.
        // Example: this hero has (A, B), the party holds (C, B) and then (A, D); the first loop
        // finds A, so the marker takes A's colour.
        SynergyData leftSynergy = HeroDataL.HeroSynergies[0];
        SynergyData rightSynergy = HeroDataL.HeroSynergies[1];
        foreach (HeroDataRework item in PartyData.Instance.HeroesRework)
        {
            if (item == null) continue;
            // Party heroes with ID "king", null entries and heroes at max level never count as a
            // match.
            if (item.ID == "king") continue;
            if (item.IsMaxLevel()) continue;

            var leftItemSyn = item.HeroSynergies[0];
            var rightitemSyn = item.HeroSynergies[1];

            if (leftSynergy != null)
            {
                if ((leftItemSyn != null && leftItemSyn.ID == leftSynergy.ID) || (rightitemSyn != null && rightitemSyn.ID == leftSynergy.ID))
                {
                    SameSynergy.color = leftSynergy.Color;
                    SameSynergy.gameObject.SetActive(true);
                    yield break;
                }
            }
        }
        
        foreach (HeroDataRework item in PartyData.Instance.HeroesRework)
        {
            if (item == null) continue;
            if (item.ID == "king") continue;
            if (item.IsMaxLevel()) continue;

            var leftItemSyn = item.HeroSynergies[0];
            var rightitemSyn = item.HeroSynergies[1];

            if (rightSynergy != null)
            {
                if ((leftItemSyn != null && leftItemSyn.ID == rightSynergy.ID) || (rightitemSyn != null && rightitemSyn.ID == rightSynergy.ID))
                {
                    SameSynergy.color = rightSynergy.Color;
                    SameSynergy.gameObject.SetActive(true);
                    yield break;
                }
            }
        }
    }

    private void ResetSynergyIcons()
    {
        if (rightSinergyIcon != null) rightSinergyIcon.color = Color.white;
        if (leftSingergyIcon != null) leftSingergyIcon.color = Color.white;
    }

    /// <summary>
    /// Unlike SetSold, this ignores Locked, fades the image instead of marking it sold, keeps
    /// LockedHeroes unchanged and fires neither OnBuyHero nor the synergy refresh.
    /// </summary>
    [ContextMenu("Disable Debug")]
    public void DisableHero()
    {
        cellImage.Fade();
        HeroDataL = null;
        ResetSynergyIcons();
        cellLocker.SetSold();
        cellCost.SetSold();
        cellLight?.SetSold();
    }

    /// <summary>
    /// Order matters: OnBuyHero runs and LockedHeroes drops the hero while HeroDataL still holds
    /// it, and only then is the slot cleared.
    /// </summary>
    public void SetSold()
    {
        if (Locked) return;
        ShopSellerHeroes.OnBuyHero?.Invoke();
        ShopData.Instance.LockedHeroes.Remove(HeroDataL);
        HeroDataL = null;
        if (rightSinergyIcon == null && !ClassicTooltips.Enabled)
        {
            Debug.LogError("MISSING");
        }

        ResetSynergyIcons();
        cellImage.SetSold();
        cellCost.SetSold();
        cellLight?.SetSold();
        cellLocker.SetSold();

        if (priceTagColor != null)
        {
            // An alpha of 0.01 leaves the price tag almost invisible.
            priceTagColor.color = new Color(0, 0, 0, 0.01f);
        }
        
        if (SameSynergy != null)
        {
            SameSynergy.gameObject.SetActive(false);
        }
        
        // Every active slot then rechecks its marker against the party; an inactive slot doesn't
        // broadcast.
        if (gameObject.activeSelf)
        {
            OnSameEnergyRefres?.Invoke();
        }
    }

    public void RefreshImage()
    {
        if (HeroDataL)
        {
            cellImage.SetHero(HeroDataL);
        }
    }

    /// <summary>
    /// Visualize-only and empty slots ignore presses. A press counts as a right click when the
    /// RightClick action triggered this frame.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (vizualizeOnly || HeroDataL == null)
        {
            return;
        }

        if (InputManager.PlayerControls.UI.RightClick.triggered)
        {
            RightClick();
            return;
        }

        LeftClick();
    }

    private void LeftClick()
    {
        FullPick();
    }

    /// <summary>
    /// Shift plus right click sells at once when canAutoSell is set. Without Shift, a petable hero
    /// dances. Shift without canAutoSell does nothing.
    /// </summary>
    private void RightClick()
    {
        if (InputManager.PlayerControls.ShopActions.Shift.IsPressed())
        {
            if (canAutoSell)
            {
                ShopSellPoint.Instance.DirectSellHero(this);
                return;
            }
        }
        else
        {
            if (HeroDataL.Petable) cellImage.PetDance();
        }
    }

    /// <summary>
    /// Runs even for locked or empty slots: it unpicks, clears the sell point's drag container and
    /// lowers the sell point if it is shown.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        Unpick();
        if (ShopSellPoint.Instance)
        {
            ShopSellPoint.Instance.DragSellContainer = null;
            if (ShopSellPoint.Instance.gameObject.activeSelf)
            {
                ShopSellPoint.Instance.MoveDown();
            }
        }

        if (InputManager.IsLastDeviceMouse)
        {
            InputManager.RemoveState(inputStateMouse);
        }

        if (dragInput || eventData == null) dragInput = false;
    }

    /// <summary>
    /// Any picking action hides the tutorial prompt, if one exists.
    /// </summary>
    private void BasePick()
    {
        if (Locked) return;

        TutorialMaw maw = FindFirstObjectByType<TutorialMaw>();
        if(maw)
        {
            maw.Hide();
        }
    }
    /// <summary>
    /// Input-action callback. The tooltip is shown before the tutorial check, so it still appears
    /// while tutorial input is blocked. this == null uses Unity's destroyed-object test, so a
    /// destroyed component that is still subscribed does nothing.
    /// </summary>
    public void FullPick(InputAction.CallbackContext context)
    {
        if (Locked) return;
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            ShowTooltip();
        }

        if (TutorialManager.Instance && !TutorialManager.canUseInputsWhileTutorial)
        {
            return;
        }

        if (this == null)
        {
            return;
        }

        if (HeroDataL == null)
        {
            return;
        }

        ShopPartyCellOwner.UsedJoystickOrGamepad = true;

        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            FullPick();
        }
    }

    /// <summary>
    /// A second pick on the slot that is already picked and selected becomes HasPickedHeroShopHero
    /// instead. Otherwise the slot becomes selected and is registered as the WASD trigger, the drag
    /// context and the static currentPicked.
    /// </summary>
    public void FullPick()
    {
        if (Locked) return;
        if (TutorialManager.Instance && !TutorialManager.canUseInputsWhileTutorial)
        {
            return;
        }

        if (currentPicked == this && selected)
        {
            HasPickedHeroShopHero();
            return;
        }
        selected = true;
        BasePick();
        HotkeyManager.ShowHotkeyObjects(gameObject);
        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(gameObject);
        particleTrigger.TriggerApply();
        DraggerContainer.Instance.SetUpContex(HeroDataL);
        currentPicked = this;
        if (InputManager.IsLastDeviceMouse)
        {
            InputManager.AddState(inputStateMouse);
        }
    }

    /// <summary>
    /// Set on pick. Unpick leaves it alone; only Reselect clears it, one frame after the input
    /// state is restored.
    /// </summary>
    private bool selected;

    public void Fade()
    {
        cellImage.Fade();
    }

    /// <summary>
    /// After ClearStates, the previous slot's state is pushed back only after three end-of-frame
    /// waits.
    /// </summary>
    private IEnumerator Reselect(InputStateBase selc)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        InputManager.AddState(selc);
        
        yield return new WaitForEndOfFrame();
        
        selected = false;
    }
    /// <summary>
    /// Clears the shared pick state even when this slot isn't currentPicked. The image comes back
    /// from its fade only while a hero is still present.
    /// </summary>
    public void Unpick()
    {
        if (vizualizeOnly) return;
        HotkeyManager.HideHotkeyObjects();
        ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);
        particleTrigger.TriggerRemove();
        currentPicked = null;
        DraggerContainer.Instance.End();
        if (HeroDataL)
        {
            cellImage.DeFade();
        }
    }

    /// <summary>
    /// Returns false when nothing is picked. Otherwise it keeps the picked slot's input state
    /// before Unpick nulls currentPicked, wipes all states, and restores that state through
    /// Reselect, started on this component.
    /// </summary>
    public bool HasPickedHeroShopHero()
    {
        if (currentPicked != null)
        {
            var selected = currentPicked;
            currentPicked.Unpick();
            InputManager.Instance.ClearStates();
            StartCoroutine(Reselect(selected.GetMyState()));
            return true;
        }

        return false;
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (ShopSellPoint.Instance.gameObject.activeSelf)
        {
            ShopSellPoint.Instance.MoveDown();
        }
        AudioMenuOpener.Play(SoundType.UI_HEAVY_BUTTON);
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Starts a drag-sell with the quantity ShopSellPoint reports for this hero. dragInput is reset
    /// in OnPointerUp.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {

        if (Locked) return;
        if (HeroDataL == null)
        {
            return;
        }

        dragInput = true;
        
        if (ShopSellPoint.Instance)
        {
            ShopSellPoint.Instance.StartDragHero(gameObject, HeroDataL,
                ShopSellPoint.DirectSellHeroQuantity(HeroDataL), false);
        }
    }

    /// <summary>
    /// Empty slots and pointers passing during a drag get no sound and no tooltip.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (HeroDataL == null || eventData.dragging)
        {
            return;
        }

        AudioMenuOpener.Play(SoundType.UI_NAV);
        if (ClassicTooltips.Enabled)
        {
            ShowTooltip();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (ClassicTooltips.Enabled)
        {
            TooltipManager.Instance?.End();
        }
    }

    /// <summary>
    /// OnDeselect removes the state with no tutorial check, so removal still runs when the push was
    /// skipped.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        if (TutorialManager.Instance && !TutorialManager.canUseInputsWhileTutorial)
        {
            return;
        }
        AudioMenuOpener.Play(SoundType.UI_NAV);
        InputManager.AddState(inputState);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        InputManager.RemoveState(inputState);
    }

    public void ShowTooltip()
    {
        if (HeroDataL == null)
        {
            return;
        }
        SideToolTipManager.Instance?.ShowShopHero(this);
    }

    public void HideTooltip()
    {
        if (ClassicTooltips.Enabled)
        {
            TooltipManager.Instance?.End();
        }
    }

    /// <summary>
    /// Redraws only when the equipped skin belongs to this slot's hero ID.
    /// </summary>
    private void UpdateSkin(string heroID)
    {
        if (!HeroDataL) return;
        if (HeroDataL.ID != heroID) return;//si son distintos no hace nada xdxd
        cellImage.SetHero(HeroDataL);
    }

    /// <summary>
    /// Shared by all ShopHero slots; null when none is picked.
    /// </summary>
    public static ShopHero currentPicked;
    private bool dragInput;
}
