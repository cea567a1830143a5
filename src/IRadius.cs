/// <summary>
/// Scales a radius by a float modifier that the caller supplies.
/// </summary>
public interface IRadius
{
    void MultiplyRadius(float modifier);
}
