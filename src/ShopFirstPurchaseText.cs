/*
 * Sets a shop label to localized prompts. PickYourHero shows the pick-a-hero text, and in classic
 * scenes a purchase through any assigned hero's OnBuyHero switches it to the adventure text.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;

public class ShopFirstPurchaseText : MonoBehaviour
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private PartyHero[] heroes;

    private bool initialized = false;

    private void Start() {
        if (ClassicTooltips.IsClassicScene(gameObject.scene)) {
            foreach (var item in heroes) {
                if (item != null) {
                    // Null entries in the hero array are skipped rather than subscribed.
                    item.OnBuyHero += _ => {
                        TextToAdventure();
                    };
                }
            }
        }
    }

    /// <summary>
    /// When no text is assigned, it logs this object's name instead of changing anything.
    /// </summary>
    public void TextToAdventure() 
    {
        if (text != null) {
            text.text = LeanLocalization.GetTranslationText("ToAdventure");
        } else {
            Debug.Log(gameObject.name);
        }
    }
    public void PickYourHero() 
    {
        text.text = LeanLocalization.GetTranslationText("PickYourFirstHero");
    }

    public void InitializeStartButton()
    {
        if (!initialized)
            return;

        initialized = true;
    }
}
