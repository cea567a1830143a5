/*
 * Fills, restocks and trades the item cells of a shop. Awake publishes the static instance and
 * keeps the list from ShopData.Instance.LockedItems as itemsRef. FirstShop either replays that
 * list into the cells or destroys its items and rolls new ones, with a tutorial case that fills
 * every cell with one item ID. MakeTrade moves an item between cells for a gold cost, takes it out
 * of itemsRef and saves.
 */
using System.Collections.Generic;
using DG.Tweening;
using Data;
using UnityEngine;

public class ShopSellerItems : ShopBaseCellOwner {
    [SerializeField] private bool startingShop;
    [SerializeField] private ShopBaseCell sellPointRef;
    [SerializeField] public ShopItem[] cells;
    private List<ItemData> itemsRef = new List<ItemData>();

    public static ShopSellerItems instance;

    void Awake() {
        instance = this;
        // itemsRef refers to whatever list LockedItems returns, so adds and removals below act on
        // that list object.
        this.itemsRef = ShopData.Instance.LockedItems;
    }

    public override void MakeTrade(ShopBaseCell myCell, ShopBaseCell targetCell) {
        // A target cell that already holds an item rejects the trade with the closed sound.
        if ((ItemData)targetCell.ShopData) {
            AudioMenuOpener.Play(SoundType.Closed);
            return;
        }

        ItemData itemData = (ItemData)myCell.ShopData;
        int itemCost = itemData.Cost;

        int getWithSell = 0;
        if (targetCell == sellPointRef) {
            // Integer division: an item costing 10 gives 1 + 3 = 4 back, so the net charge is 6.
            getWithSell = 1 + itemCost / 3;
        }

        // Gold must cover the net charge; a net below zero always passes.
        if (ShopData.Instance.Gold < (itemCost - getWithSell)) {
            AudioMenuOpener.Play(SoundType.Closed);
            return;
        }

        ShopData.Instance.ChangeGold(-(itemCost - getWithSell), true);

        targetCell.SetData(itemData);
        myCell.SetData(null);

        itemsRef.Remove(itemData);

        if (targetCell != sellPointRef) {
            AudioMenuOpener.Play(SoundType.ShopTransactionSuccess);
        }
        // Saves after every successful trade, including sales.
        WickedSaveManager.Instance.SaveAll();
    }

    public void FirstShop() {
        if (WickedSaveManager.CurrentGameMode == "Tutorial" && MapGlobalInfo.GetCurrentLayer() == 3) {
            TutorialMemeShop();
            return;
        }

        // A starting shop keeps its cells unchanged here.
        if (startingShop) return;

        int i = 0;
        // When the shop is saved, locked or cannot refresh, cells are refilled in order from
        // itemsRef, up to the shorter of the list and the cell array.
        if (ShopData.Instance.ShopSave || ShopData.Instance.Locked || !ShopData.Instance.CanRefreshShop) {
            for (; i < itemsRef.Count && i < this.cells.Length; i++) {
                this.cells[i].SetItem(itemsRef[i]);
            }
        }
        else {
            itemsRef?.ForEach(x => Destroy(x.gameObject));
            itemsRef?.Clear();
        }

        // i continues past the restored items. With 2 stored items, 4 cells and a locked but
        // refreshable, unsaved shop, cells 2 and 3 get new items.
        for (; i < this.cells.Length; i++) {
            // Saved or non-refreshable shops show the leftover cells as sold, not newly rolled.
            if (ShopData.Instance.ShopSave || !ShopData.Instance.CanRefreshShop) {
                cells[i].SetSold();
                continue;
            }
            
            // New items are parented under ShopData's transform and listed in itemsRef.
            ItemData getItem = Instantiate(ItemManager.Instance.GetRandomItem(), ShopData.Instance.transform);
            itemsRef.Add(getItem);
            cells[i].SetItem(getItem);
        }
    }

    private void TutorialMemeShop() {
        itemsRef.ForEach(x => Destroy(x.gameObject));
        itemsRef.Clear();

        for (int i = 0; i < this.cells.Length; i++) {
            ItemData getItem = Instantiate(ItemManager.Instance.GetItemByID("101"), ShopData.Instance.transform);
            itemsRef.Add(getItem);
            cells[i].SetItem(getItem);
        }
    }

    public void Reroll() {
        // Appends a new random item per cell; items already in itemsRef stay in the list.
        for (int i = 0; i < this.cells.Length; i++) { 
            ItemData getItem = Instantiate(ItemManager.Instance.GetRandomItem(), ShopData.Instance.transform);
            itemsRef.Add(getItem);
            cells[i].SetItem(getItem);
        }
    }

    public void GoldenReroll() {
        for (int i = 0; i < this.cells.Length; i++) { 
            // Same as Reroll, but each item comes from the legendary tier.
            ItemData getItem = Instantiate(ItemManager.Instance.GetRandomOfTier("legendary"), ShopData.Instance.transform);
            itemsRef.Add(getItem);
            cells[i].SetItem(getItem);
        }
    }
}
