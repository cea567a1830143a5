/*
 * Mirrors BagData's bag list into a fixed row of PartyItem cells and puts incoming items into the
 * first free cell, whether from the B hotkey, a direct caller or a batch that sells its overflow
 * for gold. Bag change events only schedule one end-of-frame Refresh per frame through
 * refreshFlag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Notifications;
using Lean.Localization;
using UnityEngine;
using UnityEngine.InputSystem;

public class ShopBag : ShopBaseCellOwner, IHotkeyObject
{
    /// <summary>
    /// Display order; cell i shows bag item i.
    /// </summary>
    [SerializeField] private List<PartyItem> cells = new();

    public static ShopBag Instance;
    /// <summary>
    /// True while a refresh is pending; later change events in that frame are dropped.
    /// </summary>
    private bool refreshFlag;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Refresh();

        StartCoroutine(CheckEventBag());
    }

    private void OnEnable()
    {
        BagData.Instance.OnBagItemsChange += RefreshOnBuy;
        // A refresh left pending when the object went inactive never finished; without this the
        // flag would stay true and block every later refresh.
        if (refreshFlag)
        {
            refreshFlag = false;
            RefreshOnBuy();
        }
    }

    private void OnDisable()
    {
        BagData.Instance.OnBagItemsChange -= RefreshOnBuy;
    }

    private void RefreshOnBuy(ItemData item) => RefreshOnBuy();
    private void RefreshOnBuy()
    {
        if (refreshFlag)
        {
            return;
        }

        refreshFlag = true;
        StartCoroutine(RefreshRoutine());
    }

    private IEnumerator RefreshRoutine()
    {
        yield return new WaitForEndOfFrame();
        Refresh();
        refreshFlag = false;
    }

    private IEnumerator CheckEventBag()
    {
        yield return new WaitForEndOfFrame();

        var count = 0;
        foreach (var bagItem in cells)
        {
            // Each filled cell from index 5 on raises the notification; filled indices 2, 6 and 7
            // give two calls.
            if (count >= 5 && cells[count].ItemDataL != null) // pula as 5 primeiras caselas
            {
                NotificationAlertManager.instance.RaiseSecondBagItem();
            }

            count++;
        }
    }

    private void Update()
    {
        if (ClassicInput.Active)
        {
            return;
        }

        if (Keyboard.current != null && Keyboard.current[Key.B].wasPressedThisFrame && ShopPartyCellOwner.Instance.ObjectToTrigger)
        {
            HotkeyReceive();
        }
    }

    private void HotkeyReceive()
    {
        var selected = ShopPartyCellOwner.Instance.ObjectToTrigger.gameObject;
        if (selected.GetComponent<PartyItem>())
        {
            // Clears the selection and ends the item's pointer state before it moves.
            ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);
            selected.GetComponent<PartyItem>().OnPointerUp(null);

            ReceivePartyItem(selected);
        }
        else if (selected.GetComponent<ShopItem>())
        {
            ShopPartyCellOwner.Instance.SetObjectToWASDTrigger(null);
            selected.GetComponent<ShopItem>().OnPointerUp(null);

            ReceivePartyItem(selected);
        }
    }

    public void Refresh()
    {
        var bagItems = BagData.Instance.GetBagItems();

        // Needs at least as many cells as bag items; cells past the bag count are left untouched.
        for (var i = 0; i < bagItems.Count; i++)
        {
            cells[i].SetList(BagData.Instance, i);
            cells[i].SetItem(bagItems[i]);
        }
    }

    /// <summary>
    /// First cell in list order with no item, or null when all are full.
    /// </summary>
    public PartyItem GetEmptySlot()
    {
        foreach (var cell in cells)
        {
            if (!cell.ItemDataL)
            {
                return cell;
            }
        }

        return null;
    }

    public bool ReceivePartyItem(GameObject incomingItem)
    {
        var emptyCell = GetEmptySlot();

        if (emptyCell == null)
        {
            AudioMenuOpener.Play(Data.SoundType.CLICK_LOCK);
            return false;
        }

        emptyCell.FilterInteraction(incomingItem);
        // True only means a free cell was found; FilterInteraction's result is not returned.
        return true;
    }

    public void ReceiveItems(List<ItemData> items)
    {
        // Sorts the caller's list in place: dearest first, nulls last, so costly items get cells
        // first.
        items.Sort((a, b) => {
            if (a) return b ? (a.Cost < b.Cost ? 1 : -1) : -1;
            return 1;
        });

        var i = 0;
        for (; i < items.Count; i++)
        {
            if (!items[i])
            {
                break;
            }

            PartyItem targetCell = null;

            foreach (var cell in cells)
            {
                if (cell.ItemDataL == null)
                {
                    targetCell = cell;
                    break;
                }
            }

            if (!targetCell)
            {
                break;
            }

            targetCell.SetItem(items[i]);
        }

        // Sells what found no cell: with two free cells and costs 5, 2 and 8, items 8 and 5 are
        // placed and 2 is sold.
        for (; i < items.Count; i++)
        {
            if (!items[i])
            {
                break;
            }

            ShopData.Instance.ChangeGold(ShopSellPoint.Instance.ItemGoldOnSell(items[i]));
        }
    }

    /// <summary>
    /// True only if a cell is free and the selection is a PartyItem or ShopItem.
    /// </summary>
    public bool HotkeyCanReceive(GameObject selectedObject)
    {
        if (GetEmptySlot() == null)
        {
            return false;
        }

        if (selectedObject.GetComponent<PartyItem>())
        {
            return true;
        }
        else if (selectedObject.GetComponent<ShopItem>())
        {
            return true;
        }

        return false;
    }

    public GameObject HasUpgradableItem()
    {
        // Epic is tried before rare; the last pass drops the rarity test and takes any basic item
        // below max level.
        string[] raridades = { "epic", "rare", "" };

        foreach (string raridade in raridades)
        {
            var item = cells.FirstOrDefault(x =>
                x != null && x.ItemDataL != null &&
                (string.IsNullOrEmpty(raridade) || x.ItemDataL.Rarity == raridade) &&
                x.ItemDataL.IsBasic &&
                !x.ItemDataL.IsMaxLevel());

            if (item != null)
            {
                return item.gameObject;
            }
        }

        return null;
    }
    public InputAction GetHotkeyAction()
    {
        return InputManager.PlayerControls.ShopActions.Bag;
    }
}
