/*
 * Shows the current gold plus a ¢ sign while enabled, following OnGoldChange, or a localized
 * max-gold text in creative mode.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;

public class ShopGoldCounter : MonoBehaviour
{
    [SerializeField] private TMP_Text text;

    private void OnEnable()
    {
        // Written at once, since the event fires only on later changes.
        SetText(ShopData.Instance.Gold);

        ShopData.Instance.OnGoldChange += SetText;
    }

    private void OnDisable()
    {
        ShopData.Instance.OnGoldChange -= SetText;
    }

    private void SetText(int value)
    {
        if (IsCreativeModeAux.IsCreativeMode)
        {
            text.text = LeanLocalization.GetTranslationText("maxGold");
            return;
        }

        text.text = value.ToString() + "¢";
    }
}
