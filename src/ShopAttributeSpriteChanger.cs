/*
 * Chooses a skin id for a shop hero from the value of the attName attribute and writes it to
 * SpriteOverrideID, then refreshes the hero's image. It runs when that attribute changes or when
 * the tooltip reports a new PartyHero. It does nothing until a PartyHero has been received.
 */
using System.Collections.Generic;
using UnityEngine;

    public class ShopAttributeSpriteChanger : MonoBehaviour
    {
        [SerializeField] private string attName = "armor";
        [SerializeField] private List<float> breakpoints = new List<float>{0,2,10};
        [SerializeField] private List<string> skinIDs = new List<string>();
        [SerializeField] private List<Sprite> sprites = new List<Sprite>();

        private AttributeController attributeController;
        private TooltipAttributeOperator tooltipAttributeOperator;
        private PartyHero partyHero;
        private HeroDataRework heroData;

        private void Awake()
        {
            attributeController = gameObject.GetComponentPlugged<AttributeController>();
            heroData = gameObject.GetComponentPlugged<HeroDataRework>();
            tooltipAttributeOperator = gameObject.GetComponentPlugged<TooltipAttributeOperator>();
        }

        private void Start()
        {
            attributeController.OnAttributeChange += AttChange;
            tooltipAttributeOperator.OnPartyHeroChange += OnPartyHeroChange;
        }

        void OnPartyHeroChange(PartyHero partyHero)
        {
            this.partyHero = partyHero;
            ChangeSprite();
        }

        void AttChange(string attKey)
        {
            if(attName != attKey)
            {
                return;
            }

            ChangeSprite();
        }

        void ChangeSprite()
        {
            if(!partyHero)
            {
                return;
            }

            AttributeValue att = attributeController.GetAttribute(attName);

            // Finds the tier: id stops at the first breakpoint above the value, and id - 1 is the
            // tier. With {0, 2, 10}, a value of 1 gives tier 0, a value of 2 or 5 gives tier 1,
            // and 12 gives tier 2. A value equal to a breakpoint belongs to the higher tier, and
            // breakpoints[0] is never compared.
            int id = 1;
            for(;id < breakpoints.Count; id++)
            {
                if(breakpoints[id] > att.Value)
                {
                    break;
                }
            }

            // skinIDs is indexed by tier, one entry for each breakpoint.
            heroData.SpriteOverrideID = skinIDs.SafeIndex(id - 1);
            partyHero.RefreshImage();
        }
    }
