/*
 * Colors a shop cell's light to match its content whenever the cell reports a change. The cell's
 * data decides the look: items use their rarity string, heroes map their level to a rarity, and an
 * empty cell or SetSold uses the first base sprite and the empty-rarity color. lightBaseSprites
 * needs at least two entries, the first for empty and the second for filled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopSellerLight : MonoBehaviour
{
    [SerializeField]
    private ShopBaseCell cell;

    [SerializeField]
    private Image rarityLight;

    [SerializeField]
    private Image lightBase;

    [SerializeField]
    private Sprite[] lightBaseSprites;

    void Awake()
    {
        if (!cell)
            return;

        // Without an assigned cell the light never updates by itself.
        cell.OnCellChanged += ChangeColor;
    }

    private void ChangeColor(ShopBaseCell obj)
    {
        // Reads the cell field, not the passed argument, to decide the color.
        if (cell.ShopData is ItemData)
        {
            SetItemColor((ItemData)cell.ShopData);
        }
        else if (cell.ShopData is HeroDataRework)
        {
            SetHeroColor((HeroDataRework)cell.ShopData);
        }
        else
        {
            lightBase.sprite = lightBaseSprites[0];
            rarityLight.color = ItemManager.Instance.RarityStringToColor("");
        }
    }

    public void SetItemColor(ItemData data)
    {
        lightBase.sprite = lightBaseSprites[1];

        rarityLight.color = ItemManager.Instance.RarityStringToColor(data.Rarity);

    }

    public string GetRarityColor()
    {
        // Returns hex digits RRGGBBAA without a leading '#'.
        return ColorUtility.ToHtmlStringRGBA(rarityLight.color);
    }

    public void SetHeroColor(HeroDataRework data)
    {
        lightBase.sprite = lightBaseSprites[1];

        // Levels 1 to 3 map to common, rare and legendary; any other level gets the empty-string
        // color.
        switch (data.Level)
        {
            case 1:
                rarityLight.color = ItemManager.Instance.RarityStringToColor("common");
                break;
            case 2:
                rarityLight.color = ItemManager.Instance.RarityStringToColor("rare");
                break;
            case 3:
                rarityLight.color = ItemManager.Instance.RarityStringToColor("legendary");
                break;
            default:
                rarityLight.color = ItemManager.Instance.RarityStringToColor("");
                break;

        }
    }

    public static ShopSellerLight Any;

    public void SetSold()
    {
        lightBase.sprite = lightBaseSprites[0];
        rarityLight.color = ItemManager.Instance.RarityStringToColor("");
    }

}
