/*
 * Shows one party hero (portrait, tier and item strip) for the slot named by Index, and keeps
 * PartyData's hero list and the hero cell in step. Start loads the hero from that list into the
 * cell, and each later cell change is written back to the list and redrawn through LoadHero.
 * Tokens dropped on the cell are spent on that hero's level.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopHeroContainer : MonoBehaviour, IPointerEnterHandler,
    IPointerExitHandler {

    #region Private Vars
    [SerializeField] private Image heroImage;
    [SerializeField] private ShopHeroTier heroTier;
    [SerializeField] private ShopHeroItems heroItems;
    [SerializeField] private ShopHeroCell heroCell;
    #endregion

    #region Public Vars
    public int Index;

    public ShopPartyCellOwner PartyOwner;

    private HeroDataRework heroData;
    #endregion

    #region MonoBehaviour
    private void Start() {
        print("DEPRECATED??");
        heroData = PartyData.Instance.HeroesRework[Index];

        heroCell.CellIndex = Index;
        heroCell.SetData(heroData);
        heroCell.OnCellChanged += HeroChange;

        heroCell.OnReceiveItem += ReceivingItem;
        heroCell.OnReceiveToken += ReceivingToken;

        LoadHero(heroData);
    }

    private void HeroChange(ShopBaseCell a) {
        // Writes back first so PartyData already holds the new hero when LoadHero redraws.
        PartyData.Instance.HeroesRework[Index] = (HeroDataRework)heroCell.ShopData;
        LoadHero((HeroDataRework)heroCell.ShopData);
    }
    #endregion

    #region Public Methods

    public void LoadHero(HeroDataRework newHero) {
        heroData = newHero;
        // An empty slot hides the portrait and clears the tier and item strip instead of drawing
        // them.
        if (!heroData) {
            heroImage.color = Color.clear;

            heroTier.Clear();
            heroItems.Clear();
            return;
        }

        heroData.transform.SetParent(PartyData.Instance.transform);

        heroImage.sprite = heroData.Sprite;
        heroImage.color = Color.white;

        heroTier.SetUp(heroData.GetTotalLevel(), heroData.GetTotalMaxLevel(), heroData.TokensForNextLevel, heroData.Tokens);
    }

    private void ReceivingItem(ShopItemCell incomingCell) {
        if (!heroData) return;
    }

    #endregion

    #region Localized Methods
    private void ReceivingToken(SynergyData synergy, int amount) {
        if (!heroData) return;
        // Tokens of a synergy the hero lacks are ignored, as are any tokens once the hero is at
        // max level.
        if (!heroData.HeroSynergies.Find(a => a == synergy)) return;

        if (heroData.IsMaxLevel()) return;

        int currentTokens = heroData.Tokens;
        int needToLevel = heroData.TokensForNextLevel - currentTokens;
        print("DEPRECATED??");

        // Leveling spends only what was missing and resets Tokens to zero: with TokensForNextLevel
        // 5, Tokens 2 and amount 4, needToLevel is 3, three tokens leave the shop and Level rises
        // by one; with amount 2, Tokens becomes 4 and two are removed.
        if (amount >= needToLevel) {
            heroData.Tokens = 0;
            heroData.Level++;
            ShopData.Instance.RemoveTokens(new(synergy, needToLevel));
            heroTier.LevelUp();
            AchievementManager.OnHeroUpdate?.Invoke(heroData);
        } else {
            heroData.Tokens += amount;
            ShopData.Instance.RemoveTokens(new(synergy, amount));
            heroTier.GainTokens();
        }

        // Redraws the tier from the updated values after either branch.
        heroTier.SetUp(heroData.GetTotalLevel(), heroData.GetTotalMaxLevel(), heroData.TokensForNextLevel, heroData.Tokens);
    }
    #endregion

    #region Pointers
    public void OnPointerEnter(PointerEventData eventData) {
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (heroData)
            heroItems.Fader(false);
    }

    #endregion
}
