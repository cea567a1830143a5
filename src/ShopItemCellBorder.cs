/*
 * Sets an item cell's border sprite from the item's rarity string by choosing an entry of
 * ItemManager's rarityBorders array. It redraws whenever its cell's data changes, can be given an
 * item directly through SetBorder, and falls back to entry 0 when sold.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemCellBorder : MonoBehaviour {
    #region Private Vars
    [SerializeField] private ShopItemCell cell;
    [SerializeField] private Image cellBorderImage;
    #endregion

    #region MonoBehaviour
    private void Awake() {
        if (!cell) return;
        cell.OnCellChanged += ChangeBorder;
    }
    #endregion

    #region Private Methods
    void ChangeBorder(ShopBaseCell a) {
        // Stays empty when the cell holds no item, so an empty cell takes the default border at
        // index 0.
        string rarityValue = "";

        var data = (ItemData)cell.ShopData;
        if (data != null)
            rarityValue = data.Rarity;

        if (cellBorderImage == null) return;

        // Rarities map to indices 1 through 6 in the order common, rare, epic, legendary, unique,
        // consumable; any other string, including a case mismatch, gets index 0.
        switch (rarityValue) {
            case "common":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[1];
                break;

            case "rare":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[2];
                break;

            case "epic":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[3];
                break;

            case "legendary":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[4];
                break;

            case "unique":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[5];
                break;

            case "consumable":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[6];
                break;

            default:
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[0];
                break;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Same mapping as ChangeBorder, applied to an item passed in rather than the cell's data.
    /// </summary>
    public void SetBorder(ItemData data) {
        if (cellBorderImage == null) return;

        switch (data.Rarity) {
            case "common":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[1];
                break;

            case "rare":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[2];
                break;

            case "epic":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[3];
                break;

            case "legendary":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[4];
                break;

            case "unique":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[5];
                break;

            case "consumable":
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[6];
                break;

            default:
                cellBorderImage.sprite = ItemManager.Instance.rarityBorders[0];
                break;
        }
    }

    /// <summary>
    /// A sold cell uses the same entry 0 as an unmatched rarity.
    /// </summary>
    public void SetSold() {
        if (cellBorderImage)
            cellBorderImage.sprite = ItemManager.Instance.rarityBorders[0];
    }
    #endregion
}
