/*
 * Once its host has stayed still for stillDelay seconds, fires a start effect and then repeats a
 * skill, waiting out each try's reported cooldown. Movement by an enemy-team host, or player
 * movement input, restarts the routine. The restart also drops the slow, which is applied once 20%
 * of the wait has passed.
 */
using System.Collections;

using UnityEngine;

public class KeepCastingAfterStillLego : MonoBehaviour {
    [SerializeField]
    private float stillDelay = 3f;

    [SerializeField]
    private BaseSkill castingSkill;

    [SerializeField]
    private FXEffect onStartEffect;

    private float showDelayPct = 0.2f;

    private EntityController entityController;
    private MovementController movementController;
    private BuffController buffController;
    private Coroutine castingRoutineRef;
    private GenericAttributeBuff slowRef;

    private void Awake() {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        movementController = gameObject.GetComponentPlugged<MovementController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private void OnEnable() {
        // Only enemy-team hosts listen for movement; other hosts just run the routine that Start
        // launches.
        if (entityController.Team != (int)TeamId.Enemy) {
            return;
        }
        PlayerInputMovement.OnPlayerMoveInput += ResetCasting;
        movementController.OnMove += ResetCasting;
    }

    private void OnDisable() {
        if (entityController.Team != (int)TeamId.Enemy) {
            return;
        }
        PlayerInputMovement.OnPlayerMoveInput -= ResetCasting;
        movementController.OnMove -= ResetCasting;
    }

    private IEnumerator Start() {
        yield return null;

        ResetCasting();
    }

    private void ResetCasting() {
        if (castingRoutineRef != null) {
            StopCoroutine(castingRoutineRef);
        }
        RemoveSlow();
        castingRoutineRef = StartCoroutine(CastingRoutine());
    }

    private IEnumerator CastingRoutine() {
        float timer = stillDelay;
        while(timer > 0f) {
            yield return null;
            timer -= Time.deltaTime;
            // Elapsed fraction: with stillDelay 3, timer 2.1 gives 0.3, which is past the 0.2
            // threshold.
            var value = -1f * ((timer - stillDelay) / stillDelay);
            if ( value > showDelayPct) {
                AddSlow();
            }
        }
        onStartEffect?.Activate();
        // The slow stays on while the skill repeats, and only a restart removes it.
        while(true) {
            castingSkill.TrySkill(out var cooldown);
            // A cooldown of 0 still yields, so the loop does not spin within a single frame.
            yield return new WaitForSeconds(cooldown);
        }
    }

    private void AddSlow() {
        if(slowRef != null) {
            return;
        }
        slowRef = new GenericAttributeBuff{
            Id = "CastOnStillSlow",
            AttributeKey = "mSlow",
            AttributeValue = new AttributeValue(0f,10f),
            Duration = -1f
        };
        buffController.ReceiveBuff(slowRef,entityController);
    }
    private void RemoveSlow() {
        if (slowRef == null) {
            return;
        }
        buffController.RemoveBuff("CastOnStillSlow");
        slowRef = null;
    }
}
