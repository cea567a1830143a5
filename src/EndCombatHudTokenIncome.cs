using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Income row for synergy tokens: "name +amount" and the new total, like the gold row.
/// </summary>
public class EndCombatHudTokenIncome : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tokenTextIncome;
    [SerializeField] private TextMeshProUGUI tokenTextTotal;
    [SerializeField] private Image tokenImage;
    [SerializeField] private string colorCode = "#2f5";

    private string tokenName = "";

    public void SwapTokenSprite(Sprite sprite)
    {
        tokenImage.sprite = sprite;
    }

    /// <summary>
    /// Takes the synergy name and shows its translation; call it before SetTokenIncome.
    /// </summary>
    public void SetTokenName(string name)
    {
        tokenName = LeanLocalization.GetTranslationText("synergyName_" + name, name);
    }

    public void SetTokenIncome(int amount)
    {
        tokenTextIncome.text = tokenName + " <color=" + colorCode + ">+" + amount + "</color>";
    }

    public void SetTokenTotal(int total)
    {
        tokenTextTotal.text = total.ToString();
    }

    public void SetSpriteColor(Color color)
    {
        tokenImage.color = color;
    }

    public void SetSpriteScale(float scale)
    {
        tokenImage.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// Replaces the income line with the translation of key.
    /// </summary>
    public void OverrideText(string key)
    {
        tokenTextIncome.text = LeanLocalization.GetTranslationText(key);
    }
}
