/// <summary>
/// A serializable zone record that holds only its status, set through the constructor.
/// </summary>
[System.Serializable]
public class Zone
{
    public ZoneStates Status;

    public Zone(ZoneStates status)
    {
        Status = status;
    }
}
