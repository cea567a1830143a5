/*
 * Shows one gold row on the end-of-combat income list and its hover tooltip. SetGold builds the
 * row text from the current sourceName, so SetSource must run before SetGold for the label to
 * appear. When the pointer enters, the tooltip reads sourceName, the stored amount and the
 * displayed total; it closes when the pointer exits.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Lean.Localization;

public class EndCombatHudGoldIncome : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /*Main comps*/
    [SerializeField] private TextMeshProUGUI goldTextIncome;
    [SerializeField] private TextMeshProUGUI goldTextTotal;
    [SerializeField] private string sourceName = LeanLocalization.GetTranslationText("Gold Earned");
    [SerializeField] private string colorCode = "#2f5";
    [SerializeField] private Image itemImage;
    [SerializeField] Sprite defaultItemSprite;
    private int goldIncomeValue;

    public void SetGold(int _gold)
    {
        goldIncomeValue = _gold;
        goldTextIncome.text = sourceName + " " + "<color=" + colorCode + ">" + "+" + _gold.ToString() + "</color>";
    }

    public void SetSource(string _source)
    {
        sourceName = _source;
    }

    public void SetGoldTotal(int _gold)
    {
        goldTextTotal.text = _gold.ToString();
    }

    /// <summary>
    /// A null sprite falls back to defaultItemSprite, so callers may pass a missing icon.
    /// </summary>
    public void SwapGoldBagSprite(Sprite _targetItemImage)
    {
        if (_targetItemImage)
        {
            itemImage.sprite = _targetItemImage;
            return;
        }
        itemImage.sprite = defaultItemSprite;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // For an income of 15 and a shown total of 120, the tooltip shows "+15", the localized
        // phrase, then "120", with both numbers in the gold colour.
        string tooltipText = "<color=" + ColorManager.Instance.GetKeyHex("gold") + ">" + "+" + goldIncomeValue.ToString() + "</color>" +
            " " + LeanLocalization.GetTranslationText("XGoldTotalGoldNow") + " " +
            "<color=" + ColorManager.Instance.GetKeyHex("gold") + ">" + goldTextTotal.text + "</color>";


        TooltipManager.Instance.SetUp(new ColoredText("- " + sourceName + " -", ColorManager.Instance.GetKeyColor("gold")),
            "", "", tooltipText);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    public void OnDrop(PointerEventData eventData)
    {
    }
}
