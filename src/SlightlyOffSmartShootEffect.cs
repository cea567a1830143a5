/*
 * Shoot effect that fires each projectile from a random point up to varianceFactor away in the XY
 * plane, drawn as a red gizmo.
 */
using UnityEngine;

public class SlightlyOffSmartShootEffect : SmartShootEffect
{
    [SerializeField]
    private float varianceFactor = .1f;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, varianceFactor);
    }

    protected override void FireProjectile(Vector3 firePos)
    {
        var randomOffset = Random.insideUnitSphere * varianceFactor;
        randomOffset.z = 0;

        base.FireProjectile(firePos + randomOffset);
    }
}
