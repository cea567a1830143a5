/*
 * Runs the druid boss's one-time phase change at half health. Awake hooks TriggerTransformation
 * into the pre-damage pipeline of Health. When a hit would bring health to half or below, the hit
 * is cancelled. The boss then gains barkskin, root and disarm buffs, and its summon skills are
 * enabled. The Transformation coroutine swaps the art, waits stopDelay, cleanses debuffs, and
 * restores animation and the weapon.
 */
using System.Collections;
using System.Collections.Generic;
using FM.FloatingText;
using BRAVETOR.Tweens;
using Lean.Localization;
using UnityEngine;

public class DruidBossSpecial : MonoBehaviour
{
    #region Variables

	[SerializeField] private float stopDelay = 7f;
    [SerializeField] private AudioClip audioSpawn;
    [SerializeField] private AudioClip audioCastStart;
    [SerializeField] private AudioClip audioCastLoop;
    [SerializeField] private AudioSource loopSource;

    [SerializeField] private Sprite buffIcon;

	[SerializeField] private Sprite bodyLvl2 = null;
    [SerializeField] private SpriteRenderer bodyRenderer;
	[SerializeField] private Sprite faceLvl2 = null;
    [SerializeField] private SpriteRenderer faceRenderer;
    [SerializeField] private SpriteRenderer weaponRenderer = null;
    [SerializeField] private Animator bodyAnimator;
    [SerializeField] private TweenFloaty weaponTween;


    [SerializeField] private List<GameObject> massSummonSkill = null;
    [SerializeField] private FXEffect cleanseEffect;


	private Health bossHealth;
    private BuffController buffController;
	private GraphicsContainer graphicsContainer;
    private EntityController entityController;

	private bool hasTransformed = false;

    #endregion


    #region Core

	private void Awake()
    {
        this.entityController = gameObject.GetComponentPlugged<EntityController>();
        this.bossHealth = gameObject.GetComponentPlugged<Health>();
        this.buffController = gameObject.GetComponentPlugged<BuffController>();
        this.graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();

		this.bossHealth.OnBeforeDamageDealt += (-10, TriggerTransformation);

	}

    private void Start()
    {
        Audio.SoundManager.Play(this.audioSpawn, AudioVolumes.EffectVolume);
    }

	private DamagePayload TriggerTransformation(DamagePayload payload)
    {
        // Triggers only once, and only when the incoming hit would leave health at or below half.
        // With max 1000 and current 600, a 150 hit leaves 450 and triggers; a 50 hit leaves 550
        // and passes through.
        if (this.hasTransformed || this.bossHealth.GetCurrent() - payload.Value > this.bossHealth.GetMax() / 2) return payload;
        
		this.hasTransformed = true;

        this.entityController.Tags.Add("phase2");

        this.bossHealth.SetCurrent(0.5f);

        this.buffController.ReceiveBuff(new BarkskinBuff(99, this.stopDelay, buffIcon), this.entityController);
        this.buffController.ReceiveBuff(new RootBuff() { Duration = this.stopDelay, HardStop = true}, this.entityController);
        // The disarm outlasts the root by one second, so the boss can move again before it can
        // attack.
        this.buffController.ReceiveBuff(new DisarmBuff() { Duration = this.stopDelay + 1 }, this.entityController);

        this.StartCoroutine(this.Transformation());

        BossTrackController.Instance.PlayMoment();

        foreach(var skill in this.massSummonSkill)
        {
            skill.SetActive(true);
        }

        // Zeroing the payload means the hit that triggered the change deals no damage.
        payload.Value = 0f;
        return payload;
	}

	private IEnumerator Transformation()
    {
        this.bodyRenderer.sprite = this.bodyLvl2;
        this.bodyRenderer.transform.localPosition = new Vector3(0f, 0.15f);
        this.bodyRenderer.transform.right = Vector3.zero;

        this.faceRenderer.sprite = this.faceLvl2;

        this.weaponTween.Stop();
        this.weaponRenderer.flipY = true;
        this.weaponRenderer.transform.localPosition = new Vector3(1f, 1.5f);


		this.bodyAnimator.enabled = false;
        // The animator is off and the boss doesn't turn toward its target, so the swapped sprites
        // and positions stay fixed during the wait.
        this.graphicsContainer.CanLookAtTarget = false;

        Audio.SoundManager.Play(this.audioCastStart, AudioVolumes.EffectVolume);
        
        yield return new WaitForSeconds(this.stopDelay);

        // The cleanse runs after the wait, so it also removes debuffs applied while the boss was
        // transforming.
        this.buffController.ClearDebuffs(false);
        FMFloatingTextSpawner.Instance.Spawn(new FloatingTextInfo
        {
            Color = this.graphicsContainer.MainColor,
            Lifetime = 2f,
            Speed = 1f,
            Size = 6,
            Text = LeanLocalization.GetTranslationText("Cleanse!", "Cleanse!"),
            Position = this.transform.position + Vector3.up,
        });

        cleanseEffect.Activate(this.entityController, this.entityController, this.entityController.gameObject);

        Audio.SoundManager.Play(this.audioCastStart, AudioVolumes.EffectVolume);
        this.weaponRenderer.flipY = false;
        this.weaponRenderer.transform.localPosition = new Vector3(1f, -0.5f);
		this.weaponTween.Activate();
	
		this.bodyAnimator.enabled = true;
		this.graphicsContainer.CanLookAtTarget = true;
	}
    #endregion
}
