/*
 * Casts moveSkill on every player move input. A static SetCharges fires activeSkill when charges
 * reach 50 and deactiveSkill when they fall below 50. The static flag makes each of these fire
 * only on a crossing. Start waits two frames before subscribing to input.
 */
using UnityEngine;

public class MythicKoiController : MonoBehaviour {
    private static MythicKoiController Instance;

    private static bool active;

    [SerializeField] private BaseSkill moveSkill, activeSkill, deactiveSkill;

    private void Awake() {
        Instance = this;
    }

    private System.Collections.IEnumerator Start() {
        yield return null;
        yield return null;

        PlayerInputMovement.OnPlayerMoveInput += Cast;
    }

    private void OnDisable() {
        PlayerInputMovement.OnPlayerMoveInput -= Cast;
    }

    private void Cast() {
        moveSkill.TrySkill(out _);
    }

    public static void SetCharges(float charges) {
        // For example, going from 49 to 50 casts activeSkill once, another call at 60 does
        // nothing, and a later 40 casts deactiveSkill.
        if (charges >= 50 && !active) {
            active = true;
            Instance.activeSkill.TrySkill(out _);
        }
        else if (charges < 50 && active) {
            active = false;
            Instance.deactiveSkill.TrySkill(out _);
        }
    }
}
