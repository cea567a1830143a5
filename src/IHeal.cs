/// <summary>
/// Scales the implementer's healing by a float multiplier.
/// </summary>
public interface IHeal
{
    void MultiplyHeal(float modifier);
}
