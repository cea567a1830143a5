/*
 * Builds a Krasis unit's look in combat from its mutation and its zone. It turns on the mutation
 * pack for the KrasisMutation value and the region pack for the zone. It sets a skin extra ID in
 * the form bio{mutation}{zoneIndex}. In Koiland it adds a bloodmoon overlay sprite, and in Dreek a
 * mask sprite. In duels the zone comes from the stored KrasisMutationZone attribute. Elsewhere it
 * comes from the current combat zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class KrasisMutation : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> mutationPacks = new();

    [SerializeField]
    private List<GameObject> regionPacks = new();

    [SerializeField]
    private List<Sprite> sprites = new();

    [SerializeField]
    private List<Sprite> spritesEnemy = new();

    [SerializeField]
    private List<Sprite> bloodmoonSprites = new();

    [SerializeField]
    private List<Sprite> bloodmoonSpritesEnemy = new();

    [SerializeField]
    private List<Sprite> dreekSprites = new();

    [SerializeField]
    private SpriteRenderer bloodmoonRenderer;

    [SerializeField]
    private SpriteMask dreekMask;

    private EntityController entityController;
    private AttributeController attributeController;
    private GraphicsContainer graphicsContainer;

    private SkinController skinController;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        skinController = gameObject.GetComponentPlugged<SkinController>();
    }

    private void Start()
    {
        //Get Mutation
        int mutation = (int)attributeController.GetAttribute("KrasisMutation").Value;

        //Set Mutation Pack
        GameObject mutationPack = mutationPacks.SafeIndex(mutation);
        mutationPack.SetActive(true);

        //Get MutationZone
        ZoneId zoneId;
        int mutationZone;

        // Both branches agree on the mapping Forest=1, Frost=2, Deep=3, Koiland=4, Dreek=5.
        // Unknown values fall back to Forest or 1.
        if (DuelProgressManager.IsGameModeDuel)
        {
            // In duels the zone is read from the unit's own attribute rather than the combat zone.
            mutationZone = (int)attributeController.GetAttribute("KrasisMutationZone").Value;
            zoneId = mutationZone switch
            {
                1 => ZoneId.Forest,
                2 => ZoneId.Frost,
                3 => ZoneId.Deep,
                4 => ZoneId.Koiland,
                5 => ZoneId.Dreek,
                _ => ZoneId.Forest,
            };
        }
        else
        {
            zoneId = CombatManager.Instance.Zone.zoneId;

            mutationZone = zoneId switch
            {
                ZoneId.Forest => 1,
                ZoneId.Frost => 2,
                ZoneId.Deep => 3,
                ZoneId.Koiland => 4,
                ZoneId.Dreek => 5,
                _ => 1,
            };
        }

        // A stored zone of 0 means unset. It is treated as Forest's 1 so that the decrement below
        // never yields -1.
        if (mutationZone == 0)
        {
            mutationZone = 1;
        }

        // Converts the 1-based zone to a 0-based index, the same index used for regionPacks. For
        // example, Koiland gives 4, then 3, so the extra ID becomes "bio{mutation}3".
        mutationZone--;

        //Set RegionPack
        switch (zoneId)
        {
            case ZoneId.Forest:
                regionPacks.SafeIndex(0).SetActive(true);
                break;

            case ZoneId.Frost:
                regionPacks.SafeIndex(1).SetActive(true);
                break;

            case ZoneId.Deep:
                regionPacks.SafeIndex(2).SetActive(true);
                break;

            case ZoneId.Koiland:
                regionPacks.SafeIndex(3).SetActive(true);
                break;

            case ZoneId.Dreek:
                regionPacks.SafeIndex(4).SetActive(true);
                break;

            default:
                regionPacks.SafeIndex(0).SetActive(true);
                break;
        }

        //Set Renderers
        bool isEnemy = entityController.OriginalTeam != 1;

        // This local, named skinController, holds the SkinData from the SkinController field,
        // which is reached through this.
        SkinData skinController = this.skinController.GetSkinData();
        this.skinController.ChangeExtraID($"bio{mutation}{mutationZone}");

        // Only Koiland gets a bloodmoon sprite, keyed "bio{m}{z}_blood". Every other zone sets the
        // renderer's sprite to null.
        Sprite bloodmoonSprite = zoneId == ZoneId.Koiland ? skinController.GetExtraSkin($"bio{mutation}{mutationZone}_blood", isEnemy) : null;
        bloodmoonRenderer.sprite = bloodmoonSprite;

        // Only Dreek gets a mask sprite, keyed "bio{m}{z}_mask". Other zones set it to null.
        Sprite dreekSprite = zoneId == ZoneId.Dreek ? skinController.GetExtraSkin($"bio{mutation}{mutationZone}_mask", isEnemy) : null;
        dreekMask.sprite = dreekSprite;
    }
}
