/*
 * Runs the shop's sell point, where heroes and items are dropped or sent by hotkey to be sold.
 * Party heroes and items earn gold: a hero earns its level, and an item earns half its cost
 * rounded up. Heroes and items still in the shop are bought and consumed at once, so the net price
 * is taken from the player's gold. Every hero path runs through ConsumeHero, which grants one
 * token entry per synergy at the hero's level and then destroys the hero. CanSell gates every sale
 * path, and all animation is passed to ShopSellVisual when one exists.
 */
using System.Collections.Generic;
using DG.Tweening;
using Data;
using Sirenix.OdinInspector;
using Synergies;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Controls the behaviour of the sell point in the shop.
/// </summary>
[DefaultExecutionOrder(-100)]
public class ShopSellPoint : MonoBehaviour, IHotkeyObject, ITooltipHaver, ISelectHandler
{
    /// <summary>
    /// Set in Awake; CanSell returns false while it is null.
    /// </summary>
    public static ShopSellPoint Instance;
    /// <summary>
    /// Optional drop cell; when assigned, anything placed in it is consumed through Consume.
    /// </summary>
    [SerializeField] private ShopBaseCell cell;
    [SerializeField] private ShopBag itemBag;
    [SerializeField] public ShopTokenPanel tokenPanel;
    [SerializeField] private GameObject tokenFeedbackPrefab;
    public TMPro.TextMeshProUGUI GoldGainDisplay;
    [SerializeField] private GameObject mawSpeechBalloon;
    public System.Action OnMawEat;

    public GameObject ParentTokens;

    public Image TokenGain1;
    public Image TokenGain2;
    
    public TMPro.TextMeshProUGUI TokenGainQuantity1;
    public TMPro.TextMeshProUGUI TokenGainQuantity2;

    public bool waitMouseGetOffArea;
    
    public float minXToAnimate = 270;

    /// <summary>
    /// The object currently held for a shortcut sale; ShortCutSellDragging reads it and sets it
    /// back to null after selling.
    /// </summary>
    public GameObject DragSellContainer;
    
    public GameObject JoystickHotkeys;

    /// <summary>
    /// While true, CanSell returns false, so every sell path is refused.
    /// </summary>
    public bool TutorialSellBlocked = false;
    /// <summary>
    /// In Duel mode, selling is refused on the first turn. In other modes it is refused on map
    /// layer 0.
    /// </summary>
    public static bool CanSell()
    {
        if (Instance != null && !Instance.TutorialSellBlocked)
        {
            if (WickedSaveManager.CurrentGameMode == "Duel")
            {
                return !DuelProgressManager.IsFirstTurn;
            }
            return !MapGlobalInfo.IsLayer0();
        }

        return false;
    }
    
    /// <summary>
    /// DefaultExecutionOrder(-100) makes this Awake run before default-order scripts, so Instance
    /// is set before they read it.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if(!cell)
        {
            return;
        }

