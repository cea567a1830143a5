/// <summary>
/// Scales projectile size by a float modifier that the caller supplies.
/// </summary>
public interface IProjectileSize
{
    void MultiplyProjectileSize(float modifier);
}
