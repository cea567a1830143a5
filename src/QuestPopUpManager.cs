/*
 * Queues quests reported by QuestManager.OnQuestComplete and shows them one at a time through a
 * single QuestPopUp instance. One coroutine drains the queue. A new completion starts it only when
 * none is running, and disabling the object stops it while leaving unshown items queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestPopUpManager : MonoBehaviour
{
	[SerializeField] private QuestPopUp questPopUpRef;
	
	private List<QuestData> popUpsToShow = new List<QuestData>();
	private Coroutine popUpRoutine;
	private QuestPopUp questPopUp;

	private void OnEnable()
	{
		QuestManager.OnQuestComplete += OnQuestComplete;
		if (popUpRoutine == null && popUpsToShow.Count > 0)
			popUpRoutine = StartCoroutine(ShowQuests());
	}

	private void OnDisable()
	{
		QuestManager.OnQuestComplete -= OnQuestComplete;
		if (popUpRoutine != null)
			StopCoroutine(popUpRoutine);
		popUpRoutine = null;
	}

	/// <summary>
	/// The popup is created as a child of this object.
	/// </summary>
	private void Start() => questPopUp = Instantiate(questPopUpRef, transform);

	private void OnQuestComplete(QuestData data)
	{
		// Quests are queued even while a run is in progress; the running loop picks them up.
		popUpsToShow.Add(data);
		if (popUpRoutine == null)
			popUpRoutine = StartCoroutine(ShowQuests());
	}

	private IEnumerator ShowQuests()
	{
		yield return null; // Delay a frame
		while (!popUpsToShow.IsEmpty())
		{
			yield return questPopUp.RunPopUp(popUpsToShow[0]);
			// A quest is removed only after its popup finishes, so one cut off by disabling is
			// shown again when OnEnable restarts the queue.
			popUpsToShow.RemoveAt(0);
		}

		// Cleared here so the next completion starts a new run.
		popUpRoutine = null;
	}

	/// <summary>
	/// Queues a sample generic event quest to show a popup.
	/// </summary>
	private void Test()
	{
		QuestData test = new QuestDataGeneric(new QuestSave
		{
			ID = "valentines1",
			QuestType = QuestType.Generic,
			EventType = QuestEventType.Event,
			Reward = 1000,
			TotalProgress = 300,
			ValidatorData = new List<QuestValidatorSave>
			{
				new QuestValidatorSave(0, new List<string>{"cupidValentine"})
			}
		});
		OnQuestComplete(test);
	}
}
