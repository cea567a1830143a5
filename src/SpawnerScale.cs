/*
 * At Start, raises an entity's attributes with the bonus for the current map tier, then adds the
 * loop bonus once for each count of MapGlobalInfo.currentLoop. The scaling can be limited to one
 * difficulty and can force a level first. Values go through AddAttributeValue, so they stack on
 * what the entity already has.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnerScale : MonoBehaviour
{
    /// <summary>
    /// -1 applies the scaling on every difficulty. Any other value limits it to that exact
    /// difficulty.
    /// </summary>
    [SerializeField] private int difficultyScale = -1;
    /// <summary>
    /// -1 keeps the entity's level. Otherwise the level is set before the tier bonuses are added.
    /// </summary>
    [SerializeField] private int levelOverride = -1;
    [SerializeField] private AttributeController attributeController;
    [SerializeField] private List<AttKeyValue> tier1Attributes = new();
    [SerializeField] private List<AttKeyValue> tier2Attributes = new();
    [SerializeField] private List<AttKeyValue> tier3Attributes = new();
    [SerializeField] private List<AttKeyValue> tier4Attributes = new();
    [SerializeField] private List<AttKeyValue> loopAttributes = new()
    {
        new("armor", new(1, 0)),
        new("hp", new(10, 0)),
        new("ap", new(3, 0)),
        new("ad", new(3, 0)),
    };


    private void Awake()
    {
        // An inspector reference takes precedence; otherwise the controller on this object is
        // used.
        if (!attributeController) attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        if (difficultyScale != -1)
        {
            if (difficultyScale != DifficultyManager.Instance.GetDifficulty()) return;
        }

        if (levelOverride != -1) attributeController.SetLevel(levelOverride);
        switch (MapGlobalInfo.GetCurrentTier())
        {
            case MapGlobalInfo.GameplayTier.Tier1:
                tier1Attributes.ForEach(x => attributeController.AddAttributeValue(x.Key, x.Value));
                break;
            case MapGlobalInfo.GameplayTier.Tier2:
                tier2Attributes.ForEach(x => attributeController.AddAttributeValue(x.Key, x.Value));
                break;
            case MapGlobalInfo.GameplayTier.Tier3:
                tier3Attributes.ForEach(x => attributeController.AddAttributeValue(x.Key, x.Value));
                break;
            case MapGlobalInfo.GameplayTier.Tier4:
                tier4Attributes.ForEach(x => attributeController.AddAttributeValue(x.Key, x.Value));
                break;
            // Any tier outside Tier1–Tier4 gets no tier bonus, but the loop bonus below still
            // applies.
            default:
                break;
        }

        // Duel mode gets the tier bonus but never the loop bonus.
        if (DuelProgressManager.IsGameModeDuel) return;
        // The loop bonus stacks linearly. With currentLoop 2, the defaults add armor (1, 0) twice,
        // hp (10, 0) twice, and ap and ad (3, 0) twice each.
        for (var i = 0; i < MapGlobalInfo.currentLoop; i++)
        {
            loopAttributes.ForEach(x => attributeController.AddAttributeValue(x.Key, x.Value));
        }
    }
}
