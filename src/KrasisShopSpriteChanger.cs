/*
 * Keeps a Krasis hero's shop sprite in step with its mutation and zone. It also shows the mutation
 * selector once the hero reaches level 3 without a mutation. Outside duels, DefineZone stores the
 * current combat zone in KrasisMutationZone. SwapSprite turns both attributes into PetSpriteID and
 * refreshes the party and shop images. ShowSelector creates a MutationSelectionController beside
 * the party hero. Choosing a mutation writes KrasisMutation, which brings AttributeChange back
 * into SwapSprite.
 */
using UnityEngine;

public class KrasisShopSpriteChanger : MonoBehaviour
{
    [SerializeField]
    private MutationSelectionController mutationSelector;

    private HeroDataRework heroData;
    private AttributeController attributeController;
    private TooltipAttributeOperator tooltipAttributeOperator;

    private PartyHero partyHero;
    private bool isLevel3;

    private MutationSelectionController selectorRef;

    private void Awake()
    {
        heroData = gameObject.GetComponentPlugged<HeroDataRework>();
        tooltipAttributeOperator = gameObject.GetComponentPlugged<TooltipAttributeOperator>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        // The zone is stored before the first sprite swap, so the sprite ID uses the current zone.
        DefineZone();

        SwapSprite();

        tooltipAttributeOperator.OnPartyHeroChange += OnPartyHeroChange;
        tooltipAttributeOperator.OnSetSold += SetSold;
        attributeController.OnAttributeChange += AttributeChange;

        // Runs the level check once for the current level before subscribing, so a hero already at
        // level 3 is handled.
        OnLevelChange(heroData.Level);
        heroData.OnLevelChange += OnLevelChange;
    }

    private void OnEnable()
    {
        if (ZonesManager.Instance)
        {
            ZonesManager.Instance.OnCurrentZoneChange += OnZoneChange;
        }
    }

    private void OnDisable()
    {
        if (ZonesManager.Instance)
        {
            ZonesManager.Instance.OnCurrentZoneChange -= OnZoneChange;
        }
    }

    private void OnZoneChange()
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            return;
        }

        DefineZone(true);

        SwapSprite();
    }

    /// <summary>
    /// Without trample it writes only when the stored zone is still 0. A zone change passes trample
    /// so the stored zone follows the map. Unknown zones store 0, which SwapSprite treats as
    /// Forest.
    /// </summary>
    private void DefineZone(bool trample = false)
    {
        if (DuelProgressManager.IsGameModeDuel)
        {
            return;
        }

        if (!trample && attributeController.GetAttribute("KrasisMutationZone").Value != 0)
        {
            return;
        }

        // With no combat manager or zone, Forest is used.
        ZoneId zoneId = CombatManager.Instance?.Zone ? (ZoneId)CombatManager.Instance.Zone.zoneId : ZoneId.Forest;

        int mutationZone = zoneId switch
        {
            ZoneId.Forest => 1,
            ZoneId.Frost => 2,
            ZoneId.Deep => 3,
            ZoneId.Koiland => 4,
            ZoneId.Dreek => 5,
            _ => 0,
        };

        attributeController.SetAttribute("KrasisMutationZone", new AttributeValue(mutationZone));
    }

    private void OnPartyHeroChange(PartyHero partyHero)
    {
        this.partyHero = partyHero;

        ShowSelector();
    }

    private void AttributeChange(string attKey)
    {
        // Only the two Krasis attributes affect the sprite ID.
        if (attKey != "KrasisMutation" && attKey != "KrasisMutationZone")
        {
            return;
        }

        SwapSprite();
    }

    private void OnLevelChange(int currentLevel)
    {
        // Once set, isLevel3 stays true.
        if (currentLevel < 3)
        {
            return;
        }

        isLevel3 = true;

        ShowSelector();
    }

    private void ShowSelector()
    {
        // Any existing selector is destroyed first, so at most one exists for this hero.
        if (selectorRef)
        {
            Destroy(selectorRef.gameObject);
        }

        int mutation = (int)attributeController.GetAttribute("KrasisMutation").Value;

        // The selector appears only for a level-3 hero with mutation 0 that has a party hero to
        // attach to.
        if (!isLevel3 || mutation != 0 || !partyHero)
        {
            return;
        }

        // The selector is parented beside the party hero and writes into this hero's attribute
        // controller.
        selectorRef = Instantiate(mutationSelector, partyHero.transform.position, Quaternion.identity, partyHero.transform.parent);
        selectorRef.AttributeController = attributeController;
        selectorRef.SetUp(partyHero);

        selectorRef.gameObject.SetActive(true);
    }

    private void SetSold(PartyHero partyHero)
    {
        // Sales of other heroes are ignored.
        if (partyHero != this.partyHero)
        {
            return;
        }

        if (selectorRef)
        {
            Destroy(selectorRef.gameObject);
        }
    }

    private void SwapSprite()
    {
        int mutation = (int)attributeController.GetAttribute("KrasisMutation").Value;

        int mutationZone = (int)attributeController.GetAttribute("KrasisMutationZone").Value;

        // As in combat, 0 is read as zone 1, then shifted to a 0-based index.
        if (mutationZone == 0)
        {
            mutationZone = 1;
        }

        mutationZone--;

        // Index 4, which is Dreek, uses the "_maskless" sprite. For example, mutation 2 in Dreek
        // gives "bio24_maskless", and mutation 1 in Frost gives "bio11".
        string suffix = mutationZone == 4 ? "_maskless" : "";
        string newPetSpriteID = $"bio{mutation}{mutationZone}{suffix}";
        heroData.PetSpriteID = newPetSpriteID;

        if (partyHero)
        {
            partyHero.RefreshImage();
        }

        if (tooltipAttributeOperator.CurrentShopHero)
        {
            tooltipAttributeOperator.CurrentShopHero.RefreshImage();
        }
    }
}
