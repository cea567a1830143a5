using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Gives the target a timed EmptyBuff with buffId and duration. While the buff is active its id
/// sits in the target's DebuffImmunitySources set, and removing the buff takes it out again. A null
/// target does nothing.
/// </summary>
public class DebuffImmunityEffect : EffectBase
{
    [SerializeField]
    private string buffId="DebuffImmunityBuff";
    [SerializeField]
    private float duration = 3f;


    public override void Activate(EntityController target,
        EntityController owner,
        GameObject activator = null)
    {
        if (!target)
            return;
        BuffController buffController = target.GetComponent<BuffController>();

        EmptyBuff debuffImmunity = new EmptyBuff(buffId,null, duration);
        // Both actions capture this target's BuffController and this buff instance, so removal
        // edits the same set the activation filled.
        debuffImmunity.OnActivateAction = () => buffController.DebuffImmunitySources.Add(debuffImmunity.Id);
        debuffImmunity.OnRemoveAction = () => buffController.DebuffImmunitySources.Remove(debuffImmunity.Id);
        buffController.ReceiveBuff(
           debuffImmunity,
           owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
