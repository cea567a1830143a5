/*
 * Keeps one orb projectile pending above this object. After a wait, CreateOrb instantiates the orb
 * prefab as a child, links its team and attribute owner to this object and activates it. Start and
 * every end-of-wave event restart the cycle with the short 0.2 s wait. Each time an orb reports
 * firing, the cycle restarts with the full orbSpawnDelay. reloadRoutine holds the running
 * coroutine, so a restart can cancel it.
 */
using System.Collections;
using UnityEngine;
public class ArcaneRuneProjectileSpawner : MonoBehaviour
{
    [SerializeField]
    private float orbSpawnDelay = 3f;
    [SerializeField]
    private SmartAutoLaucher orbProjectile;
    private EntityController entityController;
    private AttributeController attributeController;
    private Coroutine reloadRoutine;
    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }
    private void OnEnable()
    {
        CombatSpawner.Instance.OnEndWave += ResetReload;
    }
    private void OnDisable()
    {
        CombatSpawner.Instance.OnEndWave -= ResetReload;
    }
    private void Start()
    {
        ResetReload();
    }
    [ContextMenu("Reset Instant Reload")]
    private void ResetReload()
    {
        ResetReload(true);
    }
    [ContextMenu("Reset Reload")]
    private void ResetReload(bool instant)
    {
        // Without this stop, an earlier CreateOrb still waiting would also spawn an orb, leaving
        // two pending.
        if (reloadRoutine != null)
        {
            StopCoroutine(reloadRoutine);
        }
        
        reloadRoutine = StartCoroutine(CreateOrb(instant));
    }
    private IEnumerator CreateOrb(bool instant = false)
    {
        float waitTime = orbSpawnDelay;
        if (instant)
        {
            yield return new WaitForSeconds(.2f);
        }
        else
        {
            yield return new WaitForSeconds(waitTime);
        }
        SmartAutoLaucher orb = Instantiate(orbProjectile, transform);
        // This hook chains the cycle: firing calls ProjectileFired, which queues the next orb.
        orb.OnProjectileFire = orb.OnProjectileFire + ProjectileFired;
        orb.GetComponent<EntityController>().LinkTeam(entityController);
        orb.GetComponent<AttributeController>().SetNewOwner(attributeController);
        orb.gameObject.SetActive(true);
    }

    private void ProjectileFired(SmartProjectile smartProjectile)
    {
        ResetReload(false);
    }
}
