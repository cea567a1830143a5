/// <summary>
/// Cooldown callbacks: the enter callback receives a float, reset receives nothing, and GetCoolup
/// returns a float.
/// </summary>
public interface ICooldown
{
    System.Action<float> OnCooldownEnter { get; set; }
    System.Action OnCooldownReset { get; set; }

    float GetCoolup();
}