        // The subscription happens only when a cell is assigned, so without one the sell point
        // takes only drags and hotkeys.
        cell.OnCellChanged += Consume;
    }

    void Consume(ShopBaseCell cell)
    {
        // Only hero data grants tokens here; any other content is just cleared and eaten.
        if (cell.ShopData is HeroDataRework)
        {
            ConsumeHero((HeroDataRework) cell.ShopData);
        }

        cell.ClearCell();
        ShopSellVisual.Instance?.Omnomnom();
    }

    /// <summary>
    /// For each synergy, AddTokens gets the hero's level once, and one (synergy, level) pair is
    /// added to the returned list. It also spawns one token feedback object per level for each
    /// synergy. For example, a level 2 hero with 3 synergies makes three AddTokens calls, returns
    /// three entries and spawns six feedbacks.
    /// </summary>
    public List<(SynergyData, int)> ConsumeHero(HeroDataRework heroData)
    {
        List<(SynergyData, int)> Results = new List<(SynergyData, int)>();
        foreach (var synergie in heroData.HeroSynergies)
        {
            ShopData.Instance.AddTokens((synergie, heroData.Level));
            List<(SynergyData, int)> result = new List<(SynergyData, int)>();
            result.Add((synergie, heroData.Level));
            Results.AddRange(result);
        }

        foreach (SynergyData synergie in heroData.HeroSynergies)
        {
            for (int i = 0; i < heroData.Level; i++)
            {
                var tokenFeedback = Instantiate(tokenFeedbackPrefab,
                    this.transform.position, Quaternion.identity).GetComponent<TokenFeedback>();
                tokenFeedback.SetTokenTarget(synergie);
            }
        }
        
        if (mawSpeechBalloon)
        {
            mawSpeechBalloon.GetComponent<TutorialMaw>().Hide();
        }

        AchievementManager.OnSellHero?.Invoke(heroData);

        if (SideToolTipManager.Instance)
        {
            SideToolTipManager.Instance.CloseSideTooltip();
        }

        // Items go back to the bag before the hero object is destroyed, so equipped items are not
        // lost with it.
        heroData.SendItemsToBag();
        Destroy(heroData.gameObject);
        AudioMenuOpener.Play(SoundType.sellCreature);
        ShopHero.OnSameEnergyRefres?.Invoke();
        OnMawEat?.Invoke();
        return Results;
    }

    /// <summary>
    /// Buys and eats a hero straight from the shop. The player pays HeroGoldCost minus
    /// HeroGoldOnSell, which is 2 × level; a level 2 hero costs 6 − 2 = 4 gold. If the player has
    /// less gold, an error sound plays and nothing changes.
    /// </summary>
    public bool DirectSellHero(ShopHero shopHero)
    {
        if (!CanSell()) return false;
        if (shopHero.Locked) return false;
        if (!shopHero) return false;
        HeroDataRework data = shopHero.HeroDataL;
        if (!data) return false;
        int SoldFor = HeroGoldCost(data) - HeroGoldOnSell(data);
        if (SoldFor > ShopData.Instance.Gold)
        {
            AudioMenuOpener.Play(SoundType.error);
            return false;
        }
        if (SideToolTipManager.Instance)
        {
            // The side tooltip's hero reference is cleared before ConsumeHero destroys the hero
            // object.
            SideToolTipManager.Instance.currentSlotHero = null;
        }
        ShopData.Instance.ChangeGold(-SoldFor, false);
        ConsumeHero(data);
        shopHero.SetSold();
        ShopSellVisual.Instance?.Omnomnom();
        return true;
    }

    /// <summary>
    /// Net gold a shop hero costs to eat directly, 2 × level, matching DirectSellHero.
    /// </summary>
    public static int DirectSellHeroQuantity(HeroDataRework shophero)
    {
        return HeroGoldCost(shophero) - HeroGoldOnSell(shophero);
    }
    
    /// <summary>
    /// Sells the held party hero or item from the shortcut; locked heroes are skipped. After a sale
    /// it clears the held object, ends the drag and lowers the sell visual.
    /// </summary>
    public void ShortCutSellDragging()
    {
        Debug.Log("SELL SHORTCUT");
        if (DragSellContainer == null)
        {
            return;
        }
        Debug.Log("SELL CHECK");
        if (DragSellContainer.GetComponent<PartyHero>())
        {
            if (DragSellContainer.GetComponent<PartyHero>() && DragSellContainer.GetComponent<PartyHero>().Locked)
            {
                return;
            }
            SellHero(DragSellContainer.GetComponent<PartyHero>());
            DragSellContainer = null;
            DraggerContainer.Instance.End();
            MoveDown();
            return;
        }

        if (DragSellContainer.GetComponent<PartyItem>())
        {
            Debug.Log("SELL ITEM");
            SellItem(DragSellContainer.GetComponent<PartyItem>());
            DragSellContainer = null;
            DraggerContainer.Instance.End();
            MoveDown();
        }
        
    }

    /// <summary>
    /// Sells an owned hero for gold equal to its level. The sale is refused during the
    /// USE_AUTO_LEVEL tutorial.
    /// </summary>
    public void SellHero(PartyHero shopHero)
    {
        if (!CanSell()) return;
        if(TutorialFlow.Instance.tutorialType == TutorialFlow.TutorialType.USE_AUTO_LEVEL) return;
        if (shopHero.Locked) return;
        if (!shopHero) return;
        HeroDataRework data = shopHero.HeroDataL;
        if (!data) return;
        // Marks the hero's slot as free and able to take items again before the hero is consumed.
        shopHero.particleBox.SetIfIsOccupied(false);
        shopHero.particleBox.SetIfCanReceiveItems(true);
        ShopData.Instance.ChangeGold(HeroGoldOnSell(data), false);
        ConsumeHero(data);
        shopHero.SetSold();
        ShopSellVisual.Instance?.Omnomnom();
        // Synergies are recounted because the hero's synergies left the party.
        SynergyManager.Instance.RefreshSynergies();
    }

    /// <summary>
    /// Buys and eats a shop item. The cost is the item's Cost minus ItemGoldOnSell; a cost of 5
    /// gives 5 − 3 = 2 gold.
    /// </summary>
    public bool DirectSellItem(ShopItem shopItem)
    {
        if (!CanSell()) return false;
        if (shopItem.Locked) return false;
        ItemData data = shopItem.ItemDataL;
        if (!data) return false;
        int SoldFor = data.Cost - ItemGoldOnSell(data);
        if (SoldFor > ShopData.Instance.Gold)
        {
            AudioMenuOpener.Play(SoundType.error);
            return false;
        }
        ShopData.Instance.ChangeGold(-SoldFor, false);
        shopItem.SetSold();
        // On-sell effects and the quest sell event fire only for items that have an
        // OnSellBehaviour.
        if (data.TryGetComponent(out OnSellBehaviour onsell))
        {
            onsell.Sell(data);
            QuestManager.OnItemEvent?.Invoke(new QuestSellItemPayload(data));
        }
        
        if (SideToolTipManager.Instance)
        {
            SideToolTipManager.Instance.CloseSideTooltip();
        }
        Destroy(data.gameObject);
        ShopSellVisual.Instance?.Omnomnom();
        return true;
    }

    public int DirectSellItemQuantity(ItemData shopItem)
    {
        if (shopItem == null)
        {
            return 0;
        }

        return shopItem.Cost - ItemGoldOnSell(shopItem);
    }

    /// <summary>
    /// Sells an owned item for ItemGoldOnSell gold, then destroys its data object. It returns false
    /// when selling is blocked or there is no item data.
    /// </summary>
    public bool SellItem(PartyItem partyItem)
    {
        if (!CanSell()) return false;
        if (partyItem == null) return false;
        if(partyItem.particleBox != null)
        {
            partyItem.particleBox?.SetIfCanReceiveItems(true);
        }
        ItemData data = partyItem.ItemDataL;
        if (!data) return false;
        ShopData.Instance.ChangeGold(ItemGoldOnSell(data), false);
        partyItem.SetSold(false);
        if (data.TryGetComponent(out OnSellBehaviour onsell))
        {
            onsell.Sell(data);
            QuestManager.OnItemEvent?.Invoke(new QuestSellItemPayload(data));
        }

        if (SideToolTipManager.Instance)
        {
            SideToolTipManager.Instance.CloseSideTooltip();
        }
        Destroy(data.gameObject);
        ShopSellVisual.Instance?.Omnomnom();
        if (gameObject.activeSelf)MoveDown();
        return true;
    }

    public static int HeroGoldOnSell(HeroDataRework data)
    {
        return data.Level;
    }

    public static int HeroGoldCost(HeroDataRework data)
    {
        return 3 * data.Level;
    }
    
    /// <summary>
    /// Dividing as float and rounding up gives odd costs the larger half: a cost of 3 pays 2, a
    /// cost of 5 pays 3. Null data pays 0.
    /// </summary>
    public int ItemGoldOnSell(ItemData data)
    {
        if (!(data != null)) return 0;
        return Mathf.CeilToInt((float) data.Cost/2);
    }

    /// <summary>
    /// Handles a drag released on the sell point. Components are checked in this order: ShopHero,
    /// PartyHero, ShopItem, PartyItem, and the first match is the only one handled. Each drag is
    /// ended with OnPointerUp(null) before the sale.
    /// </summary>
    public void FilterDragInteraction(GameObject pointerDrag)
    {
        if (!pointerDrag)
        {
            return;
        }
        //Also make sure it moves down lol
        if (gameObject.activeSelf)MoveDown();
        ShopHero asShophero = pointerDrag.GetComponent<ShopHero>();
        if (asShophero)
        {
            asShophero.OnPointerUp(null);
            DirectSellHero(asShophero);
            return;
        }
        PartyHero partyHero = pointerDrag.GetComponent<PartyHero>();
        if (partyHero)
        {
            // The hero with ID "king" is refused before its drag is ended.
            if (partyHero.HeroDataL && partyHero.HeroDataL.ID == "king") //Never allow King to be sold
            {
                return;
            }

            partyHero.OnPointerUp(null);
            SellHero(partyHero);
            SynergyManager.Instance.RefreshSynergies();
            return;
        }

        ShopItem asShopitem = pointerDrag.GetComponent<ShopItem>();
        if (asShopitem)
        {
            asShopitem.OnPointerUp(null);
            DirectSellItem(asShopitem);
            return;
        }

        PartyItem partyItem = pointerDrag.GetComponent<PartyItem>();
        if (partyItem)
        {
            partyItem.OnPointerUp(null);
            SellItem(partyItem);
            return;
        }
    }

    /// <summary>
    /// Accepts a hotkey target if it has any of the four sellable components. Which sale runs is
    /// decided elsewhere.
    /// </summary>
    public bool HotkeyCanReceive(GameObject selectedObject)
    {
        if (selectedObject.GetComponent<PartyItem>())
        {
            return true;
        }
        if (selectedObject.GetComponent<ShopItem>())
        {
            return true;
        }
        if (selectedObject.GetComponent<PartyHero>())
        {
            return true;
        }
        if (selectedObject.GetComponent<ShopHero>())
        {
            return true;
        }
        return false;
    }


    public void ShowTooltip()
    {
        TooltipManager.SetControllerPosition(transform.position);
        // The tooltip text is looked up by the key "mawtooltip".
        TooltipManager.Instance.SetUpUsingKey("mawtooltip");
    }

    public void HideTooltip()
    {
        TooltipManager.Instance.End();
    }

    /// <summary>
    /// Selecting the sell point hides the tutorial speech balloon, as ConsumeHero does after a hero
    /// sale.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        if (mawSpeechBalloon)
        {
            mawSpeechBalloon.GetComponent<TutorialMaw>().Hide();
        }
    }

    /// <summary>
    /// Passes the drag preview, price and sign to ShopSellVisual. Nothing happens if there is no
    /// visual instance.
    /// </summary>
    public void StartDragHero(GameObject draggingObject, HeroDataRework heroData, int price, bool positive = true)
    {
        ShopSellVisual.Instance?.StartDragHero(draggingObject, heroData, price, positive);
    }
    public void StartDragItem(GameObject draggingObject, ItemData itemData, int price, bool positive = true)
    {
        ShopSellVisual.Instance?.StartDragItem(draggingObject, itemData, price, positive);
    }

    public void MoveDown()
    {
        ShopSellVisual.Instance?.MoveDown();
    }
    
    /// <summary>
    /// Lowers the visual only while this object is active.
    /// </summary>
    public void MoveDownAnim()
    {
        if (gameObject.activeSelf)
        {
            MoveDown();
        }
    }

    /// <summary>
    /// The sell hotkey is the Sell action in the shop action map.
    /// </summary>
    public InputAction GetHotkeyAction()
    {
        return InputManager.PlayerControls.ShopActions.Sell;
    }
}
