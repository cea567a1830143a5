/*
 * Unlocks the shop's play or continue button once a hero is bought, recorded in heroBuyed, and
 * sets the hero-pick prompts for the current game mode. FirstHeroPurchased runs on
 * ShopSellerHeroes.OnBuyHero while enabled, and at Start when the game mode is JKJK, which is
 * treated as already purchased.
 */
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopPlayButtonEnabler : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private PartyHero[] heroes;
    [SerializeField] private TranslatedTooltip tooltip;
    [SerializeField] private TMP_Text text;
    [SerializeField] private GameObject pickRandomHero;
    [SerializeField] private ShopFirstPurchaseText pickYourHeroText;
    [SerializeField] private Button continueButton;
    [SerializeField] private GameObject shopBanner;
    public bool heroBuyed;

    CanvasGroup btnCanvas;

    public static ShopPlayButtonEnabler instance;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Prompts are set before the JKJK unlock, since once heroBuyed is true
        // UpdateStateBasedOnPlayerPrefs returns early.
        UpdateStateBasedOnPlayerPrefs();

        if (WickedSaveManager.CurrentGameMode == "JKJK")
        {
            FirstHeroPurchased();
        }
    }

    private void OnEnable()
    {
        ShopSellerHeroes.OnBuyHero += FirstHeroPurchased;
    }

    private void OnDisable()
    {
        ShopSellerHeroes.OnBuyHero -= FirstHeroPurchased;
    }



    public void FirstHeroPurchased()
    {
        // Classic scenes without a continue button only enable the play button, turn off its
        // tooltip and start its bounce.
        if (continueButton == null && ClassicTooltips.IsClassicScene(gameObject.scene))
        {
            button.interactable = true;
            if (text)
            {
                text.color = Color.white;
            }

            tooltip.enabled = false;
            heroBuyed = true;

            if (button.TryGetComponent<ClassicAttentionBounce>(out var flash))
            {
                flash.Begin();
            }

            return;
        }

        // With no continue button outside classic scenes nothing happens and heroBuyed stays
        // false.
        if (continueButton == null)
        {
            return;
        }

        continueButton.gameObject.SetActive(true);
        shopBanner.SetActive(false);
        button.interactable = true;
        button.GetComponentInChildren<MMF_Player>().PlayFeedbacks();
        // Selecting the continue button gives keyboard and gamepad navigation a starting point.
        EventSystem.current.SetSelectedGameObject(continueButton.gameObject);

        heroBuyed = true;
    }

    private int CheckPartySize()
    {
        var partySize = 0;

        foreach (var heroData in PartyData.Instance.HeroesRework)
        {
            if (heroData == null) continue;

            partySize++;
        }

        return partySize;
    }

    public void UpdateStateBasedOnPlayerPrefs()
    {
        // After a purchase the prompts are left as they are.
        if (heroBuyed)
        {
            return;
        }

        // JKJK hides the random-hero option and shows the adventure text; other modes show the
        // option, the tooltip and the pick-your-hero text.
        if (WickedSaveManager.CurrentGameMode == "JKJK")
        {
            tooltip.enabled = false;
            if (pickRandomHero)
            {
                pickRandomHero.SetActive(false);
            }

            if (pickYourHeroText != null) // muda o texto se o text estiver presente
            {
                pickYourHeroText.TextToAdventure();
            }
            else
            {
                Debug.Log(transform.name);
            }
        }
        else
        {
            tooltip.enabled = true;
            if (pickRandomHero)
            {
                pickRandomHero.SetActive(true);
            }

            if (pickYourHeroText != null) // muda o texto se o text estiver presente
            {
                pickYourHeroText.PickYourHero();
            }
        }
    }
}
