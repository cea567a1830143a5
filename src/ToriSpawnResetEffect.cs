/*
 * Asks ToriSpawner for a respawn on the first activation after each LoadAttributes call. Further
 * activations do nothing until LoadAttributes clears the flag again, and the flag lives on the
 * asset shared by everyone who uses it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ToriSpawnResetEffect", menuName = "ScriptableObjects/Effects/ToriSpawnResetEffect", order = 1)]
public class ToriSpawnResetEffect : EffectBase
{
    private bool used;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (used) return;

        used = true;
        ToriSpawner.Instance.TriggerRespawn();
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        used = false;
    }
}
