/*
 * An effect that gives the target a new MythicFiveHeadBuff carrying the serialized sprite, through
 * its BuffController. A missing target does nothing.
 */
using UnityEngine;

public class MythicFiveHeadBuffEffect : EffectBase
{
    [SerializeField] private Sprite sprite;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        target.gameObject.GetComponentPlugged<BuffController>().ReceiveBuff(new MythicFiveHeadBuff()
        {
            Sprite = sprite
        }, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
