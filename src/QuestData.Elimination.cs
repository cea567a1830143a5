/*
 * Counts eliminations toward a quest. The constructor subscribes to QuestManager.OnElimination,
 * and each elimination is passed through the Validators chain. When the final state is still true,
 * progress goes up by one. Unsubscribe detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class QuestDataElimination : QuestData
{
    /// <summary>
    /// NonSerialized, so the validators are not saved with the quest and exist only in memory.
    /// </summary>
    [NonSerialized]
    public List<Func<QuestEliminationPayload, QuestEliminationPayload>> Validators = new List<Func<QuestEliminationPayload, QuestEliminationPayload>>();

    public QuestDataElimination(QuestSave questSave) : base(questSave)
    {
        QuestType = QuestType.Elimination;
        QuestManager.OnElimination += OnElimination;
    }

    public void OnElimination(EntityController entityController)
    {
        // Each validator gets the previous one's payload and returns the next. The seed starts
        // true, so with no validators every elimination counts. A validator vetoes by returning
        // CurrentState false.
        bool result = Validators.Aggregate(
            new QuestEliminationPayload()
            {
                Entity = entityController,
                CurrentState = true,
            },
            (payload, func) => func(payload)).CurrentState;

        if (!result)
        {
            return;
        }

        ProgressQuest(1);
    }

    public override void Unsubscribe()
    {
        QuestManager.OnElimination -= OnElimination;
    }
}

public class QuestEliminationPayload
{
    public EntityController Entity;
    public bool CurrentState;
}
