/*
 * Runs activeEffects instead of standardEffects when a counter buff has reached exactly
 * activationCounter, and consumes that buff. The check happens either on every Activate, against
 * the owner, or once in LoadAttributes when consumeOnLoad is set. The result is stored in active
 * and reused by later activations.
 */
using System.Collections.Generic;

using UnityEngine;

public class StackConsumerEffect : EffectBase {
    [SerializeField]
    private string buffId = "consumeStack";

    [SerializeField]
    private bool consumeOnLoad;

    [SerializeField]
    private bool resetOnConsume = true;

    [SerializeField]
    private int activationCounter = 3;

    [SerializeField]
    private Sprite countingSprite;

    [SerializeField]
    private List<EffectBase> standardEffects;

    [SerializeField]
    private List<EffectBase> activeEffects;

    private bool active;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null) {
        if (!target) {
            return;
        }

        // Without consumeOnLoad the owner is needed to look up the buff.
        if (!consumeOnLoad && !owner) {
            return;
        }

        if (!consumeOnLoad) {
            var buffController = owner.GetComponent<BuffController>();
            // An owner without a BuffController is not handled here.
            active = ConsumeStacks(buffController);
        }

        (active ? activeEffects : standardEffects).ForEach(x => x.Activate(target, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController) {
        standardEffects.ForEach(x => x.LoadAttributes(attributeController));
        activeEffects.ForEach(x => x.LoadAttributes(attributeController));

        if (!consumeOnLoad) {
            return;
        }

        var buffController = attributeController.GetComponent<BuffController>();
        active = ConsumeStacks(buffController);
    }

    private bool ConsumeStacks(BuffController buffController) {
        if (buffController.TryGetBuff(buffId, out var currentBuff)) {
            var consumeBuff = (GenericCounterBuff)currentBuff;
            // Only an exact match consumes, so a counter of 4 with activationCounter 3 does not.
            // Consuming sets the counter to 1 when resetOnConsume is set, otherwise to 0, and
            // swaps in countingSprite.
            if (consumeBuff.counter == activationCounter) {
                consumeBuff.ChangeSprite(countingSprite);
                consumeBuff.SetValue(resetOnConsume ? 1 : 0, true);
                return true;
            }
        }
        return false;
    }
}
