/*
 * Fires the SmartProjectile on its own object automatically. After an optional delay it polls each
 * frame for the closest unit in range and launches at it; unless a target is required, it instead
 * launches at once with the no-target value. OnProjectileFire is raised at most once, either at
 * launch or when the projectile hits before launching.
 */
using System.Collections;
using UnityEngine;

public class SmartAutoLaucher : MonoBehaviour
{
    public SmartProjectile SmartProjectile { get; set; }
    [SerializeField]
    private float range = 30f;
    [SerializeField]
    private float autoLaunchDelay = 0f;
    [SerializeField]
    private bool onlyFireWithTarget = false;
    [SerializeField]
    private FXEffect onFireEffect;

    public System.Action<SmartProjectile> OnProjectileFire;

    private EntityController entityController;

    private bool fired = false;

    private void Awake ()
    {
        SmartProjectile = GetComponent<SmartProjectile>();
        entityController = GetComponent<EntityController>();
    }

    private void OnEnable ()
    {
        // Hooks the early-hit path; Awake has already found the projectile.
        SmartProjectile.OnProjectileHit += ProjectilePremature;
    }

    private void OnDisable ()
    {
        SmartProjectile.OnProjectileHit -= ProjectilePremature;
    }

    private IEnumerator Start ()
    {
        if (autoLaunchDelay > 0f)
        {
            yield return new WaitForSeconds(autoLaunchDelay);
        }

        while (true)
        {
            if (TargetSelectionHelper.GetClosestUnitInRadius(transform.position, range, out EntityController closestEnemy, entityController.Team, false))
            {
                Launch(closestEnemy.transform.position);
                break;
            }
            else if (!onlyFireWithTarget)
            {
                // Movers read Vector3.one * -100 as no target and pick their own heading.
                Launch(Vector3.one * -100f);
                break;
            }

            yield return null;
        }
    }

    private void Launch (Vector3 direction)
    {
        // Projectile can move on its own
        transform.SetParent(null);

        SmartProjectile.Launch(direction);
        // The fire effect gets no target, owner or activator.
        onFireEffect?.Activate(null, null, null);

        if (fired)
        {
            return;
        }

        fired = true;
        OnProjectileFire?.Invoke(SmartProjectile);
    }

    private void ProjectilePremature (SmartProjectile smartProjectile)
    {
        // A hit after launch has already reported, so it is skipped here.
        if (fired)
        {
            return;
        }

        fired = true;
        OnProjectileFire?.Invoke(smartProjectile);
    }
}
