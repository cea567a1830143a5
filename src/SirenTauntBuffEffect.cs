/*
 * Gives a non-boss target a SirenTauntBuff that pulls it to the activator's position, or to the
 * owner's position when no activator is passed. The buff lasts for the serialized duration plus
 * the "duration" attribute read at the last LoadAttributes, or for the bare duration set in Start
 * if nothing has been loaded.
 */
using UnityEngine;

public class SirenTauntBuffEffect : EffectBase
{
    [SerializeField]
    private float duration = -1f;

    [SerializeField]
    private Sprite buffIcon;

    [SerializeField]
    private SirenTauntMovement tauntMovement;

    private float durationFinal;

    private void Start()
    {
        durationFinal = duration;
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || target.IsOfTag("boss"))
            return;
        
        var taunt = new SirenTauntBuff()
        {
            Sprite = buffIcon,
            Duration = this.durationFinal,
            TauntMovementRef = tauntMovement,
            TauntPosition = (activator ?? owner.gameObject).transform.position,
        };

        target.GetComponent<BuffController>().ReceiveBuff(taunt, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Example: duration 2 and attribute 1.5 give 3.5. The default -1 with no attribute stays
        // below zero, so the buff's countdown never starts.
        durationFinal = duration + attributeController.GetAttribute("duration");
    }
}
