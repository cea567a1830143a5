/*
 * Keeps a text field showing SkinManager.CurrentCurrencyText. It refreshes on enable and on every
 * OnCurrencyChange until it is disabled.
 */
using UnityEngine;
using TMPro;

public class SkinCurrencyDisplay : MonoBehaviour
{
    [SerializeField] private TMP_Text textDisplay;

    private void OnEnable()
    {
        UpdateValue();
        SkinManager.OnCurrencyChange += UpdateValue;
    }

    private void OnDisable()
    {
        SkinManager.OnCurrencyChange -= UpdateValue;
    }

    private void UpdateValue()
    {
        textDisplay.text = SkinManager.CurrentCurrencyText;
    }
}
