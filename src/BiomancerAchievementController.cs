/*
 * Reports the hero's Biomancer variant to AchievementManager.OnBiomancerVariant. It fires when the
 * hero enters the party outside a load, or when its KrasisMutation attribute changes. Event
 * subscriptions follow the component's enabled state.
 */
using UnityEngine;

public class BiomancerAchievementController : MonoBehaviour
{
    private TooltipAttributeOperator tooltipAttributeOperator;
    private AttributeController attributeController;

    private void Awake()
    {
        tooltipAttributeOperator = gameObject.GetComponentPlugged<TooltipAttributeOperator>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void OnEnable()
    {
        tooltipAttributeOperator.OnEnterParty += TriggerAchievement;
        attributeController.OnAttributeChange += TriggerAchievement;
    }

    private void OnDisable()
    {
        tooltipAttributeOperator.OnEnterParty -= TriggerAchievement;
        attributeController.OnAttributeChange -= TriggerAchievement;
    }

    private void TriggerAchievement(bool isLoad)
    {
        if (isLoad)
        {
            return;
        }

        TriggerAchievement();
    }

    private void TriggerAchievement(string attKey)
    {
        if (attKey != "KrasisMutation")
        {
            return;
        }

        TriggerAchievement();
    }

    private void TriggerAchievement()
    {
        // The variant key is the mutation value followed directly by the zone value. For example,
        // mutation 2 and zone 3 give "23".
        string biomancerVariant = $"{attributeController.GetAttribute("KrasisMutation").Value}";
        biomancerVariant += $"{attributeController.GetAttribute("KrasisMutationZone").Value}";

        AchievementManager.OnBiomancerVariant?.Invoke(biomancerVariant);
    }
}
