/// <summary>
/// Keys for five counters, covering normal runs, duel runs, quest completions, highest loop and
/// tutorial runs.
/// </summary>
public enum FunStuffCounterTypes
{
    NormalRuns,
    DuelsRuns,
    QuestCompletes,
    HighestLoop,
    TutorialRuns
}
