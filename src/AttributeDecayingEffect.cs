/*
 * Builds a fresh AttributeDecayingBuff from its serialized settings on each activation and passes
 * it to the target's BuffController, with the owner as the source.
 */
using UnityEngine;

public class AttributeDecayingEffect : EffectBase
{
    [SerializeField]
    private string buffId = "DecayingHaste";

    [SerializeField]
    private string attributeId = "cdr";

    [SerializeField]
    private float duration = 3f;

    [SerializeField]
    private Sprite buffIcon;

    [SerializeField]
    private float factorStarting = 0.5f;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        // A missing target ends the call before any buff is built.
        if (!target)
            return;

        // Every instance gets the same buffId, so repeated activations carry a matching Id to the
        // target's BuffController.
        var buff = new AttributeDecayingBuff()
        {
            Id = buffId,
            AttributeKey = attributeId,
            Duration = duration,
            Sprite = buffIcon,

            StartingFactor = factorStarting,
        };

        target.GetComponent<BuffController>().ReceiveBuff(buff, owner);
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
