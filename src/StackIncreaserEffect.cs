/*
 * Adds stacks to a counter buff on the owner, creating the buff on first use. It fires one effect
 * list for the first stack, one for each gain below activationCounter, and one for reaching that
 * count. A maxCounter above zero lets stacks grow past activationCounter up to that cap; otherwise
 * the counter is cleared once it reaches the threshold.
 */
using System.Collections.Generic;

using UnityEngine;

public class StackIncreaserEffect : EffectBase {
    [SerializeField]
    private string buffId = "consumeStack";

    [SerializeField]
    private bool canHitZero;

    [SerializeField]
    private int stacksIncreased = 1;

    [SerializeField]
    private int activationCounter = 3;

    [SerializeField]
    private int maxCounter = -1;
    
    [SerializeField]
    private List<EffectBase> stacksFirst = new List<EffectBase>();

    [SerializeField]
    private List<EffectBase> stacksGain = new List<EffectBase>();

    [SerializeField]
    private List<EffectBase> stacksMax = new List<EffectBase>();

    [SerializeField]
    private Sprite countingSprite;

    [SerializeField]
    private Sprite activeSprite;

    private int targetCount;
    private bool isMultCharge;

    private void Awake() {
        // With maxCounter -1 and activationCounter 3 the target is 3; with maxCounter 5 the target
        // is 5, and stacks are kept after reaching activationCounter.
        isMultCharge = maxCounter > 0;
        targetCount = isMultCharge ? maxCounter : activationCounter;
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null) {
        if (!owner) {
            return;
        }

        var buffController = owner.GetComponent<BuffController>();
        if (buffController.TryGetBuff(buffId, out var currentBuff)) {
            Stack((GenericCounterBuff)currentBuff, target, owner);
            return;
        }

        // A new buff starts at stacksIncreased without going through Stack, so the first hit fires
        // only stacksFirst, even when it already reaches activationCounter.
        buffController.ReceiveBuff(new GenericCounterBuff(canHitZero ? 0 : 1, buffId, countingSprite) {
            counter = stacksIncreased, 
            RemoveOnZero = !canHitZero,
            maxCounter = maxCounter
        }, owner);

        stacksFirst.ForEach(x => x.Activate(target, owner));
    }

    public override void LoadAttributes(AttributeController attributeController) {
    }

    private void Stack(GenericCounterBuff counterBuff, EntityController target, EntityController owner) {
        // At or above the target count, no stacks are added and no effects fire.
        if (counterBuff.counter >= targetCount) {
            return;
        }

        counterBuff.AddValue(stacksIncreased);

        // When multi-charge is on, every gain at or above activationCounter fires stacksMax again:
        // with activationCounter 3 and maxCounter 5 it fires at 3, 4 and 5.
        if (counterBuff.counter < activationCounter) {
            stacksGain.ForEach(x => x.Activate(target, owner));
            return;
        }

        stacksMax.ForEach(x => x.Activate(target, owner));

        if (activeSprite) {
            counterBuff.ChangeSprite(activeSprite);
        }

        if (!isMultCharge) {
            counterBuff.ClearCounter();
        }
    }
}
