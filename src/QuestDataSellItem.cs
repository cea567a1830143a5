/*
 * Counts item sales that pass every validator. The constructor subscribes to
 * QuestManager.OnItemEvent, and Unsubscribe detaches it when the quest completes or is loaded
 * already complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class QuestDataSellItem : QuestData
{
	[NonSerialized]
	public List<Func<QuestSellItemPayload, QuestSellItemPayload>> Validators = new List<Func<QuestSellItemPayload, QuestSellItemPayload>>();

	public QuestDataSellItem(QuestSave questSave)
		: base(questSave)
	{
		base.QuestType = QuestType.ItemSell;
		QuestManager.OnItemEvent += OnItemSell;
	}

	public override void Unsubscribe()
	{
		QuestManager.OnItemEvent -= OnItemSell;
	}

	private void OnItemSell(QuestSellItemPayload quest)
	{
		// The validators run in order on a copy of the event payload, and any of them can clear
		// CurrentState. With no validators, the copy passes unchanged and every sale counts.
		if (Validators.Aggregate(new QuestSellItemPayload(quest), (QuestSellItemPayload payload, Func<QuestSellItemPayload, QuestSellItemPayload> func) => func(payload)).CurrentState)
		{
			ProgressQuest();
		}
	}
}
