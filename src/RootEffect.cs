/*
 * Applies a root buff to a target for a computed duration, with bosses getting a third of it or
 * being skipped entirely. LoadAttributes must run before Activate, because it sets durationFinal
 * from the base duration plus the owner's "duration" attribute.
 */
using UnityEngine;

public class RootEffect : EffectBase
{
    [SerializeField] private Sprite buffIcon;

    [SerializeField] AttributeValue durationBase = new AttributeValue();
    [SerializeField] float durationBaseNew = -1;
    [SerializeField] bool hardStop;
    [SerializeField] bool ignoreBoss;
    [SerializeField] string overrideBuffID = "";

    float durationFinal;


    private void Start()
    {
        // A nonzero legacy AttributeValue overrides durationBaseNew and logs that it is
        // deprecated.
        if (durationBase.Value == 0) return;
        durationBaseNew = durationBase.Value;
        print("DEPRECATED DURATION AS ATTVALUE " + gameObject.name);
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target) return;

        bool targetIsBoss = target.Tags.Contains("boss");
        if (ignoreBoss && targetIsBoss) return;


        BuffController targetController = target.GetComponent<BuffController>();


        RootBuff newBuff = new RootBuff
        {
            Duration = targetIsBoss ? durationFinal / 3f : durationFinal,
            HardStop = hardStop,
            Sprite = buffIcon,
        };

        if (overrideBuffID != "") newBuff.Id = overrideBuffID;

        targetController.ReceiveBuff(newBuff, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Uses whatever durationBaseNew holds at call time; e.g. a base of 2 plus an attribute of
        // 1 gives 3.
        durationFinal = durationBaseNew + attributeController.GetAttribute("duration");
    }
}
