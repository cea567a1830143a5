/*
 * Fills and shows the tooltip for one zone: localized title, description and flavor text, its
 * banner, and one pedestal per hero. The panel is sized to whether heroes are shown.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ZoneTooltip : MonoBehaviour
{
    [SerializeField] private Image banner;
    [SerializeField] private TMP_Text description;
    [SerializeField] private TMP_Text flavorText;
    [SerializeField] private GameObject heroesDisplay;
    [SerializeField] private GameObject heroesTitle;
    [SerializeField] private TMP_Text title;
    [SerializeField] private HeroPedestal heroesDisplayPrefab;

    public void SetUp(ZoneData zone, bool rightSide = false)
    {
        // Keys are the name lowercased with spaces removed, so "Dark Wood" reads "darkwood",
        // "darkwooddesc" and "darkwoodflavor".
        title.text = LeanLocalization.GetTranslationText(zone.Name.Replace(" ", "").ToLower());
        description.text = LeanLocalization.GetTranslationText(zone.Name.Replace(" ", "").ToLower() + "desc");
        flavorText.text = LeanLocalization.GetTranslationText(zone.Name.Replace(" ", "").ToLower() + "flavor");
        banner.sprite = zone.Banner;
        
        var rectTransform = GetComponent<RectTransform>();
        
        // Without a heroes container, the panel keeps its current size and hero visibility.
        if (heroesDisplay)
        {
            if (zone.Heroes.Count > 0)
            {
                // Earlier pedestals are cleared so repeated calls do not stack heroes; Destroy
                // takes effect at the end of the frame.
                foreach (Transform child in heroesDisplay.transform)
                {
                    Destroy(child.gameObject);
                }

                foreach (HeroDataRework heroData in zone.Heroes)
                {
                    var pedestal = Instantiate(heroesDisplayPrefab, heroesDisplay.transform);
                    pedestal.DisplayHero(heroData);
                }

                // The panel is 230 high with the hero row and 160 without it; the width stays 200.
                rectTransform.sizeDelta = new Vector2(200, 230);
                if (heroesTitle) heroesTitle.SetActive(true);
                if (heroesDisplay) heroesDisplay.SetActive(true);
            }
            else
            { 
                rectTransform.sizeDelta = new Vector2(200, 160);
                if (heroesTitle) heroesTitle.SetActive(false);
                if (heroesDisplay) heroesDisplay.SetActive(false);
            }
        }
        
        var pos = rectTransform.anchoredPosition;
        rectTransform.anchoredPosition = pos;

        gameObject.SetActive(true);
    }
}
