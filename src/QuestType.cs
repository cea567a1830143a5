/// <summary>
/// Type of quests
/// </summary>
public enum QuestType
{
    /// <summary>
    /// Generic is 4, the last value.
    /// </summary>
    WinCon, //0
    Elimination, //1
    Upgrade, //2
    ItemSell, //3
    Generic // 4
}
