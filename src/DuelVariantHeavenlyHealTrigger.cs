/*
 * Reacts to health changes of zero or less: it sets the manual damage to damageManualScale times
 * the amount lost, then loads attributes into each effect and activates it on its own entity.
 * Positive changes are ignored. The canvas group flashes when the radius query around the entity,
 * made with its own team, returns true. Example: a change of -20 sets the damage to 10.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DuelVariantHeavenlyHealTrigger : MonoBehaviour
{
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();
    
    [SerializeField]
    private DamageManualEffect damageManualEffect;

    [SerializeField]
    private float damageManualScale = 0.5f;

    [SerializeField]
    private CanvasGroup canvasGroup;

    private Health health;
    private EntityController entityController;
    private AttributeController attributeController;

    private Sequence sequence;

    private void Awake()
    {
        canvasGroup.alpha = 0f;
        sequence = DOTween.Sequence();
        // Sets alpha to 1 at once, holds for 0.5 s, then fades to 0 over 1.2 s. It is paused at
        // once, so it plays only through Restart.
        sequence.AppendCallback(() => canvasGroup.alpha = 1f).AppendInterval(.5f).Append(canvasGroup.DOFade(0f,1.2f));
        sequence.Pause();
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();

        health = gameObject.GetComponentPlugged<Health>();
    }

    private void OnEnable()
    {
        health.OnChangedEvent += OnHealTaken;
    }

    private void OnDisable()
    {
        health.OnChangedEvent -= OnHealTaken;
    }
    private void OnHealTaken(float value)
    {
        if (value > 0)
        {
            return;
        }

        damageManualEffect.SetDamage(Mathf.Abs(value * damageManualScale));
        // Attributes are loaded into every effect before any effect fires, so each fires with
        // current values.
        effects.ForEach(x => x.LoadAttributes(attributeController));
        effects.ForEach(x => x.Activate(entityController, entityController));


        if (TargetSelectionHelper.GetAllUnitsInRadius(entityController.transform.position, 1.5f, out List<EntityController> targets, entityController.Team, false))
        {
            sequence.Restart();
        }
    }
}
