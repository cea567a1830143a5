/*
 * Describes an upgrade, before and after, for the upgrade validators, with a pass flag that starts
 * true.
 */
using System.Collections.Generic;

public class QuestUpgradePayload
{
	public bool CurrentState = true;

	/// <summary>
	/// Both levels default to 1, so a payload whose levels are left unset fails the level
	/// validator, which rejects unchanged levels.
	/// </summary>
	public int LevelOld = 1;

	public int LevelNew = 1;

	public List<ItemData> ItemsOld = new List<ItemData>();

	public List<ItemData> ItemsNew = new List<ItemData>();

	public List<AttKeyValue> AttributesOld = new List<AttKeyValue>();

	public List<AttKeyValue> AttributesNew = new List<AttKeyValue>();

	public QuestUpgradePayload()
	{
	}

	/// <summary>
	/// Copies each list into a new one, so adding or removing entries on the copy leaves the
	/// source's lists intact.
	/// </summary>
	public QuestUpgradePayload(QuestUpgradePayload toCopy)
	{
		CurrentState = toCopy.CurrentState;
		LevelOld = toCopy.LevelOld;
		LevelNew = toCopy.LevelNew;
		ItemsOld = new List<ItemData>(toCopy.ItemsOld);
		ItemsNew = new List<ItemData>(toCopy.ItemsNew);
		AttributesOld = new List<AttKeyValue>(toCopy.AttributesOld);
		AttributesNew = new List<AttKeyValue>(toCopy.AttributesNew);
	}
}
