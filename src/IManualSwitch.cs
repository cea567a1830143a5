/// <summary>
/// Manual switch. Calling SetState with no argument sets it to inactive.
/// </summary>
public interface IManualSwitch
{
    void SetState(bool active = false);
}
