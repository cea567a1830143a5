/// <summary>
/// Carries a sold item through the sale validators, with a pass flag that starts true. The copy
/// constructor shares the same ItemData but keeps its own flag.
/// </summary>
public class QuestSellItemPayload
{
	public ItemData Data;

	public bool CurrentState = true;

	public QuestSellItemPayload(ItemData itemData)
	{
		Data = itemData;
	}

	public QuestSellItemPayload(QuestSellItemPayload toCopy)
	{
		Data = toCopy.Data;
		CurrentState = toCopy.CurrentState;
	}
}
