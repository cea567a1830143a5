/*
 * Casts a skill after its host has stayed still for a set time, and restarts the countdown
 * whenever the host moves or the player gives movement input. StartCasting stops any running
 * countdown and launches CastingDelay. Once 20% of the wait has passed, CastingDelay fills the
 * casting bar, plays a sound once and applies a movement-slow buff. When the countdown ends it
 * tries nextSkill, starts the optional cooldown, raises OnActivated and lifts the slow. A cooldown
 * reset also restarts the countdown. Disable and Enable switch off and on whether StartCasting may
 * run.
 */
using System.Collections;
using System;

using UnityEngine;

using Audio;

public class CastOnStillLego : MonoBehaviour {
    [SerializeField]
    private float duration = 2f;


    [SerializeField]
    private bool scalesWithHaste = true;

    [SerializeField]
    private bool useCastingBar = true;

    [Range(0f, 1f)]
    [SerializeField]
    private float sfxVolume = 1f;

    [SerializeField]
    private CooldownLegoSkill cooldownLego;

    [SerializeField]
    private BaseSkill nextSkill;

    [SerializeField]
    private AudioClip startStillSFX;

    /// <summary>
    /// Cleared by Disable and set by Enable; while it is false StartCasting does nothing, but
    /// Enable still restarts the countdown directly.
    /// </summary>
    private bool canCast = true;
    /// <summary>
    /// Fraction of the countdown that must pass before the bar, the sound and the slow appear.
    /// </summary>
    private float showDelayPct = 0.2f;

    private CastingBar castingBar;
    private MovementController movementController;
    private Coroutine castingRoutineRef;
    private AttributeController attributeController;
    /// <summary>
    /// This default value is used until Start reads "cdr" after the first frame.
    /// </summary>
    private AttributeValue hasteValue = new AttributeValue();
    private EntityController entityController;
    private BuffController buffController;

    /// <summary>
    /// Set by StartCasting and cleared once the sound plays, so the sound plays at most once per
    /// countdown.
    /// </summary>
    private bool soundCooldown = true;

    /// <summary>
    /// Non-null while this component's slow buff is applied; it keeps AddSlow and RemoveSlow from
    /// acting twice.
    /// </summary>
    private GenericAttributeBuff slowRef;

    private void Awake() {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        castingBar = gameObject.GetComponentPlugged<CastingBar>();
        movementController = gameObject.GetComponentPlugged<MovementController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private void OnEnable() {
        if (cooldownLego) {
            cooldownLego.OnCooldownReset += StartCasting;
        }

        // Restarts on movement are wired only for enemy-team entities outside duel mode; other
        // entities restart only on a cooldown reset or Enable.
        if (DuelProgressManager.IsGameModeDuel || entityController.Team != (int)TeamId.Enemy) {
            return;
        }

        PlayerInputMovement.OnPlayerMoveInput += StartCasting;
        movementController.OnMove += StartCasting;
    }

    private void OnDisable() {
        if (scalesWithHaste) {
            attributeController.OnAttributeChange -= HasteChanges;
        }

        if (cooldownLego) {
            cooldownLego.OnCooldownReset -= StartCasting;
        }

        if (useCastingBar) {
            castingBar.SetValue(0);
        }

        RemoveSlow();

        // Uses the same condition as OnEnable, so only the subscriptions made there are removed.
        if (DuelProgressManager.IsGameModeDuel || entityController.Team != (int)TeamId.Enemy) {
            return;
        }

        PlayerInputMovement.OnPlayerMoveInput -= StartCasting;
        movementController.OnMove -= StartCasting;
    }


    private IEnumerator Start() {
        yield return null;

        if (scalesWithHaste) {
            hasteValue = attributeController.GetAttribute("cdr");
            attributeController.OnAttributeChange += HasteChanges;
        }

        StartCasting();
    }

    private void StartCasting() {
        if (!canCast) {
            return;
        }

        // A running cooldown blocks a restart; the countdown starts again when OnCooldownReset
        // fires.
        if (cooldownLego && !cooldownLego.OffCooldown) {
            return;
        }

        if (castingRoutineRef != null) {
            StopCoroutine(castingRoutineRef);
        }

        // Movement drops the slow at once, and the sound may play again in the new countdown.
        RemoveSlow();
        soundCooldown = true;

        if (useCastingBar) {
            castingBar.SetValue(0f);
        }
        castingRoutineRef = StartCoroutine(CastingDelay());
    }

    private IEnumerator CastingDelay() {
        var timer = duration;
        var value = -1f;
        while (timer > 0f) {
            yield return null;
            // Haste speeds up the timer: with a cdr Mult of 50 the timer drops 1.5 times as fast
            // as real time, so a 2 s duration ends after about 1.33 s.
            timer -= Time.deltaTime * ((100 + hasteValue.Mult) / 100f);
            // value is the elapsed fraction, rising from 0 to 1; for example, timer 1.5 of
            // duration 2 gives 0.25, which is above 0.2, so the bar, the sound and the slow start.
            value = -1f * ((timer - duration) / duration);
            if (value > showDelayPct) {
                if (useCastingBar) {
                    castingBar.SetValue(value);
                }
                if (startStillSFX && soundCooldown) {
                    SoundManager.Play(startStillSFX, sfxVolume * AudioVolumes.EffectVolume, false);
                    soundCooldown = false;
                }
                AddSlow();
            }
        }
        if (useCastingBar) {
            castingBar.SetValue(0);
        }
        nextSkill?.TrySkill(out _);
        cooldownLego?.EnterCooldown();
        OnActivated?.Invoke();
        RemoveSlow();
    }
    public Action OnActivated;
    private void HasteChanges(string attName) {
        if (attName != "cdr") {
            return;
        }
        hasteValue = attributeController.GetAttribute("cdr");
    }

    /// <summary>
    /// Stops any countdown, clears the bar and blocks later StartCasting calls until Enable is
    /// called.
    /// </summary>
    public void Disable() {
        if (castingRoutineRef != null) {
            StopCoroutine(castingRoutineRef);
        }

        canCast = false;

        if (useCastingBar) {
            castingBar.SetValue(0f);
        }
    }

    /// <summary>
    /// Restarts the countdown immediately, skipping the cooldown check that StartCasting makes.
    /// </summary>
    public void Enable() {
        if (castingRoutineRef != null) {
            StopCoroutine(castingRoutineRef);
        }

        canCast = true;

        if (useCastingBar) {
            castingBar.SetValue(0f);
        }
        castingRoutineRef = StartCoroutine(CastingDelay());
    }

    public bool IsEnabled() {
        return canCast;
    }

    private void RemoveSlow() {
        if (slowRef == null) {
            return;
        }
        buffController.RemoveBuff("CastOnStillSlow");
        slowRef = null;
    }

    private void AddSlow() {
        if (slowRef != null) {
            return;
        }
        // The buff is later removed by this same id in RemoveSlow.
        slowRef = new GenericAttributeBuff {
            Id = "CastOnStillSlow", 
            AttributeKey = "mSlow", 
            AttributeValue = new AttributeValue(0f, 10f), 
            Duration = -1f
        };
        buffController.ReceiveBuff(slowRef, entityController);
    }
}
