/*
 * Runs one of two effect lists depending on whether a chosen entity currently holds a buff, which
 * is looked up by a string key. Awake settles the key once. Activate then checks either the owner
 * or the target and passes the unchanged target, owner and activator to the chosen list.
 * LoadAttributes feeds both lists, so whichever branch runs has its attributes loaded.
 */
using System.Collections.Generic;

using UnityEngine;

public class BuffConditionalEffect : EffectBase {
    [SerializeField]
    private string buffIdNew = "";

    [SerializeField]
    private BuffId buffId;

    [SerializeField]
    private bool checkSelf;

    [SerializeField]
    private List<EffectBase> effectsConditionTrue = new List<EffectBase>();

    [SerializeField]
    private List<EffectBase> effectsConditionFalse = new List<EffectBase>();

    private void Awake() {
        // An empty string key falls back to the enum id's name, so a non-empty string key takes
        // priority.
        if (buffIdNew == "") {
            buffIdNew = buffId.ToString();
        }
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null) {
        var checkTarget = checkSelf ? owner : target;
        if (!checkTarget) {
            return;
        }

        var targetBuffController = checkTarget.GetComponent<BuffController>();
        if (!targetBuffController) {
            return;
        }

        // Only whether the buff is present matters; the buff that is found is not read.
        var list = targetBuffController.TryGetBuff(buffIdNew, out var buff) ? effectsConditionTrue : effectsConditionFalse;
        foreach (var effect in list) {
            effect.Activate(target, owner, activator);
        }
    }

    public override void LoadAttributes(AttributeController attributeController) {
        foreach (var eff in effectsConditionTrue) {
            eff.LoadAttributes(attributeController);
        }
        foreach (var eff in effectsConditionFalse) {
            eff.LoadAttributes(attributeController);
        }
    }
}
