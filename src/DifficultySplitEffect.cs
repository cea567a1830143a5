/*
 * Routes both loading and activation to one of two effect lists. The active list is used in duel
 * mode or when the current difficulty is at least difficultyActive (0–2); otherwise the inactive
 * list is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class DifficultySplitEffect : EffectBase
{
    [Range(0,2)]
    [SerializeField] private int difficultyActive = 2;
    [SerializeField] private List<EffectBase> activeEffects = new();
    [SerializeField] private List<EffectBase> inactiveEffects = new();

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // Both methods evaluate this condition at call time. The list that runs is the one that
        // was loaded only if the mode and difficulty have not changed in between.
        if (DuelProgressManager.IsGameModeDuel || DifficultyManager.Instance.GetDifficulty() >= difficultyActive)
        {
            activeEffects.ForEach(x => x.Activate(target, owner, activator));
        }
        else
        {
            inactiveEffects.ForEach(x => x.Activate(target, owner, activator));
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        if (DuelProgressManager.IsGameModeDuel || DifficultyManager.Instance.GetDifficulty() >= difficultyActive)
        {
            activeEffects.ForEach(x => x.LoadAttributes(attributeController));
        }
        else
        {
            inactiveEffects.ForEach(x => x.LoadAttributes(attributeController));
        }
    }
}
