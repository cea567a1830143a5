/*
 * Gives an owl a temporary frost shield. TrySkill hooks ShieldFunc into the owl's incoming damage,
 * swaps the normal graphics for a shield sprite and starts PulseCoroutine. The coroutine fires up
 * to pulseCount pulses, each after a difficulty-based delay, and then undoes every change. While
 * the shield is up, hits from an owner farther than shieldImmunityRadius, or with no owner, are
 * reduced. Hits from inside the radius are doubled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


public class OwlFrostShieldSkill : BaseSkill
{
  [SerializeField]
  private float pulseRadius = 3.325f;

  [SerializeField]
  private List<float> pulseDelay = new List<float>() { 4f, 3f, 2.5f };

  [SerializeField]
  private int pulseCount = 3;

  [SerializeField]
  private SpriteRenderer shieldSprite;

  [SerializeField]
  private CircleFillVFX circleFillVFX;

  [SerializeField]
  private FloatingTextEffect floatingStart;

  [SerializeField]
  private FloatingTextEffect floatingTextResist;

  [SerializeField]
  private EffectBase floatingTextResistSFX;

  [SerializeField]
  private FloatingTextEffect floatingTextCrit;

  [SerializeField]
  private EffectBase floatingTextCritSFX;

  [SerializeField]
  private List<EffectBase> effects = new List<EffectBase>();

  [SerializeField]
  private List<EffectBase> effectsSelf = new List<EffectBase>();

  private float shieldImmunityRadius = 3.5f;
  private float shieldResistValue = 0.15f;
  private float shieldResistValueEasyFactor = 3f;
  private bool shieldResistFlag = true;

  private float shieldCritValue = 2f;
  /// <summary>
  /// The pulse interval for the current difficulty, taken from pulseDelay. Difficulty 1 gives 3s,
  /// so three pulses keep the shield up for about 9s.
  /// </summary>
  private float pulseDelayAux;

  private bool shieldCritFlag = true;

  private EntityController entityController;
  private AttributeController attributeController;
  private Health health;
  private GraphicsContainer graphicsContainer;
  private Transform graphicsTransform;

  /// <summary>
  /// Checked before each pulse. Setting it lets the current wait and pulse finish, then ends the
  /// shield early.
  /// </summary>
  public bool AbortFlag { get; set; }
  public bool ActiveFlag { get; set; }


  private void Awake()
  {
    entityController = gameObject.GetComponentPlugged<EntityController>();
    attributeController = gameObject.GetComponentPlugged<AttributeController>();
    health = gameObject.GetComponentPlugged<Health>();
    graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    graphicsTransform = graphicsContainer.GetGraphicsContainer();
    if (DifficultyManager.Instance.GetDifficulty() == 0)
    {
      // On difficulty 0, ranged hits keep 0.15 × 3 = 0.45 of their damage instead of 0.15.
      shieldResistValue *= shieldResistValueEasyFactor;
    }
    pulseDelayAux = pulseDelay.SafeIndex(DifficultyManager.Instance.GetDifficulty());
  }


  /// <summary>
  /// A 10-damage hit from 5 units away becomes 1.5; from 2 units away it becomes 20.
  /// </summary>
  private DamagePayload ShieldFunc(DamagePayload payload)
  {
    if (!payload.Owner || Vector3.Distance(payload.Target.transform.position, payload.Owner.transform.position) > shieldImmunityRadius)
    {
      payload.Value *= shieldResistValue;
      return payload;
    }

    // The crit text and sound play only on the first close hit of each activation; TrySkill
    // re-arms the flag.
    if (shieldCritFlag)
    {
      floatingTextCrit.Activate(entityController, entityController, gameObject);
      floatingTextCritSFX.Activate(null, null, null);
      shieldCritFlag = false;
    }
    payload.Value *= shieldCritValue;

    return payload;
  }


  private void OnDrawGizmosSelected()
  {
    Gizmos.color = Color.red;
    Gizmos.DrawWireSphere(transform.position, pulseRadius);
  }


  private IEnumerator PulseCoroutine()
  {
    CircleFillVFX circleFill = Instantiate(circleFillVFX, transform);
    circleFill.gameObject.SetActive(true);

    ActiveFlag = true;

    // The circle fill animates over the same interval as the wait, so it fills up exactly as the
    // pulse fires.
    for (int i = 0; i < pulseCount && !AbortFlag; ++i)
    {
      circleFill.Activate(pulseDelayAux);

      yield return new WaitForSeconds(pulseDelayAux);

      ActivatePulse();
    }
    Destroy(circleFill.gameObject);
    // Removing the same (999, ShieldFunc) pair that TrySkill added takes the damage modifier off.
    health.OnBeforeDamageDealt -= (999, ShieldFunc);
    graphicsTransform.gameObject.SetActive(true);
    shieldSprite.gameObject.SetActive(false);
    AbortFlag = false;
    ActiveFlag = false;
  }


  /// <summary>
  /// Self effects fire on every pulse. Area effects fire only when the radius search, filtered by
  /// the owl's team, reports targets.
  /// </summary>
  private void ActivatePulse()
  {
    foreach (EffectBase e in effectsSelf)
    {
      e.LoadAttributes(attributeController);
      e.Activate(entityController, entityController, gameObject);
    }

    if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, pulseRadius, out List<EntityController> targetUnits, entityController.Team))
    {
      return;
    }

    foreach (EffectBase effect in effects)
    {
      effect.LoadAttributes(attributeController);
      targetUnits.ForEach(target => effect.Activate(target, entityController, gameObject));
    }
  }


  public override bool TrySkill(out float cooldown)
  {
    shieldCritFlag = true;
    shieldResistFlag = true;
    health.OnBeforeDamageDealt += (999, ShieldFunc);
    floatingStart.Activate(entityController, entityController, gameObject);
    graphicsTransform.gameObject.SetActive(false);
    shieldSprite.gameObject.SetActive(true);
    StartCoroutine(PulseCoroutine());

    // Returns a zero cooldown and always reports success.
    cooldown = 0f;

    return true;
  }
}
