/*
 * Fires a fan of projectiles centred on the closest unit that TargetSelectionHelper finds within
 * Range for this entity's team. TrySkill works out the cooldown, computes the aim angle and calls
 * Fire once per shot. Fire spawns each projectile at this object and launches it toward one point
 * on the fan, then links it to this entity's team.
 */
using UnityEngine;

/// <summary>
/// A volley projectile shoots multiple projectiles in the direction closest enemy
/// </summary>
public class VolleyProjectileSkill : ProjectileSkill
{
    [SerializeField] private float totalArcDegrees = 45;
    [SerializeField] private int totalShots = 3;
    
    public override bool TrySkill(out float cooldown)
    {
        // Cooldown is set before the target check, so callers receive it even when no target is
        // found and false is returned.
        cooldown = AttributeController.CalculateCooldown(CooldownAttribute);

        // Get closest object in range with an enemy team
        if (!TargetSelectionHelper.GetClosestUnitInRadius(transform.position, Range, out EntityController closestUnit, Entity.Team)) return false;

        
        var halfShots = totalShots/2;
        var degreesPerStep = totalArcDegrees / totalShots;
        
        
        // With 3 shots over 45 degrees, halfShots is 1 and each step is 15, so the shots go at the
        // target angle minus 15, the target angle itself and the target angle plus 15.
        var angle = Mathf.Atan2( closestUnit.transform.position.y - transform.position.y ,closestUnit.transform.position.x - transform.position.x ) * Mathf.Rad2Deg - halfShots * degreesPerStep;

        for (int i = 0; i < totalShots; i++)
        {
            var newAngleInDegrees = angle + degreesPerStep * i;
            
            // Each aim point lies 5 units from this object along its shot angle.
            var xPoint = 5 * Mathf.Cos(newAngleInDegrees * Mathf.Deg2Rad);
            var yPoint = 5 * Mathf.Sin(newAngleInDegrees * Mathf.Deg2Rad);
            
            Vector2 targetPoint = new Vector2(xPoint + transform.position.x, yPoint + transform.position.y);
            Fire(targetPoint);
        }

        GraphicsContainer.LookAt(closestUnit.transform);
        GraphicsContainer.AttackAnimation();

        OnSkillActivated?.Invoke();
        return true;
    }

    /// <summary>
    ///  instantiates a projectile and calls to start it targetting the provided point
    /// </summary>
    /// <param name="targetPoint"></param>
    private void Fire(Vector2 targetPoint)
    {
        var newProj = Instantiate(DummyProjectilePrefab, transform.position, Quaternion.identity);

        if (ProjectileSpriteReplacement)
        {
            newProj.SetSprite(ProjectileSpriteReplacement);
        }

        newProj.Launch(targetPoint, Entity, ProjectileEffects, Move?.GetMove(), Targeter?.GetTargeter());
        newProj.GetComponent<EntityController>().LinkTeam(Entity);
    }
}
