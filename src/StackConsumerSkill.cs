/*
 * Skill that uses activeSkill when a counter buff holds enough stacks, and otherwise falls back to
 * standardSkill. A successful active cast spends activationCounter stacks. Any leftover stacks
 * stay, and at zero the counter may be reset. Awake can seed the buff so stacking starts from a
 * known value.
 */
using UnityEngine;

public class StackConsumerSkill : BaseSkill {
    [SerializeField]
    private string buffId = "consumeStack";

    [SerializeField]
    private int activationCounter = 3;

    [SerializeField]
    private bool resetOnConsume = true;

    [SerializeField]
    private bool startWithStack;

    [SerializeField]
    private Sprite countingSprite;

    [SerializeField]
    private bool resetAtZero;

    [SerializeField]
    private BaseSkill standardSkill;

    [SerializeField]
    private BaseSkill activeSkill;

    private EntityController entityController;
    private BuffController buffController;

    private void Awake() {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();

        if (startWithStack) {
            // With resetAtZero the buff starts at 0 without RemoveOnZero; otherwise it starts at 1
            // with RemoveOnZero set.
            buffController.ReceiveBuff(new GenericCounterBuff(resetAtZero ? 0 : 1, buffId, countingSprite) 
                {RemoveOnZero = !resetAtZero}, entityController);
        }
    }

    public override bool TrySkill(out float cooldown) {
        cooldown = 0f;

        if (buffController.TryGetBuff(buffId, out var currentBuff)) {
            var consumeBuff = (GenericCounterBuff)currentBuff;
            if (consumeBuff.counter >= activationCounter) {
                if (activeSkill.TrySkill(out var temp)) {
                    cooldown = temp;
                    // For example, a counter of 7 with activationCounter 3 drops to 4, which is
                    // still a full set, so the sprite is left alone; a counter of 3 drops to 0 and
                    // reaches the reset branch.
                    consumeBuff.counter -= activationCounter;
                    
                    if (consumeBuff.counter >= activationCounter) {
                        consumeBuff.SetValue(consumeBuff.counter, true);
                        return true;
                    }

                    // Fewer than a full set remain, so the counting sprite comes back.
                    consumeBuff.ChangeSprite(countingSprite);

                    if (consumeBuff.counter > 0) {
                        consumeBuff.SetValue(consumeBuff.counter, true);
                        return true;
                    }

                    // At zero, resetOnConsume puts the counter back to 0 or 1, depending on
                    // resetAtZero.
                    if (resetOnConsume) {
                        consumeBuff.SetValue(resetAtZero ? 0 : 1, true);
                    }
                    
                    return true;
                }
                // When activeSkill fails, the stacks are kept and standardSkill is not tried.
                return false;
            }
        }

        if (!standardSkill) {
            return false;
        }

        // The cooldown from standardSkill is passed through to the caller.
        return standardSkill.TrySkill(out cooldown);
    }
}
