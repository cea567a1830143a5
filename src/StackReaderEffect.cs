/*
 * Runs activeEffects instead of standardEffects when a counter buff holds at least
 * activationCounter stacks, and leaves the buff unchanged. The check happens either on every
 * Activate, against the owner, or once in LoadAttributes when checkOnLoad is set. The result is
 * stored in active and reused by later activations.
 */
using System.Collections.Generic;

using UnityEngine;

public class StackReaderEffect : EffectBase {
    [SerializeField]
    private string buffId = "consumeStack";

    [SerializeField]
    private bool checkOnLoad;

    [SerializeField]
    private int activationCounter = 3;

    [SerializeField]
    private List<EffectBase> standardEffects;

    [SerializeField]
    private List<EffectBase> activeEffects;

    private BuffController buffController;
    private bool active;

    private void Awake() {
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null) {
        if (!target) {
            return;
        }

        // Without checkOnLoad the owner is needed to look up the buff.
        if (!checkOnLoad && !owner) {
            return;
        }

        if (!checkOnLoad) {
            var buffController = owner.GetComponent<BuffController>();
            active = CheckStacks(buffController);
        }

        foreach (var effect in active ? activeEffects : standardEffects) {
            effect.Activate(target, owner, activator);
        }
    }

    public override void LoadAttributes(AttributeController attributeController) {
        foreach (var eff in standardEffects) {
            eff.LoadAttributes(attributeController);
        }

        foreach (var eff in activeEffects) {
            eff.LoadAttributes(attributeController);
        }

        if (!checkOnLoad) {
            return;
        }

        var buffController = attributeController.GetComponent<BuffController>();
        active = CheckStacks(buffController);
    }

    private bool CheckStacks(BuffController buffController) {
        if (!buffController.TryGetBuff(buffId, out var currentBuff)) {
            return false;
        }

        var reader = (GenericCounterBuff)currentBuff;
        // Same as counter >= activationCounter, so a counter of 3 with a threshold of 3 counts as
        // active.
        return !(reader.counter < activationCounter);
    }
}
