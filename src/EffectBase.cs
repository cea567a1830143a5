/*
 * Base for effects: Activate applies to a target for an owner, and LoadAttributes reads from an
 * AttributeController.
 */
using UnityEngine;

public abstract class EffectBase : MonoBehaviour
{
    public abstract void Activate(EntityController target, EntityController owner, GameObject activator = null);
    public abstract void LoadAttributes(AttributeController attributeController);
}
