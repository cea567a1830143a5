/*
 * Shakes the screen with the configured amplitude, frequency and duration on each activation,
 * ignoring its arguments; it has no attributes to load.
 */
using BRAVETOR.Utilities;
using UnityEngine;

public class ScreenshakeEffect : EffectBase
{
    [SerializeField]
    private float amplitude = 1.0f;
    [SerializeField]
    private float frequency = 1.0f;
    [SerializeField]
    private float duration = 0.2f;

    public override void Activate (EntityController target, EntityController owner, GameObject activator = null)
    {
        HelperExtras.Shake(amplitude, frequency, duration);
    }

    public override void LoadAttributes (AttributeController attributeController)
    {
    }
}
