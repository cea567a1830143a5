/*
 * Picks a zone at Start, from the owner's KrasisMutationZone attribute in duels or from the
 * current combat zone otherwise. It then turns on the matching region pack and applies that zone's
 * skin. The skin ID uses mutation 0 with the zero-based zone index. In Koiland the blood sprite is
 * also set, and in Dreek the mask sprite, with isEnemy passed as the second argument.
 */
using System.Collections.Generic;
using UnityEngine;

public class KrasilingMutation : MonoBehaviour
{
    [SerializeField]
    List<GameObject> regionPacks = new List<GameObject>();

    [SerializeField]
    SpriteRenderer bloodmoonRenderer;
    [SerializeField]
    SpriteMask dreekMask;

    EntityController entityController;
    SkinController skinController;

    void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        skinController = gameObject.GetComponentPlugged<SkinController>();
    }

    void Start()
    {
        ZoneId currentZoneId;
        int MutationZone;

        if (DuelProgressManager.IsGameModeDuel)
        {
            MutationZone = (int)entityController.GetOwner().GetComponent<AttributeController>().GetAttribute("KrasisMutationZone").Value;
            // Unlike in ChompVisualEffect, unlisted duel values give Noone here, which later
            // selects the pack at index 0.
            currentZoneId = MutationZone switch
            {
                1 => ZoneId.Forest,
                2 => ZoneId.Frost,
                3 => ZoneId.Deep,
                4 => ZoneId.Koiland,
                5 => ZoneId.Dreek,
                _ => ZoneId.Noone,
            };
        }
        else
        {
            currentZoneId = CombatManager.Instance.Zone.zoneId;
            // Outside duels an unlisted zone counts as 1.
            MutationZone = currentZoneId switch
            {
                ZoneId.Forest => 1,
                ZoneId.Frost => 2,
                ZoneId.Deep => 3,
                ZoneId.Koiland => 4,
                ZoneId.Dreek => 5,
                _ => 1
            };
        }

        // A 0 is raised to 1, then the value is shifted to zero-based. For example, Frost gives 2,
        // then 1, and the skin ID "bio01".
        if (MutationZone == 0)
            MutationZone = 1;
        MutationZone -= 1;

        #region Region_SkinPack
        // Dreek, Noone and any other unlisted zone take the default branch and reuse the pack at
        // index 0.
        switch (currentZoneId)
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
            default:
                regionPacks.SafeIndex(0).SetActive(true);
                break;
        }
        #endregion

        #region Skin
        // Any original team other than 1 counts as an enemy.
        bool isEnemy = entityController.OriginalTeam != 1;

        SkinData skinData = skinController.GetSkinData();
        int currentMutation = 0; //0 is krasling
        skinController.ChangeExtraID($"bio{currentMutation}{MutationZone}");

        if (currentZoneId == ZoneId.Koiland)
            bloodmoonRenderer.sprite = skinData.GetExtraSkin($"bio{currentMutation}{MutationZone}_blood", isEnemy);

        else if (currentZoneId == ZoneId.Dreek)
            dreekMask.sprite = skinData.GetExtraSkin($"bio{currentMutation}{MutationZone}_mask", isEnemy);
        #endregion
    }
}
