/*
 * Counts generic quest events. The constructor subscribes to QuestManager.OnGeneric, and each
 * event payload is copied and run through the Validators chain. When the final state is true, the
 * quest progresses by the event's ProgressValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class QuestDataGeneric : QuestData
{
    [NonSerialized]
    public List<Func<QuestGenericPayload, QuestGenericPayload>> Validators = new List<Func<QuestGenericPayload, QuestGenericPayload>>();

    public QuestDataGeneric(QuestSave questSave) : base(questSave)
    {
        QuestType = QuestType.Generic;
        QuestManager.OnGeneric += OnEvent;
    }

    public override void Unsubscribe()
    {
        QuestManager.OnGeneric -= OnEvent;
    }

    private void OnEvent(QuestGenericPayload quest)
    {
        // The chain starts from a copy, so validators that change the payload leave the caller's
        // object untouched. The incoming CurrentState is kept, so an event raised with false never
        // counts.
        bool result = Validators.Aggregate(new QuestGenericPayload(quest), (payload, func) => func(payload)).CurrentState;

        if (!result)
        {
            return;
        }

        // Progress uses the original event's value, not the validated copy's, so a validator
        // cannot change the amount.
        ProgressQuest(quest.ProgressValue);
    }
}

public class QuestGenericPayload
{
    public string EventID = "TODO";
    public bool CurrentState = true;
    public int ProgressValue = 1;

    public QuestGenericPayload()
    {

    }

    public QuestGenericPayload(QuestGenericPayload toCopy)
    {
        CurrentState = toCopy.CurrentState;
        EventID = toCopy.EventID;
        ProgressValue = toCopy.ProgressValue;
    }
}
