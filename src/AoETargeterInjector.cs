/*
 * Keeps an inspector-set radius and target type, lets IRadius scale the radius, draws the radius
 * as a yellow gizmo, and builds a new AoETargeter from the current values on each GetTargeter
 * call.
 */
using UnityEngine;

public class AoETargeterInjector : ProjectileTargeterInjector, IRadius
{
    [SerializeField] private float radius;

    [SerializeField] private TargetType targetType;

    public void MultiplyRadius(float modifier)
    {
        // Scaling compounds, so two calls with 1.5 leave the radius at 2.25 times its start.
        radius *= modifier;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

    public override ProjectileTargeter GetTargeter()
    {
        return new AoETargeter(targetType, radius);
    }
}
