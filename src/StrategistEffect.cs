/*
 * An effect asset that gives the target a "Strategist" DamageModifierBuff with damageFactor for
 * duration seconds, credited to the owner. A missing target is ignored, and loading attributes
 * changes nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StrategistEffect", menuName = "ScriptableObjects/Effects/StrategistEffect", order = 1)]

public class StrategistEffect : EffectBase
{
    [SerializeField] private float duration = 10;
    [SerializeField] private float damageFactor = 0.5f;
    [SerializeField] private Sprite buffIcon;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        target.GetComponent<BuffController>().ReceiveBuff(new DamageModifierBuff(damageFactor, duration, buffIcon, "Strategist"), owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
