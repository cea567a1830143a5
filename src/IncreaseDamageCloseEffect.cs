using UnityEngine;
/// <summary>
/// Gives the target a new IncreaseDamageCloseBuff carrying the configured id, sprite and duration,
/// with the activating owner as the buff's Owner, so the bonus applies to that owner's damage near
/// it. Nothing happens without both entities and a BuffController on the target.
/// </summary>
public class IncreaseDamageCloseEffect : EffectBase
{
    [SerializeField]
    private string buffId = "IncreaseDamageClose";
    [SerializeField]
    private float buffDuration = 0.5f;
    [SerializeField]
    private Sprite buffSprite;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !owner)
            return;
        BuffController buffController = target.GetComponent<BuffController>();
        if (!buffController)
            return;

        IncreaseDamageCloseBuff buff = new IncreaseDamageCloseBuff()
        {
            Id = buffId,
            Sprite = buffSprite,
            Duration = buffDuration,
            Owner = owner
        };
        buffController.ReceiveBuff(buff, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
