/// <summary>
/// Lets a caller replace the implementer's delay with a new float value.
/// </summary>
public interface IDelayedActivation
{
    void SetTimer (float newDelay);
}
