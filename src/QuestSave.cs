/*
 * A serializable snapshot of a quest's fields. QuestData.GetSaveData writes it, and the QuestData
 * constructor and QuestFactory.Create read it. The defaults apply to any field the daily builders
 * leave unset.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestSave
{
	public string ID;

	public QuestType QuestType;

	public int Reward = 100;

	public int CurrentProgress;

	public int TotalProgress = 1;

	public QuestEventType EventType;

	public int EventID = -1;

	public List<QuestValidatorSave> ValidatorData = new List<QuestValidatorSave>();
}
