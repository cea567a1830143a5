/*
 * An effect that ignores its target and owner and triggers the assigned FadeAndDie, doing nothing
 * when none is set. Loading attributes changes nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TriggerFadeAndDieEffect", menuName = "ScriptableObjects/Effects/TriggerFadeAndDieEffect", order = 1)]
public class TriggerFadeAndDieEffect : EffectBase
{
    [SerializeField] private FadeAndDie fadeAndDieRef;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!fadeAndDieRef) return;

        fadeAndDieRef.Activate();
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
