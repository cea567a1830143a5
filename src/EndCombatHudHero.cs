using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One hero card of the results screen (also the duel history rows): portrait, item slots, the
/// damage dealt / damage taken / healing bars, the MVP badge and the dead state.
/// </summary>
public class EndCombatHudHero : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private Image heroImage;
    [SerializeField] private Image mvpImage;
    [SerializeField] private GameObject deathOverlay;
    [SerializeField] private Color deadColor = Color.gray;
    [SerializeField] private List<EndCombatHudHeroItem> itemSlots = new List<EndCombatHudHeroItem>();

    public Image damageDeltBar;
    public TextMeshProUGUI damageDeltText;
    public Image damageTakenBar;
    public TextMeshProUGUI damageTakenText;
    public Image healTotalBar;
    public TextMeshProUGUI healTotalText;

    public HeroDataRework heroData;

    /// <summary>
    /// A null hero empties the card.
    /// </summary>
    public void SetHero(HeroDataRework hero)
    {
        heroData = hero;
        if (content) content.SetActive(hero);
        SetMvpSpriteState(false);
        SetDeathState(false);
        if (!hero) return;

        heroImage.sprite = hero.Sprite;
    }

    /// <summary>
    /// Fills the card from a recorded duel hero: portrait in the card's skin and its items, with
    /// one slot open at level 1 and three above.
    /// </summary>
    public void SetHeroDuel(DuelHeroCard card)
    {
        HeroDataRework hero = card == null ? null : HeroDataManager.Instance.GetHeroByID(card.ID);
        SetHero(hero);
        if (!hero) return;

        SkinData skin = SkinManager.GetHeroSkin(hero.SkinController.HeroSkinID, card.Skin);
        if (skin)
        {
            heroImage.sprite = skin.GetHeroSkin();
        }

        int openSlots = card.Level > 1 ? 3 : 1;
        for (int i = 0; i < itemSlots.Count; i++)
        {
            EndCombatHudHeroItem slot = itemSlots[i];
            string itemID = i < card.Items.Count ? card.Items[i] : null;
            ItemData item = string.IsNullOrEmpty(itemID) ? null : ItemManager.Instance.GetItemByID(itemID);
            if (item)
            {
                slot.SwapItemImage(item.Sprite);
                slot.SetItemData(item);
                slot.SetItemBg(ItemManager.Instance.RarityStringToSpriteBorder(item.GetRarity()));
                continue;
            }

            if (i >= openSlots)
            {
                slot.SetItemDefault();
            }
            else
            {
                slot.SetItemNoone();
            }

            slot.SetItemBg(ItemManager.Instance.rarityBorders[0]);
        }
    }

    public EndCombatHudHeroItem GetItemSlot(int index)
    {
        return index >= 0 && index < itemSlots.Count ? itemSlots[index] : null;
    }

    public void SetBar(Image bar, float fill)
    {
        if (bar) bar.fillAmount = Mathf.Clamp01(fill);
    }

    public void SetBarText(TextMeshProUGUI text, string value)
    {
        if (text) text.text = value;
    }

    /// <summary>
    /// Same bars as the campaign screen, from one duel team's values and totals.
    /// </summary>
    public void SetBarsDuel(float damageDelt, float totalDamage, float damageTaken, float totalTaken, float heal, float totalHeal)
    {
        SetBarShare(damageDeltBar, damageDeltText, damageDelt, totalDamage);
        SetBarShare(damageTakenBar, damageTakenText, damageTaken, totalTaken);
        SetBarShare(healTotalBar, healTotalText, heal, totalHeal);
    }

    private void SetBarShare(Image bar, TextMeshProUGUI text, float value, float total)
    {
        float share = value / Mathf.Max(total, 1);
        SetBar(bar, share);
        SetBarText(text, Mathf.Round(value) + "<color=#333>/" + Mathf.Round(share * 100) + "%</color>");
    }

    public void SetMvpSprite(Sprite sprite)
    {
        if (!mvpImage) return;
        mvpImage.sprite = sprite;
        SetMvpSpriteState(true);
    }

    public void SetMvpSpriteState(bool state)
    {
        if (mvpImage) mvpImage.gameObject.SetActive(state);
    }

    public void SetDeathState(bool dead)
    {
        if (deathOverlay) deathOverlay.SetActive(dead);
        heroImage.color = dead ? deadColor : Color.white;
    }
}
