/*
 * Switches this entity's skin to an eating variant for the set duration on each activation, then
 * restores it. At Start it picks a zone, from the KrasisMutationZone attribute in duels or from
 * the combat zone otherwise. It then builds a skin ID from the mutation number and the zero-based
 * zone index. In Koiland and Dreek, the blood overlay sprite or the mask sprite is swapped along
 * with the skin. A new activation stops the running timer and starts a fresh one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChompVisualEffect : EffectBase
{
    [SerializeField]
    private float duration = 3f;

    [SerializeField]
    List<Sprite> gorgedSprites = new List<Sprite>();

    [SerializeField]
    private Sprite bloodmoonGorgedSprite;

    [SerializeField]
    private SpriteRenderer bloodmoonRenderer;

    [SerializeField]
    private SpriteMask dreekMask;

    [SerializeField]
    private Sprite dreekSprite;

    Coroutine endChompRoutine;

    GraphicsContainer graphicsContainer;

    AttributeController attributeController;
    EntityController entityController;
    SkinController skinController;

    Sprite defaultSprite;
    Sprite gorgedSprite;

    Sprite bloodmoonDefaultSprite;

    Sprite dreekDefaultSprite;

    bool isDreek;

    string skinID;
    ZoneId currentZone;

    void Awake()
    {
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        entityController = gameObject.GetComponentPlugged<EntityController>();
        skinController = gameObject.GetComponentPlugged<SkinController>();
    }

    void Start()
    {
        // The mutation value is truncated to an int and becomes the first number in the skin ID.
        int mutation = (int)attributeController.GetAttribute("KrasisMutation").Value;
        int zone;

        if (DuelProgressManager.IsGameModeDuel)
        {
            zone = (int)attributeController.GetAttribute("KrasisMutationZone").Value;
            // In duel mode, attribute values 1 to 5 map to zones, and any other value, including
            // 0, falls back to Forest for currentZone.
            currentZone = zone switch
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
            currentZone = CombatManager.Instance.Zone.zoneId;
            // Outside duels the reverse mapping gives the numeric zone, and an unlisted zone
            // counts as 1.
            zone = currentZone switch
            {
                ZoneId.Forest => 1,
                ZoneId.Frost => 2,
                ZoneId.Deep => 3,
                ZoneId.Koiland => 4,
                ZoneId.Dreek => 5,
                _ => 1
            };
        }

        // A 0 is raised to 1 before the shift to zero-based. For example, mutation 2 in Deep gives
        // zone 3, then 2, and skinID "bio22".
        if (zone == 0)
            zone = 1;
        zone -= 1;

        skinID = $"bio{mutation}{zone}";
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!owner)
            return;
        // Stopping the earlier timer keeps an older coroutine from restoring the normal skin in
        // the middle of a newer chomp.
        if (endChompRoutine != null)
            StopCoroutine(endChompRoutine);

        endChompRoutine = StartCoroutine(EndChompRoutine());
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }

    IEnumerator EndChompRoutine()
    {
        // The skin data is fetched once and used for both the eating sprites and the restored
        // sprites.
        SkinData skinData = skinController.GetSkinData();

        // The "_eat" suffix selects the eating variant. The Koiland blood overlay and the Dreek
        // mask switch to their "_eat" versions as well.
        skinController.ChangeExtraID($"{skinID}_eat");
        if(currentZone == ZoneId.Koiland)
            bloodmoonRenderer.sprite = skinData.GetExtraSkin($"{skinID}_eat_blood", skinController.IsShadow);
        else if(currentZone == ZoneId.Dreek)
            dreekMask.sprite = skinData.GetExtraSkin($"{skinID}_eat_mask", skinController.IsShadow);
        yield return new WaitForSeconds(duration);
        // The ?? fallback gives an empty ID if Start has not yet set skinID.
        skinController.ChangeExtraID(skinID ?? "");
        if (currentZone == ZoneId.Koiland)
            bloodmoonRenderer.sprite = skinData.GetExtraSkin($"{skinID}_blood", skinController.IsShadow);
        else if (currentZone == ZoneId.Dreek)
            dreekMask.sprite = skinData.GetExtraSkin($"{skinID}_mask", skinController.IsShadow);
    }
}
