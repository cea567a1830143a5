/*
 * Counts upgrades that pass every validator. It subscribes to QuestManager.OnUpgrade on
 * construction and detaches in Unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class QuestDataUpgrade : QuestData
{
	[NonSerialized]
	public List<Func<QuestUpgradePayload, QuestUpgradePayload>> Validators = new List<Func<QuestUpgradePayload, QuestUpgradePayload>>();

	public QuestDataUpgrade(QuestSave questSave)
		: base(questSave)
	{
		base.QuestType = QuestType.Upgrade;
		QuestManager.OnUpgrade += OnUpgrade;
	}

	public override void Unsubscribe()
	{
		QuestManager.OnUpgrade -= OnUpgrade;
	}

	private void OnUpgrade(QuestUpgradePayload quest)
	{
		// The copy, including its lists, goes through each validator in turn, so the caller's
		// payload is left untouched. An empty validator list counts every upgrade.
		if (Validators.Aggregate(new QuestUpgradePayload(quest), (QuestUpgradePayload payload, Func<QuestUpgradePayload, QuestUpgradePayload> func) => func(payload)).CurrentState)
		{
			ProgressQuest();
		}
	}
}
