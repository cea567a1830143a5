public enum ZoneStates
{
    /// <summary>
    /// Locked is 0, so unset zones read as Locked.
    /// </summary>
    Locked, //0 - Not Available yet
    Unlocked, //1 - You can do this
    Beaten //2 - Completed
}
