/// <summary>
/// Informing what chanes are possible with the built in behaviours present
/// </summary>
public interface IInjectorReceiver
{
    /// <summary>
    /// One injector per movement or targeter behaviour.
    /// </summary>
    void ChangeMovement(ProjectileMoveInjector projectileMove);
    void ChangeTargeter(ProjectileTargeterInjector projectileTargeter);
}
