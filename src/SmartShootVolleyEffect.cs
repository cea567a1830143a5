/*
 * Fires a fan of projectileCount shots spread evenly across spreadAngle degrees and centred on the
 * direction to the target.
 */
using UnityEngine;

public class SmartShootVolleyEffect : SmartShootEffect
{
    [SerializeField]
    private float spreadAngle = 60f;
    [SerializeField]
    private int projectileCount = 3;

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        PreCalculateAndFire(target.transform.position);
    }

    private void PreCalculateAndFire (Vector2 position)
    {
        float agg = projectileCount / 2f;
        float interval = spreadAngle / projectileCount;
        // E.g. 3 shots over 60 degrees: agg 1.5, interval 20, start at base minus 20, giving
        // base-20, base and base+20.
        float starterAngle = (Mathf.Atan2(position.y - transform.position.y, position.x - transform.position.x) * Mathf.Rad2Deg) - (agg * interval) + (interval / 2f);
        for (int x = 0; x < projectileCount; x++)
        {
            float angle = starterAngle + (interval * x);
            // Each shot aims at a point 5 units from the shooter along its angle.
            float projectileDirXPosition = 5 * Mathf.Cos(angle * Mathf.Deg2Rad);
            float projectileDirYPosition = 5 * Mathf.Sin(angle * Mathf.Deg2Rad);

            var spawnPos = new Vector2(projectileDirXPosition + transform.position.x, projectileDirYPosition + transform.position.y);
            FireProjectile(spawnPos);
        }
    }
}
