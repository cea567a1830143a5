/// <summary>
/// Carries only a pass flag for win validators. The flag defaults to false, so QuestDataWinCon
/// seeds it as true.
/// </summary>
public class QuestWinConPayload
{
	public bool CurrentState;

	public QuestWinConPayload()
	{
	}

	public QuestWinConPayload(QuestWinConPayload toCopy)
	{
		CurrentState = toCopy.CurrentState;
	}
}
