/*
 * Switches a hero's sprite override by party slot once the hero reaches a set level. Start applies
 * the current level and then subscribes to level and party-hero changes. Both handlers store their
 * value and call ChangeSprite, which acts only when a party hero and a high enough level are both
 * known.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopSpriteChanger : MonoBehaviour
{
    /// <summary>
    /// One override ID per party slot, chosen by the party hero's Index.
    /// </summary>
    [SerializeField]
    private List<string> spritesOverrideIDs = new List<string>()
    {
        "",
        "",
        "",
        ""
    };
    [SerializeField]
    private int levelUnlock = 3;
    private HeroDataRework heroData;
    private TooltipAttributeOperator tooltipAttributeOperator;
    private PartyHero partyHero;
    /// <summary>
    /// Stays at -1 until the first level arrives, which keeps it below any non-negative
    /// levelUnlock.
    /// </summary>
    private int currentLevel = -1;

    private void Awake()
    {
        this.heroData = this.gameObject.GetComponentPlugged<HeroDataRework>();
        this.tooltipAttributeOperator = this.gameObject.GetComponentPlugged<TooltipAttributeOperator>();
    }

    private void Start()
    {
        this.OnLevelChange(this.heroData.Level);
        this.heroData.OnLevelChange += new System.Action<int>(this.OnLevelChange);
        this.tooltipAttributeOperator.OnPartyHeroChange += new System.Action<PartyHero>(this.OnPartyHeroChange);
    }

    private void OnPartyHeroChange(PartyHero partyHero)
    {
        this.partyHero = partyHero;
        this.ChangeSprite();
    }

    private void OnLevelChange(int level)
    {
        this.currentLevel = level;
        this.ChangeSprite();
    }

    private void ChangeSprite()
    {
        // With levelUnlock 3, level 2 does nothing, while level 3 with Index 1 picks the second
        // ID. An Index of -1 is skipped.
        if (!(bool) (Object) this.partyHero || this.currentLevel < this.levelUnlock || this.partyHero.Index == -1)
            return;
        this.heroData.SpriteOverrideID = this.spritesOverrideIDs.SafeIndex<string>(this.partyHero.Index);
        this.partyHero.RefreshImage();
    }
}
