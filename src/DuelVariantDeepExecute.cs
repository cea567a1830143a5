/*
 * Kills the entity once its health stays at or below healthThreshold for executeTimer seconds,
 * fading in a hook sprite while it waits. Rising back above the threshold cancels the wait and
 * hides the sprite. The same kill path also runs on the Health death event. executeFlag makes Die
 * and the onKillEffects run at most once.
 */
using System.Collections;
using BRAVETOR.Utilities;
using UnityEngine;

public class DuelVariantDeepExecute : MonoBehaviour
{
    [SerializeField]
    private float executeTimer = 2f;

    [SerializeField]
    private float healthThreshold = 0.25f;
    
    [SerializeField]
    private SpriteRenderer hookSprite;

    [SerializeField]
    private System.Collections.Generic.List<EffectBase> onKillEffects = new System.Collections.Generic.List<EffectBase>();

    private Health health;
    private EntityController entityController;

    private Coroutine executeCoroutine;

    private bool executeFlag;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        health = gameObject.GetComponentPlugged<Health>();
    }

    private void OnEnable()
    {
        health.OnChangedEvent += HealthChange;
        health.OnDiedEvent += Execute;
    }

    private void OnDisable()
    {
        health.OnChangedEvent -= HealthChange;
        health.OnDiedEvent -= Execute;
    }
    private void HealthChange(float a)
    {
        // Each health change re-checks the threshold. Further damage below it reaches StartTimer,
        // which ignores it, so the countdown is not reset.
        if (health.GetPercentage() > healthThreshold)
        {
            CancelTimer();
        }
        else
        {
            StartTimer();
        }
    }

    private void StartTimer()
    {
        if (executeCoroutine != null)
        {
            return;
        }
        executeCoroutine = StartCoroutine(ExecuteRoutine());
    }
    private void CancelTimer()
    {
        if (executeCoroutine == null)
        {
            return;
        }
        StopCoroutine(executeCoroutine);
        executeCoroutine = null;
        
        // The hook is hidden only when a running countdown is cancelled.
        hookSprite.SetAlpha(0f);
    }
    private IEnumerator ExecuteRoutine()
    {
        float timer = 0f;

        while (timer < executeTimer)
        {
            timer += Time.deltaTime;
            // Alpha rises from 0.25 toward 1.25. With 2 seconds, at 1 second it is 0.25 + 0.5 =
            // 0.75.
            hookSprite.SetAlpha(0.25f + (timer/executeTimer));
            
            yield return null;
        }

        Execute();
    }

    private void Execute(Health health)
    {
        Execute();
    }

    private void Execute()
    {
        if (executeFlag)
        {
            return;
        }
        
        executeFlag = true;
        // The flag is set before Die. If Die raises OnDiedEvent, the re-entrant Execute returns at
        // once instead of running the effects twice.
        health.Die();
        // Each kill effect gets this entity as both target and owner.
        onKillEffects.ForEach(x => x.Activate(entityController, entityController, gameObject));
    }
}
