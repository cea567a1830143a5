/// <summary>
/// Scales projectile speed by a float modifier that the caller supplies.
/// </summary>
public interface IProjectileSpeed
{
    void MultiplyProjectileSpeed(float modifier);
}
