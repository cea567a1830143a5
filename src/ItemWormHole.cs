using UnityEngine;
/// <summary>
/// Spawns the exit-point object at a random world position within ±SpawnOffset on each axis, with
/// no parent. If the object carries a PredifinedTargeterSkill, its target is overridden to the
/// affected unit. The unit then receives a DisarmBuff for duration. Finally the exit point is
/// activated, after its target override is already set.
/// </summary>
public class ItemWormHole : EffectBase
{
    [SerializeField]
    private GameObject exitPointReference;
    [SerializeField]
    private float duration = 0.5f;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        Vector2 spawnOffset = CombatSpawner.Instance.SpawnOffset;
        Vector3 exitPosition = new Vector3(Random.Range(-spawnOffset.x, spawnOffset.x), Random.Range(-spawnOffset.y, spawnOffset.y));
        GameObject exitPoint = Instantiate(exitPointReference, exitPosition, Quaternion.identity, null);
        if (exitPoint.TryGetComponent(out PredifinedTargeterSkill targeterSkill))
            targeterSkill.OverrideTarget(target);

        target.GetComponent<BuffController>().ReceiveBuff(new DisarmBuff() { Duration = duration }, owner);
        exitPoint.SetActive(true);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
