/*
 * Keeps the advanced tooltips option in PlayerPrefs under "AdvancedTooltips" as 1 or 0, shows it
 * with the marker image, and passes it to TooltipManager when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvancedTooltipsSettings : MonoBehaviour
{
    [SerializeField]
    private Image marker;
    private bool state = false;

    private void Start()
    {
        LoadOption();
    }
    private void OnEnable()
    {
        LoadOption();
    }
    public void Toggle()
    {
        state = !state;
        marker.enabled = state;

        if (TooltipManager.Instance) TooltipManager.Instance.showAdvancedTooltips = state;

        SaveOption();
    }

    public void SaveOption()
    {
        int intermediary = state ? 1 : 0;
        PlayerPrefs.SetInt("AdvancedTooltips", intermediary);
    }
    public void LoadOption()
    {
        if (PlayerPrefs.HasKey("AdvancedTooltips"))
        {
            // The current state is only the fallback: with the key present the stored value wins,
            // and without it, state and marker stay unchanged.
            int intermediary = state ? 1 : 0;
            state = PlayerPrefs.GetInt("AdvancedTooltips", intermediary) == 1;
            marker.enabled = state;

            if (TooltipManager.Instance) TooltipManager.Instance.showAdvancedTooltips = state;
        }
    }
}
