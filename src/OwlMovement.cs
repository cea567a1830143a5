/*
 * Drives an owl boss that alternates between landing on the lit bonfire and waiting off screen.
 * Start hides the boss, hooks health changes and begins the first descent. FlyDown puts out the
 * lit bonfire, lights the next one after a delay, unlocks skills and runs LandCoroutine, which
 * casts the frost cocoon and schedules the next FlyUp. FlyUp locks skills, drops an egg, may dive
 * for a kidnap or cast a blizzard, then schedules FlyDown. Health thresholds trigger special
 * fly-ups at 75% and 25% and a one-time second phase at 50%.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using BRAVETOR.Tweens;
using UnityEngine;
using Audio;

public class OwlMovement : MonoBehaviour
{
    private float turnOnNextBonfireDelay = 1f;
    private float soundFXVolume = 1f;
    /// <summary>
    /// Off-screen point where the boss waits while flying; both FlyUp and FlyDown move between it
    /// and a bonfire.
    /// </summary>
    private Vector2 positionOut = new Vector2(0, 12);
    /// <summary>
    /// Start point of a kidnap dive; KidnapDive mirrors its x to a random side.
    /// </summary>
    private Vector2 positionDive = new Vector2(14, 12);
    /// <summary>
    /// Health fraction that triggers the next special fly-up; it drops from 0.75 to 0.25 after the
    /// first trigger.
    /// </summary>
    private float specialFlyUpThreshold = 0.75f;

    [SerializeField] private Animator animator;
    [SerializeField] private OwlFrostShieldSkill frostCocoonSkill;
    [SerializeField] private OwlBombardmentController bombardmentController;
    [SerializeField] private OwlKidnapHero owlKidnapHero;
    [SerializeField] private TweenFloaty headTween;
    [SerializeField] private EggController eggSummon;
    [SerializeField] private RepeaterSkill iceVolley;
    [SerializeField] private AudioClip soundFX;
    [SerializeField] private AudioClip flyUpSFX;
    [SerializeField] private AudioClip kidnapSFX;
    [SerializeField] private EffectBase summonChicksBeforeFirstKidnap;

    private Coroutine bonfireLightRoutine;
    private EntityController entityController;
    private Transform bossTransform;
    private GraphicsContainer graphicsContainer;
    private MovementController movementController;
    private Health bossHealth;
    private SkillController skillController;
    private HealthBarBoss healthBarBoss;
    private BuffController buffController;

    /// <summary>
    /// Set from the start of FlyUp until FlyDown lands. It gates the automatic fly-up, early
    /// descents and whether hits can be lethal.
    /// </summary>
    private bool flyingFlag;
    private Coroutine flyUpRoutine;
    /// <summary>
    /// Set when FlyUp schedules its descent and cleared when a new FlyUp starts; RemoveChick uses
    /// it to restart that descent at once.
    /// </summary>
    private Coroutine flyDownRoutine;
    private Coroutine flyAutoCooldown;
    private Coroutine flyLandCoroutine;
    /// <summary>
    /// Layer restored on landing; while airborne, the boss sits on layer 13.
    /// </summary>
    private int originalLayer;

    /// <summary>
    /// Live chicks reported through AddChick and RemoveChick; reset to zero when chicks are
    /// disjointed.
    /// </summary>
    private int chickCounter;
    public Action OnDisjointChicks;

    public bool SecondPhaseFlag;
    /// <summary>
    /// Set while StartSecondPhase runs the transition, which blocks chick-triggered early descents.
    /// </summary>
    private bool midTransformationFlag;
    public Action OnSecondPhaseEnter;
    public Action OnSecondPhasePreEnter;

    public bool SpecialFlyUpFlag;

    /// <summary>
    /// Pause after the bombardment and the blizzard; it gets shorter as difficulty rises.
    /// </summary>
    private float difficultyScaledDelay;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        bossTransform = entityController.transform;
        originalLayer = entityController.gameObject.layer;
        bossHealth = gameObject.GetComponentPlugged<Health>();
        healthBarBoss = gameObject.GetComponentPlugged<HealthBarBoss>();
        // The boss health bar stays hidden until the first landing enables it.
        healthBarBoss.enabled = false;
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        movementController = gameObject.GetComponentPlugged<MovementController>();
        skillController = gameObject.GetComponentPlugged<SkillController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private IEnumerator Start()
    {
        // Difficulty 0, 1 and 2 map to 7, 5 and 4 seconds; any other value falls back to 7.
        difficultyScaledDelay = DifficultyManager.Instance.GetDifficulty() switch
        {
            0 => 7f,
            1 => 5f,
            2 => 4f,
            _ => 7f,
        };
        // The boss starts hidden, off screen and on the airborne layer, which is the state FlyDown
        // expects.
        entityController.Type = EntityType.HiddenUnit;
        bossTransform.position = positionOut;
        bossHealth.OnChangedEvent += SecondPhaseChecker;
        bossHealth.OnChangedEvent += SpecialFlyUpChecker;
        entityController.gameObject.layer = 13;
        // Waits one frame, then starts the first descent, which begins after 2 seconds.
        yield return null;
        StartCoroutine(FlyDown(2f));
    }

    /// <summary>
    /// With secondPhaseStart, FlyUp only lifts the boss off: it uses a different sound and trigger
    /// and returns right after the move out starts, leaving StartSecondPhase to drive the rest.
    /// </summary>
    private IEnumerator FlyUp(float flyUpDelay = 1f, bool secondPhaseStart = false)
    {
        if (secondPhaseStart)
            SoundManager.Play(soundFX, soundFXVolume * AudioVolumes.EffectVolume);
        else
            SoundManager.Play(flyUpSFX, soundFXVolume * AudioVolumes.EffectVolume);

        flyingFlag = true;
        // Clearing the handle keeps RemoveChick from restarting a descent while this flight is
        // still rising.
        flyDownRoutine = null;
        animator.SetTrigger(secondPhaseStart ? "WingsDown" : "RiseFromBonfire");
        skillController.Stop();
        skillController.Locked = true;
        // Cancels a pending automatic fly-up so that only this flight runs.
        StopRoutine(flyAutoCooldown);
        while (!movementController.CanMove()) yield return null;
        yield return new WaitForSeconds(flyUpDelay);
        entityController.gameObject.layer = 13;
        entityController.Type = EntityType.HiddenUnit;
        Tween flyOutTween = bossTransform.DOMove(positionOut, 0.35f);
        if (secondPhaseStart)
            yield break;
        Instantiate(eggSummon, bossTransform.position, Quaternion.identity).gameObject.SetActive(true);
        yield return flyOutTween.WaitForCompletion();
        // An ordinary flight stays up 13 seconds unless the chicks die first; after a special
        // fly-up, the boss returns after 2 seconds.
        float flyDownDelay = 13f;
        if (SpecialFlyUpFlag)
        {
            // A special fly-up kidnaps in phase one and casts the blizzard in phase two. In phase
            // two, ordinary flights also kidnap.
            yield return SecondPhaseFlag ? GlobalBlizzardCast() : KidnapDive();
            SpecialFlyUpFlag = false;
            flyDownDelay = 2f;
        }
        else if (SecondPhaseFlag)
        {
            yield return KidnapDive();
        }
        flyDownRoutine = StartCoroutine(FlyDown(flyDownDelay));
    }

    private IEnumerator FlyDown(float flyDownDelay = 5f)
    {
        yield return new WaitForSeconds(flyDownDelay);
        BonfireBehaviour litBonfire = null;
        BonfireBehaviour nextBonfire = null;
        // Polls each frame until the manager reports a lit bonfire; the next bonfire comes from
        // the same call.
        while (litBonfire == null)
        {
            (litBonfire, nextBonfire) = BonfireManager.Instance.GetBonfires();
            yield return null;
        }
        graphicsContainer.LookAt(litBonfire.transform.position);
        animator.SetTrigger("WingFlop");
        SoundManager.Play(soundFX, soundFXVolume * AudioVolumes.EffectVolume);
        yield return bossTransform.DOMove(litBonfire.transform.position, 2f).From((Vector3)positionOut, true).WaitForCompletion();
        // Landing puts out this bonfire, lights the next one after turnOnNextBonfireDelay, makes
        // the boss a targetable unit again and unlocks its skills.
        litBonfire.TurnOff();
        animator.SetTrigger("Idle");
        graphicsContainer.LookAt(Vector3.zero);
        bonfireLightRoutine = StartCoroutine(BonfireLitDelay(nextBonfire));
        entityController.gameObject.layer = originalLayer;
        entityController.Type = EntityType.Unit;
        healthBarBoss.enabled = true;
        flyingFlag = false;
        skillController.Locked = false;
        skillController.Refresh();
        flyLandCoroutine = StartCoroutine(LandCoroutine());
    }

    private IEnumerator LandCoroutine()
    {
        // Two seconds after landing, casts the frost cocoon and waits while it is active. The next
        // fly-up follows about 3 seconds after the cocoon ends.
        yield return new WaitForSeconds(2f);
        headTween.Stop();
        frostCocoonSkill.TrySkill(out _);
        yield return BoolWaiter(() => frostCocoonSkill.ActiveFlag);
        headTween.Activate();
        yield return new WaitForSeconds(1f);
        flyAutoCooldown = StartCoroutine(AutoFlyUpCooldown(2f));
    }

    private IEnumerator BoolWaiter(Func<bool> WaitingBoolFunc)
    {
        // Waits while the condition stays true and finishes on the first frame it is false.
        while (WaitingBoolFunc())
        {
            yield return null;
        }
    }

    private IEnumerator BonfireLitDelay(BonfireBehaviour nextBonfire)
    {
        yield return new WaitForSeconds(turnOnNextBonfireDelay);
        nextBonfire.TurnOn();
    }

    private IEnumerator AutoFlyUpCooldown(float duration)
    {
        // Checks flyingFlag both before and after the wait, so a flight started in the meantime is
        // not started twice.
        if (flyingFlag)
            yield break;
        yield return new WaitForSeconds(duration);
        if (flyingFlag)
            yield break;
        flyUpRoutine = StartCoroutine(FlyUp(1f));
    }

    private void SpecialFlyUpChecker(float value)
    {
        // Example: dropping to 70% sets the flag and lowers the threshold to 0.25; dropping to 25%
        // or below later sets it again and unsubscribes.
        if (bossHealth.GetPercentage() > specialFlyUpThreshold)
            return;
        SpecialFlyUpFlag = true;
        DisjointAllChicks();
        if (specialFlyUpThreshold == 0.75f)
        {
            specialFlyUpThreshold = 0.25f;
            return;
        }
        bossHealth.OnChangedEvent -= SpecialFlyUpChecker;
    }

    private void SecondPhaseChecker(float value)
    {
        // Unsubscribes on the first check at or below half health, so the transition starts only
        // once.
        if (bossHealth.GetPercentage() > 0.5f)
            return;
        bossHealth.SetCurrent(0.5f);
        healthBarBoss.UpdateHpBar(0);
        bossHealth.OnChangedEvent -= SecondPhaseChecker;
        // ImmortalWhileFlying keeps hits non-lethal while airborne for the rest of the fight.
        // Immortality zeroes damage and is removed with the same priority at the end of
        // StartSecondPhase.
        bossHealth.OnBeforeDamageDealt += (0, new Func<DamagePayload, DamagePayload>(ImmortalWhileFlying));
        bossHealth.OnBeforeDamageDealt += (-100, new Func<DamagePayload, DamagePayload>(Immortality));
        StartCoroutine(StartSecondPhase());
    }

    private DamagePayload Immortality(DamagePayload payload)
    {
        payload.Value = 0f;
        return payload;
    }

    private DamagePayload ImmortalWhileFlying(DamagePayload payload)
    {
        if (!flyingFlag)
            return payload;
        payload.IsLethal = false;
        return payload;
    }

    private IEnumerator StartSecondPhase()
    {
        SpecialFlyUpFlag = false;

        // Aborts an active cocoon and waits for it to end, then waits for any flight to land, so
        // the transition starts from the ground.
        if (frostCocoonSkill.ActiveFlag)
        {
            frostCocoonSkill.AbortFlag = true;
            yield return BoolWaiter(() => frostCocoonSkill.ActiveFlag);
        }
        if (flyingFlag)
        {
            yield return BoolWaiter(() => flyingFlag);
        }
        midTransformationFlag = true;
        headTween.Stop();
        StopRoutine(bonfireLightRoutine);
        StopRoutine(flyUpRoutine);
        StopCoroutine(flyLandCoroutine);
        skillController.Stop();
        skillController.Locked = true;
        entityController.Type = EntityType.HiddenUnit;
        buffController.ClearDebuffs(false);
        // Not awaited: this FlyUp returns right after starting the move out.
        StartCoroutine(FlyUp(0f, true));
        BonfireManager.Instance?.TurnAllOff();
        BitterColdManager.Instance?.EternalEntropy();
        OnSecondPhasePreEnter?.Invoke();
        BossTrackController.Instance?.PlayMoment();
        yield return new WaitForSeconds(1);
        headTween.Activate();
        // SecondPhaseFlag is set only after the 1-second pause, after OnSecondPhasePreEnter has
        // already fired.
        SecondPhaseFlag = true;
        OnSecondPhaseEnter?.Invoke();
        // Order: bombardment, then the scaled delay plus 0.5 seconds, then chicks, a kidnap dive
        // and, 1.5 seconds later, the second-phase skills.
        yield return bombardmentController.BombardmentCoroutine();
        yield return new WaitForSeconds(difficultyScaledDelay);
        yield return new WaitForSeconds(0.5f);
        summonChicksBeforeFirstKidnap.Activate(entityController, entityController);
        yield return KidnapDive();
        yield return new WaitForSeconds(1.5f);
        TurnOnSecondPhaseSkills();
        // FlyDown runs inline, so full immunity ends only after the boss has landed.
        yield return FlyDown(0f);
        DisjointAllChicks();
        bossHealth.OnBeforeDamageDealt -= (-100, new Func<DamagePayload, DamagePayload>(Immortality));
        midTransformationFlag = false;
    }

    public void AddChick()
    {
        chickCounter++;
    }

    public void RemoveChick()
    {
        chickCounter--;
        // Dives early only when the last chick is gone during an ordinary flight whose dive is
        // still waiting. It skips this during a special fly-up and during the transition.
        if (chickCounter > 0 || SpecialFlyUpFlag || !flyingFlag || midTransformationFlag || flyDownRoutine == null)
            return;
        StopRoutine(flyDownRoutine);
        flyDownRoutine = null;
        StartCoroutine(FlyDown(0f));
    }

    private void DisjointAllChicks()
    {
        // Listeners drop their chicks, and the count is zeroed directly rather than through
        // RemoveChick.
        OnDisjointChicks?.Invoke();
        chickCounter = 0;
    }

    private void StopRoutine(Coroutine routine)
    {
        if (routine == null)
            return;
        StopCoroutine(routine);
    }

    private void TurnOnSecondPhaseSkills()
    {
        iceVolley.SetRepeater(3);
    }

    private IEnumerator KidnapDive()
    {
        // No dive happens when there is no king.
        if (!KingController.Instance)
            yield break;
        yield return new WaitForSeconds(1.5f);
        var kingTransform = KingController.Instance.transform;
        graphicsContainer.LookAt(kingTransform, 2);
        animator.SetTrigger("WingsOpen");
        SoundManager.Play(kidnapSFX, soundFXVolume * AudioVolumes.EffectVolume);
        // The dive starts from the left or right at random, at (-14, 12) or (14, 12).
        Vector2 positionDiveAux = new Vector2(positionDive.x * (UnityEngine.Random.value > 0.5f ? 1 : -1), positionDive.y);
        yield return bossTransform.DOMove(kingTransform.position, 0.2f).From((Vector3)positionDiveAux, true).WaitForCompletion();
        owlKidnapHero.Activate();
        animator.SetTrigger("FlyUp");
        yield return new WaitForSeconds(0.2f);
        // After the grab, the boss leaves toward the mirrored side.
        positionDiveAux.x *= -1;
        yield return bossTransform.DOMove(positionDiveAux, 0.6f).SetEase(Ease.InOutExpo).WaitForCompletion();

    }

    private IEnumerator GlobalBlizzardCast()
    {
        yield return new WaitForSeconds(1.5f);
        BonfireBehaviour litBonfire;
        // Polls each frame until a bonfire is lit, then casts the blizzard and holds for the
        // scaled delay.
        do
        {
            litBonfire = BonfireManager.Instance.GetLitBonfire();
            yield return null;
        } while (litBonfire == null);
        bombardmentController.GlobalBlizzard();
        yield return new WaitForSeconds(difficultyScaledDelay);
    }
}
