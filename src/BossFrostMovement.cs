/*
 * Moves a boss between bonfires on a timer. Start runs a coroutine that waits a first short delay,
 * then waits the regular interval, and each time the MovementController allows movement it calls
 * ChangePosition. ChangePosition flies the entity to the lit bonfire with a DOTween sequence and
 * can spawn an egg. When the flight ends it turns that bonfire off and, after a delay, lights a
 * randomly chosen unlit one. Retreat stops both the loop and the running sequence, then flies the
 * boss off upward; GoToCenter brings it back down. The hasRetreated flag stops a pending bonfire
 * from being lit after a retreat.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class BossFrostMovement : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private float changePositionDelay = 10f;
    [SerializeField] private float changePositionDelayFirst = 1f;
    [SerializeField] private float movementDelay = 1.5f;
    [SerializeField] private float stillDelay = 1f;
    [SerializeField] private float turnOnNextBonfireDelay = 1f;
    [SerializeField] private EggController eggSummon;
    [SerializeField] [Range(0, 1)] private float soundFXVolume = 1f;
    [SerializeField] private AudioClip soundFX;

    private readonly string animFlyingBoolName = "IsFlying";
    private GraphicsContainer graphicsContainer;
    private EntityController entityController;
    private MovementController movementController;
    private Coroutine changePositionLoopRef;
    private Sequence changePosSequence;
    private bool hasRetreated;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        movementController = gameObject.GetComponentPlugged<MovementController>();
    }

    private void Start()
    {
        // On difficulty 2 the interval shrinks by 2.5 seconds, so the default 10 becomes 7.5. This
        // runs once, before the loop starts, so every wait uses the reduced value.
        if (DifficultyManager.Instance.GetDifficulty() == 2)
            changePositionDelay -= 2.5f;

        changePositionLoopRef = StartCoroutine(ChangePositionLoop());
    }

    private IEnumerator ChangePositionLoop()
    {
        yield return new WaitForSeconds(changePositionDelayFirst);

        while (!movementController.CanMove()) yield return null;

        ChangePosition();

        while (true)
        {
            yield return new WaitForSeconds(changePositionDelay);

            while (!movementController.CanMove()) yield return null;

            ChangePosition();
        }
    }

    private void ChangePosition(bool spawnEgg = true)
    {
        var bonfires = BonfireManager.Instance.Bonfires;
        // First throws if no bonfire is lit, so at least one bonfire must be lit whenever a move
        // starts; that bonfire is the flight target.
        var litBonfire = bonfires.First(a => a.IsLit);
        // The next bonfire is picked from the unlit set before the current one is turned off, so
        // it can never be the bonfire just flown to.
        var nextBonfire = bonfires.Where(a => !a.IsLit).Random();

        graphicsContainer.LookAt(litBonfire.transform.position);

        animator.SetBool(animFlyingBoolName, true);

        changePosSequence = DOTween.Sequence();
        changePosSequence.AppendInterval(stillDelay);

        if (soundFX) Audio.SoundManager.Play(soundFX, soundFXVolume * AudioVolumes.EffectVolume);

        if (spawnEgg)
            Instantiate(eggSummon, transform.position, Quaternion.identity)
                .gameObject.SetActive(true);

        // The flight time scales inversely with the speed ratio. At 1.5x base speed, 1.5 / 1.5
        // gives a one-second flight; at half speed it takes 3 seconds.
        var mvtnMult = movementController.GetSpeed() / movementController.GetBaseSpeed();

        changePosSequence.Append(
            entityController.transform.DOMove(litBonfire.transform.position, movementDelay / mvtnMult));

        // Runs only after the still interval and the flight have both finished.
        changePosSequence.AppendCallback(() =>
        {
            litBonfire.TurnOff();
            animator.SetBool(animFlyingBoolName, false);
            graphicsContainer.LookAt(Vector3.zero);

            // The coroutine runs on this component, so destroying or disabling the boss during the
            // delay also drops the pending bonfire lighting.
            StartCoroutine(BonfireLitDelay(nextBonfire));
        });

        changePosSequence.Play();
    }

    private IEnumerator BonfireLitDelay(BonfireBehaviour nextBonfire)
    {
        yield return new WaitForSeconds(turnOnNextBonfireDelay);

        if (!hasRetreated)
            nextBonfire.TurnOn();
    }

    public void Retreat()
    {
        // Set first so that a BonfireLitDelay already waiting will skip TurnOn.
        hasRetreated = true;

        if (changePositionLoopRef != null) StopCoroutine(changePositionLoopRef);

        // Killing the sequence also drops its end callback, so a flight in progress neither turns
        // its bonfire off nor schedules the next one.
        changePosSequence.Kill();

        animator.SetBool(animFlyingBoolName, true);
        if (soundFX) Audio.SoundManager.Play(soundFX, soundFXVolume * AudioVolumes.EffectVolume);

        // Flies to y = 12 over 1.5 seconds, then snaps to (0, 99), far above the arena.
        entityController.transform.DOMove(Vector3.up * 12, 1.5f)
            .onComplete +=
            () => entityController.transform.position = new Vector3(0, 99);
    }

    public void GoToCenter()
    {
        // Starts from (0, 12), the same height Retreat flies to, then descends to y = 3 and clears
        // the flying flag on arrival.
        entityController.transform.position = new Vector3(0, 12);

        entityController.transform.DOMove(Vector3.up * 3, 1.5f)
            .onComplete += () => { animator.SetBool(animFlyingBoolName, false); };

        if (soundFX) Audio.SoundManager.Play(soundFX, soundFXVolume * AudioVolumes.EffectVolume);
    }
}
