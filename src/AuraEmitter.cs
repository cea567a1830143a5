/*
 * Repeatedly finds units within a radius of this object and applies every listed effect to each of
 * them, with this object's entity as the owner. A coroutine waits refreshRate seconds before each
 * pass, so the first application comes one interval after the aura starts. auraRef allows only one
 * running coroutine, so calling StartAura from both OnEnable and Start does not double it, and
 * OnDisable stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AuraEmitter : MonoBehaviour
{
    [SerializeField] private float radius = 1f;
    [SerializeField] private float refreshRate = .2f;
    [SerializeField] private bool startsOn = true;
    [SerializeField] private bool targetsEnemies = true;
    [SerializeField] private bool targetsAllies = false;
    [SerializeField] private List<EffectBase> auraEffects;
    [SerializeField] private bool ignoreSelf = false;

    private AttributeController attributeController;
    private Coroutine auraRef;
    private EntityController entity;
    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        if (startsOn)
        {
            StartAura();
        }
    }

    private void OnEnable()
    {
        if (startsOn)
        {
            StartAura();
        }
    }

    private void OnDisable()
    {
        StopAura();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

    public void StartAura()
    {
        if (auraRef == null)
        {
            auraRef = StartCoroutine(Refresh());
        }        
    }

    public void StopAura()
    {
        if (auraRef != null)
        {
            StopCoroutine(auraRef);
            auraRef = null;
        }            
    }

    private IEnumerator Refresh()
    {
        while (true)
        {
            yield return new WaitForSeconds(refreshRate);
            // The team is -1 when both allies and enemies are targeted. Otherwise the query gets
            // the entity's team and the ally flag.
            if (TargetSelectionHelper.GetAllUnitsInRadius(transform.position, radius, out var entities, (targetsAllies && targetsEnemies ? -1 : entity.Team), targetsAllies))
            {
                if (ignoreSelf)
                {
                    // Removing the emitter's own entity does nothing if it was not found.
                    entities.Remove(entity);
                }
                
                foreach (var target in entities)
                {
                    foreach (var eff in auraEffects)
                    {
                        if (attributeController)
                        {
                            // Attributes are reloaded before every activation, so each effect uses
                            // the emitter's current stats.
                            eff.LoadAttributes(attributeController);
                        }

                        eff.Activate(target, entity, gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The new radius applies from the next pass, because the loop reads the field on each pass.
    /// </summary>
    public void SetRadius(float newRadius)
    {
        radius = newRadius;
    }
}
