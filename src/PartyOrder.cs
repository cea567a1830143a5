/// <summary>
/// Mapping the party slots to the enum
/// </summary>
public enum PartyOrder
{
    /// <summary>
    /// Front Slot
    /// </summary>
    Front,
    /// <summary>
    /// Left Slot
    /// </summary>
    Left,
    /// <summary>
    /// Back Slot
    /// </summary>
    Back,
    /// <summary>
    /// Right Slot
    /// </summary>
    Right
}
