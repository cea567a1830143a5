/*
 * Builds the skin shop grid and its detail panel. Start destroys any existing cells, then makes a
 * cell for each visible non-default skin, hero by hero in HeroDataManager.HeroIDOrder. It links
 * each hero's cells to one another, wires navigation in four columns, and shows the details of the
 * first cell. Selecting a cell refreshes the right side, which shows an equip or unequip option,
 * external-unlock text, or a price. The buy, equip and unequip buttons act through SkinManager and
 * then redraw the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SkinPool : MonoBehaviour
{
    [SerializeField] private SkinCellPool skinCellRef;
    [SerializeField] private GameObject cellsPanel;
    [SerializeField] private TMP_Text skinName;

    [SerializeField] private GameObject unlockPanel;
    [SerializeField] private TMP_Text unlockInfo;

    //Image
    [SerializeField] private Image skinImage;
    [SerializeField] private GameObject buyOption;

    [SerializeField] private TMP_Text buyPriceDisplay;
    [SerializeField] private GameObject equipOption;
    [SerializeField] private GameObject unequipOption;

    /// <summary>
    /// Outside tags for each edge of the grid; SetupNavigationTags links edge cells to them in both
    /// directions.
    /// </summary>
    [SerializeField] private TagButtonEntry navigationTagsOut = new();
    [SerializeField] ShopSellerHeroesOrderSellector selectorNavigation;

    [SerializeField] private Button openSkinsButton;
    private List<SkinCellPool> allSkinCells = new();

    /// <summary>
    /// Static, so tag IDs stay distinct across all SkinPool instances; OnDestroy sets it back to 0.
    /// </summary>
    private static int tagIDCounter;

    private SkinCellPool selectedSkin;
    private GameObject firstCreated;

    private void Start()
    {
        if(cellsPanel && cellsPanel.GetComponentsInChildren<SkinCellPool>() != null)
        {
            foreach(var x in cellsPanel.GetComponentsInChildren<SkinCellPool>())
            {
                // Removes cells already under the panel so that Start builds the grid from
                // scratch.
                if(x && x.transform.parent != null)
                {
                    Destroy(x.gameObject);
                }
            }
        }

        var dicAllSkins = SkinManager.GetAllSkins();

        var firstCell = true;

        List<SkinCellPool> heroSkinCells = new();

        foreach (var heroID in HeroDataManager.HeroIDOrder)
        {
            // The indexer requires every ID in HeroIDOrder to exist in SkinManager's dictionary.
            var listSkins = dicAllSkins[heroID];
            heroSkinCells.Clear();
            var equippedSkin = SkinManager.GetHeroEquippedSkinIndex(heroID);
            //Loop skins in key
            for (var index = 1; index < listSkins.Count; index++)
            {
                //Hide check
                if (listSkins[index].Hide) continue;

                // The loop starts at 1, so the default skin never gets a cell; skins marked Hide
                // are also skipped.
                var createdSkin = AddSkinCell(listSkins[index], index == equippedSkin);
                heroSkinCells.Add(createdSkin);
                // AddSkinCell returns null when cellsPanel is missing; null cells get no handlers
                // and are removed before HeroLink.
                if (createdSkin)
                {
                    createdSkin.OnEquip += OnCellEquip;
                    createdSkin.OnSelected += OnCellSelect;
                    allSkinCells.Add(createdSkin);
                }

                // Only the first cell created, across all heroes, becomes the initial selection.
                if (!firstCell) continue;

                firstCell = false;
                selectedSkin = createdSkin;
            }

            heroSkinCells.RemoveAll(x => x == null);
            heroSkinCells.ForEach(x => x.HeroLink(heroSkinCells));
        }

        var listSelectables = allSkinCells.Select(x => x.GetComponent<Selectable>()).Where(x => x != null).ToList();
        // The same column count goes to SetupNavigationTags so that the edge tags match the grid
        // layout.
        NavigationHelper.ConnectGrid(listSelectables, 4);
        SetupNavigationTags(listSelectables, colCount:4);
        LoadRightSide();
    }

    private SkinCellPool AddSkinCell(SkinData skinData, bool isEquipped)
    {
        if (cellsPanel == null) return null;
        // Cells go under cellsPanel in creation order, which is the order the four-column
        // navigation assumes.
        var createdCell = Instantiate(skinCellRef, cellsPanel.transform);
        createdCell.Setup(skinData);
        if (firstCreated == null) firstCreated = createdCell.gameObject;

        if (isEquipped)
        {
            createdCell.Equip();
        }

        return createdCell;
    }

    private void OnDestroy()
    {
        // Lets the next instance reuse tag names from zero.
        tagIDCounter = 0;
    }

    /// <summary>
    /// Finds each cell's edge from its index. Example with 10 cells and 4 columns: up edge 0–3;
    /// down edge 6–9, since i+4 &gt;= 10; left edge 0, 4 and 8; right edge 3 and 7. The loops after
    /// it register the reverse links, so the outside tags point back into those edge cells.
    /// </summary>
    private void SetupNavigationTags(List<Selectable> selectables, int colCount)
    {
        // Without the navigation manager no tags are created; only the grid links from ConnectGrid
        // remain.
        if (TagButtonDynamicNavigationManager.Instance == null) return;
        var count = selectables.Count;
        List<string> outUp = new();
        List<string> outDown = new();
        List<string> outLeft = new();
        List<string> outRight = new();
        for (var i = 0; i < count; i++)
        {
            //Create tag
            var tagID = $"SkinPool_{gameObject.name}_TagID{tagIDCounter++}";
            TagButtonDynamicNavigationManager.Instance.CreateNewTag(tagID, selectables[i].gameObject);

            //Top
            if (i < colCount)
            {
                //This would bind to the bottom
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagID, null)
                {
                    UpNavigation = new(navigationTagsOut.UpNavigation)
                });
                outUp.Add(tagID);
            }

            //Bottom
            if (i + colCount >= count)
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagID, null)
                {
                    DownNavigation = new(navigationTagsOut.DownNavigation)
                });
                outDown.Add(tagID);
            }

            //Left
            if (i % colCount == 0)
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagID, null)
                {
                    LeftNavigation = new(navigationTagsOut.LeftNavigation)
                });
                outLeft.Add(tagID);
            }

            //Right
            if ((i + 1) % colCount == 0)
            {
                TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(tagID, null)
                {
                    RightNavigation = new(navigationTagsOut.RightNavigation)
                });
                outRight.Add(tagID);
            }
        }

        foreach (var x in navigationTagsOut.UpNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(x, null)
            {
                DownNavigation = new(outUp)
            });
        }

        foreach (var x in navigationTagsOut.DownNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(x, null)
            {
                UpNavigation = new(outDown)
            });
        }

        foreach (var x in navigationTagsOut.LeftNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(x, null)
            {
                RightNavigation = new(outLeft)
            });
        }

        foreach (var x in navigationTagsOut.RightNavigation)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(new TagButtonEntry(x, null)
            {
                LeftNavigation = new(outRight)
            });
        }
    }

    private void OnCellSelect(SkinCellPool selectedCell)
    {
        // Selecting the current cell again does nothing; otherwise the previous cell is deselected
        // before the panel redraws.
        if(selectedSkin == selectedCell)
        {
            return;
        }
        if (selectedSkin != null)
        {
            selectedSkin.Deselect();
        }

        selectedSkin = selectedCell;
        LoadRightSide();
    }

    private void OnCellEquip(SkinCellPool selectedCell)
    {
    }

    private void LoadRightSide()
    {
        if (selectedSkin == null)
        {
            Debug.LogWarning("Skin selected missing");
            return;
        }

        // Example: hero ID "abc" with index 2 gives the key "skinName_abc2".
        var skinNameKey = $"skinName_{selectedSkin.SkinData.HeroID}{selectedSkin.SkinData.Index}";
        skinName.text = LeanLocalization.GetTranslationText(skinNameKey, "", skinNameKey);


        skinImage.sprite = selectedSkin.SkinData.GetHeroSkin();

        // All four options are hidden first, so only one branch's panel ends up visible.
        buyOption.SetActive(false);
        equipOption.SetActive(false);
        unequipOption.SetActive(false);
        unlockPanel.SetActive(false);
        // Owned skins get equip or unequip; externally unlocked ones show localized unlock text;
        // all others show the price.
        if (selectedSkin.SkinData.Unlocked)
        {
            if (SkinManager.IsSkinEquipped(selectedSkin.SkinData))
            {
                unequipOption.SetActive(true);
            }
            else
            {
                equipOption.SetActive(true);
            }
        }
        else if (selectedSkin.SkinData.ExternalUnlock)
        {
            unlockPanel.SetActive(true);
            var unlockKey = $"skinUnlock_{selectedSkin.SkinData.HeroID}{selectedSkin.SkinData.Index}";
            unlockInfo.text = LeanLocalization.GetTranslationText(unlockKey, "", unlockKey);
        }
        else
        {
            buyOption.SetActive(true);
            buyPriceDisplay.text = $"{selectedSkin.SkinData.Cost}{SkinManager.CurrentCurrencyIcon}";
        }
    }

    public void BuyButton()
    {
        // Fails with a deny sound when currency is short or the skin is already owned; a
        // successful purchase equips the skin at once.
        if (!SkinManager.PurchaseSkin(selectedSkin.SkinData))
        {
            AudioMenuOpener.Play(SoundType.Deny);
            return;
        }

        WickedAudio.Instance.Play("buyBig");
        EquipButton();
    }

    public void EquipButton()
    {
        // Updates SkinManager, then the cell, then redraws the panel so that the unequip option
        // appears.
        SkinManager.EquipSkin(selectedSkin.SkinData);
        selectedSkin.Equip();
        LoadRightSide();
    }

    public void UnequipButton()
    {
        SkinManager.UnequipSkin(selectedSkin.SkinData);
        selectedSkin.Unequip();
        LoadRightSide();
    }
}
