/// <summary>
/// Cooldown math shared by every unit.
/// </summary>
public static class CooldownHelper
{
    /// <summary>
    /// The Mult of haste speeds cooldowns up: Mult 50 turns 3 s into 2 s. A negative Mult slows them
    /// down: Mult -50 turns 2 s into 3 s. Bosses feel a third of any slow.
    /// </summary>
    public static float CalculateCooldown(float baseCooldown, AttributeValue haste, bool isBoss)
    {
        float mult = haste.Mult;
        if (isBoss && mult < 0f)
        {
            mult /= 3f;
        }

        return mult >= 0f
            ? baseCooldown * 100f / (100f + mult)
            : baseCooldown * (100f - mult) / 100f;
    }
}
