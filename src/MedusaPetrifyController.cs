/*
 * Aims and fades a cone toward the closest target and fires the cone effect at it on a short
 * interval. A coroutine refreshes the target every 0.15 seconds after a one-second wind-up. Update
 * turns the cone, sets its alpha from distance and throttles the effect with a timer. Skill stop
 * and refresh events pause and restart targeting.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MedusaPetrifyController : MonoBehaviour
{
    [SerializeField] private TargetAllInConeEffect coneTarget;
    [SerializeField] private SpriteRenderer coneRenderer;
    [SerializeField] private GameObject coneBase;
    private float cooldownConeTarget = 0.15f;
    [SerializeField] private TargetClosestLegoSkill targetClosest;

    private EntityController targetEntity;
    private EntityController ownerEntity;

    private SkillController skillController;
    private Coroutine coneCoroutine;
    
    private float timer;
    /// <summary>
    /// Ensures the fade-out tween starts only once per loss of target instead of restarting every
    /// frame.
    /// </summary>
    private bool fading;

    private void Awake()
    {
        ownerEntity = gameObject.GetComponentPlugged<EntityController>();
        skillController = gameObject.GetComponentPlugged<SkillController>();
    }

    private void OnEnable()
    {
        skillController.OnStop += OnStun;
        skillController.OnRefresh += OnRemoveStun;
    }

    private void OnDisable()
    {
        skillController.OnStop -= OnStun;
        skillController.OnRefresh -= OnRemoveStun;
    }

    /// <summary>
    /// Stopping targeting and clearing the target lets Update fade the cone; the cone base is
    /// hidden only if a targeting coroutine existed.
    /// </summary>
    private void OnStun()
    {
        if (coneCoroutine != null)
        {
            StopCoroutine(coneCoroutine);
            coneBase.SetActive(false);
        }

        targetEntity = null;
    }
    
    private void OnRemoveStun(bool a)
    {
        if (coneCoroutine != null)
        {
            StopCoroutine(coneCoroutine);
        }
        
        coneCoroutine = StartCoroutine(ConeCoroutine());
    }

    private void Start()
    {
        coneCoroutine = StartCoroutine(ConeCoroutine());
    }

    /// <summary>
    /// The cone base is shown at once, but no target is picked until a second has passed.
    /// </summary>
    private IEnumerator ConeCoroutine()
    {
        coneBase.SetActive(true);
        yield return new WaitForSeconds(1f);

        while (true)
        {
            targetEntity = targetClosest.GetTarget();
            yield return new WaitForSeconds(0.15f);
        }
    }

    private void Update()
    {
        if (!targetEntity)
        {
            if (fading) return;
            fading = true;
            coneRenderer.DOFade(0, 1);
            return;
        }

        fading = false;
        coneRenderer.DOKill();
        float distance = Vector3.Distance(targetEntity.transform.position, ownerEntity.transform.position);
        float coneDist = coneTarget.GetRadius();
        float maxDist = targetClosest.GetRange();
        // Full alpha inside the cone radius, none beyond the targeting range, linear in between.
        // With radius 3, range 7 and distance 5, alpha is 1 - 2/4 = 0.5.
        if (distance <= coneDist)
        {
            SetRenderAlpha(1);
        }
        else if (distance >= maxDist)
        {
            SetRenderAlpha(0);  
        }
        else
        {
            SetRenderAlpha(1 - ((distance - coneDist) / (maxDist - coneDist)));
        }
        
        // Points the cone's right axis from owner to target.
        coneBase.transform.right = targetEntity.transform.position - ownerEntity.transform.position;

        // Fires the cone effect at most once every cooldownConeTarget seconds, 0.15 by default.
        if (Time.time < timer) return;
        coneTarget.Activate(targetEntity, ownerEntity, gameObject);
        timer = Time.time + cooldownConeTarget;
    }

    private void SetRenderAlpha(float value)
    {
        Color startColor = coneRenderer.color;
        startColor.a = value;
        coneRenderer.color = startColor;
    }
}
