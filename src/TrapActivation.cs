/*
 * Switches a trap's sprite to its open look one second after start, using the level-3 sprite when
 * the host's level is above 1, and plays an optional sound at the same moment. When skillTrigger
 * reports an activation, the trap object is destroyed.
 */
using System.Collections;

using UnityEngine;

using Audio;

public class TrapActivation : MonoBehaviour {
    [SerializeField]
    private string trapOpenSpriteID = "Trap_Open";

    [SerializeField]
    private string trapOpenSpriteIDLevel3 = "Trap_Open_Lvl3";

    [SerializeField]
    private BaseSkill skillTrigger;

    [SerializeField]
    private GameObject trapObject;

    [SerializeField]
    private Sprite setUpImage;

    [SerializeField]
    private SpriteRenderer trapImage;

    [SerializeField]
    private Color lvl3Color;

    [Range(0f, 1f)]
    [SerializeField]
    private float sfxVolume = 1f;

    [SerializeField]
    private AudioClip sfx;

    private AttributeController attributeController;
    private SkinController skinController;

    private void Awake() {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        skinController = gameObject.GetComponentPlugged<SkinController>();
    }

    private IEnumerator Start() {
        // The level is read before the wait, so a change during that second does not affect which
        // sprite is chosen.
        var isLevel3 = attributeController.GetLevel() > 1;
        yield return new WaitForSeconds(1f);
        // Without a SkinController the sprite stays as it is, but the sound still plays.
        if (skinController) {
            trapImage.sprite = skinController.GetSprite(isLevel3 ? trapOpenSpriteIDLevel3 : trapOpenSpriteID);
        }
        if (sfx) {
            SoundManager.Play(sfx, sfxVolume * AudioVolumes.EffectVolume, false);
        }
    }

    private void OnEnable() {
        // Subscribing per enable and unsubscribing on disable keeps one handler attached while the
        // component is active.
        skillTrigger.OnSkillActivated += DestroyTrap;
    }

    private void OnDisable() {
        skillTrigger.OnSkillActivated -= DestroyTrap;
    }

    private void DestroyTrap() {
        Destroy(trapObject);
    }
}
