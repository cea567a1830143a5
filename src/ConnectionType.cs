/// <summary>
/// The platform a player connects through: Steam is 0, Google is 1 and Undefined is 2.
/// </summary>
public enum ConnectionType
{
    Steam,
    Google,
    Undefined
}
