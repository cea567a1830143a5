/*
 * An effect that ignores its target and owner and advances the Woodlands quest through the manager
 * singleton each time it fires.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WoodlandsEffect", menuName = "ScriptableObjects/Effects/WoodlandsEffect", order = 1)]
public class WoodlandsEffect : EffectBase
{

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        WoodlandsSynergyManager.Instance.UpdateQuest();
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
