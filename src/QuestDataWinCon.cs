/*
 * Counts wins. It subscribes to QuestManager.OnWin on construction and detaches in Unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class QuestDataWinCon : QuestData
{
	public List<Func<QuestWinConPayload, QuestWinConPayload>> Validators = new List<Func<QuestWinConPayload, QuestWinConPayload>>();

	public QuestDataWinCon(QuestSave questSave)
		: base(questSave)
	{
		base.QuestType = QuestType.WinCon;
		QuestManager.OnWin += OnWin;
	}

	private void OnWin()
	{
		// A win carries no data, so a fresh payload is seeded as passing. The validators
		// QuestFactory builds for indices 0 and 1 each reset it to false and set it true only when
		// their condition holds.
		if (Validators.Aggregate(new QuestWinConPayload
		{
			CurrentState = true
		}, (QuestWinConPayload payload, Func<QuestWinConPayload, QuestWinConPayload> func) => func(payload)).CurrentState)
		{
			ProgressQuest();
		}
	}

	public override void Unsubscribe()
	{
		QuestManager.OnWin -= OnWin;
	}
}
