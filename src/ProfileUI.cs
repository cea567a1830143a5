/*
 * Refreshes the account level and experience display each time the object is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfileUI : MonoBehaviour
{
    [SerializeField] private Slider expSlider;
    [SerializeField] private TextMeshProUGUI levelTxt;
    [SerializeField] private TextMeshProUGUI currentExpTxt;

    private void OnEnable()
    {
        UpdateData();
    }

    void UpdateData()
	{

        // The maximum is set before the value so the slider does not clamp current XP to an older,
        // smaller maximum.
        expSlider.maxValue = AccountManager.GetNeededXP();
        expSlider.value =  AccountManager.GetCurrentXP();
        levelTxt.text = AccountManager.GetLevel().ToString();
        currentExpTxt.text = $" {AccountManager.GetCurrentXP()}/{AccountManager.GetNeededXP()}";
    }
}
