/*
 * Adds tagToAdd to the target's tag list, checking IsOfTag first so the same tag is never added
 * twice.
 */
using UnityEngine;

public class RealTaggerEffect : EffectBase
{
    [SerializeField]
    private string tagToAdd = "dum";

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (target && target.IsOfTag(tagToAdd) == false)
            target.Tags.Add(tagToAdd);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
