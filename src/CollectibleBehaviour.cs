/*
 * A pickup that applies its effects to the first qualifying unit whose 2D trigger touches it, then
 * destroys itself. A unit qualifies by team, per targetingType, by carrying every obligatory tag
 * and by carrying none of the banned tags. With autoCollectOnEnd, a victorious end of combat also
 * triggers the effects, with no target. The collected flag ensures the effects fire at most once,
 * whichever path comes first.
 */
using System.Collections.Generic;
using UnityEngine;
public class CollectibleBehaviour : MonoBehaviour
{

    [Tooltip("1: Target enemies | 2: Target allies | 3: Target all")]
    [Range(1,3)]
    [SerializeField]
    private int targetingType=1;
    [SerializeField]
    private bool autoCollectOnEnd;
    [SerializeField]
    private List<string> obligatoryTags=new List<string>();
    [SerializeField]
    private List<string> bannedTags = new List<string>();
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();
    private EntityController entityController;
    private AttributeController attributeController;
    private bool collected;
    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }
    private void OnEnable()
    {
        if(autoCollectOnEnd)
            CombatSpawner.OnBeforeCombatEnd+=ForceActivation;
    }

    private void OnDisable()
    {
        if(autoCollectOnEnd)
            CombatSpawner.OnBeforeCombatEnd -= ForceActivation;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other)
            return;
        if (!other.TryGetComponent(out EntityController target))
            return;
        if (target.Type!=EntityType.Unit)
            return;

        // Type 1 rejects same-team units, type 2 rejects other teams, and type 3 passes both
        // checks, so any team qualifies.
        if (targetingType == 1 && target.Team == entityController.Team)
            return;

        if (targetingType == 2 && target.Team != entityController.Team)
            return;

        // Every listed tag is required, not just one; an empty list skips this check.
        if (!obligatoryTags.IsEmpty()) {
            foreach (string requirement in obligatoryTags) {
                if (!target.IsOfTag(requirement))
                    return;
            }
        }
        
        foreach (string ban in bannedTags) {
            if (target.IsOfTag(ban))
                return;
        }


        TriggerEffects(target);

        // Effects run with the touching unit as target and the pickup itself as owner and
        // activator.
        return;
    }
    private void TriggerEffects(EntityController target)
    {
        if (collected)
            return;
        collected = true;
        foreach (EffectBase effect in effects) {
            effect.LoadAttributes(attributeController);
            effect.Activate(target, entityController, gameObject);
        }
        // The collected flag keeps a second collider from triggering the effects again before the deferred destroy.
        Destroy(gameObject);
    }
    /// <summary>
    /// The handler is added and removed on a static event only when autoCollectOnEnd is set.
    /// </summary>
    private void ForceActivation(bool isVictory)
    {
        if (isVictory)
            TriggerEffects(null);
    }
}
