/*
 * Holds the player's active quests and reroll state as static data, refills daily repeatable
 * quests at each UTC day boundary, and saves and loads all of it through IWickedSaveable.
 * FirstLoad restores the quests and timestamps, then starts DailyPeriodicCheck, which runs
 * DailyUpdate and RerollUpdate every ten real seconds; each acts only once its timestamp has
 * passed. Changes to quests or rerolls raise OnActiveQuestChanges, which QuestDisplay listens to.
 * Gameplay reports progress through the static events, and CompleteQuest pays XP and lets
 * DailyUpdate replace finished repeatables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

public class QuestManager : SerializedMonoBehaviour, IWickedSaveable
{
	/// <summary>
	/// Number of open repeatable quests that DailyUpdate keeps active.
	/// </summary>
	private const int DailyCap = 3;
	private const int RerollsMax = 1;

	public static List<QuestData> ActiveQuests = new List<QuestData>();

	private static int rerollsAvailable = RerollsMax;
	/// <summary>
	/// Unix times in seconds for the next reroll refill and the next daily refill. While they are
	/// zero, both remaining times are negative, so the first check treats both refills as due.
	/// </summary>
	private static long nextRerollTimestamp = 0;
	private static long nextDailyTimestamp = 0;

	// Event
	const int CurrentEvent = 3;

	public static QuestManager Instance { get; private set; }

	public static bool CanReroll => rerollsAvailable > 0;

	/// <summary>
	/// Becomes negative once the daily timestamp has passed; DailyUpdate uses its size to count the
	/// days missed.
	/// </summary>
	public static long GetDailyTimeRemaining => nextDailyTimestamp - ConnectionManager.SaveConnection.GetServerTime();

	public static long GetRerollTimeRemaining => nextRerollTimestamp - ConnectionManager.SaveConnection.GetServerTime();

	public static event Action OnActiveQuestChanges;

	public static event Action<QuestData> OnQuestComplete;

	public static event Action OnWin;

	public static event Action<EntityController> OnElimination;
	public static Action<QuestUpgradePayload> OnUpgrade;

	public static Action<QuestSellItemPayload> OnItemEvent;

	public static Action<QuestGenericPayload> OnGeneric;

	/// <summary>
	/// Keeps one instance across scenes; any later copy destroys itself.
	/// </summary>
	public void Awake()
	{
		if (Instance && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Started from FirstLoad and runs for the life of this object.
	/// </summary>
	IEnumerator DailyPeriodicCheck()
	{
		WaitForSecondsRealtime timer10sec = new WaitForSecondsRealtime(10);

		while (true)
		{
			// Secondary alert, this situation should not happen but it is to ensure no breaks or other oversights.
			FixTimers();

			DailyUpdate();
			RerollUpdate();
			yield return timer10sec;
		}
	}

	/// <summary>
	/// Sets to the next day if the timer is more than a day away.
	/// </summary>
	private void FixTimers()
	{
		// A timestamp more than TimeToSeconds.Days away is pulled to five seconds from now, so a
		// later pass fires the update; the reroll reset also saves at once.
		if (GetDailyTimeRemaining > TimeToSeconds.Days)
			ResetDailyTimer();

		if (GetRerollTimeRemaining > TimeToSeconds.Days)
			ResetRerollTimer();
	}

	/// <summary>
	/// bypass skips the timer test and tops the quests up to the full cap.
	/// </summary>
	public static void DailyUpdate(bool bypass = false)
	{
		if (!bypass && GetDailyTimeRemaining > 0)
			return;

		int currForeverCount = 0;
		List<QuestData> forRemoval = new List<QuestData>();
		foreach (QuestData activeQuest in ActiveQuests)
		{
			if (activeQuest.EventType != QuestEventType.Repeatable)
				continue;
			// Completed repeatables are queued for removal, and open ones count toward the cap.
			if (activeQuest.CheckComplete())
				forRemoval.Add(activeQuest);
			else
				currForeverCount++;
		}

		// With three or more open repeatables nothing changes and the timestamp is not advanced,
		// so each later check tries again.
		if (currForeverCount >= DailyCap)
			return;

		forRemoval.ForEach(x => ActiveQuests.Remove(x));
		// Without bypass, this allows one quest per elapsed day plus one. For example, a timestamp
		// 1.5 × TimeToSeconds.Days in the past gives floor(1.5) + 1 = 2; with one open repeatable,
		// the loop runs for i = 1 and 2, adds two quests and stops at DailyCap.
		int remainingQuests = bypass ? DailyCap : Mathf.FloorToInt(Mathf.Abs(GetDailyTimeRemaining) / (float) (TimeToSeconds.Days)) + 1;
		for (int i = currForeverCount; i < DailyCap && remainingQuests >= 1; remainingQuests--, i++)
			ActiveQuests.Add(QuestFactory.CreateDaily(ActiveQuests.Select(x => x.ID).ToList()));
		// The next refill is the coming UTC midnight.
		nextDailyTimestamp = GetNextTimeBreakpoint();
		OnActiveQuestChanges?.Invoke();
	}

	private static void RerollUpdate()
	{
		// Rerolls refill all at once to RerollsMax at each day boundary, not one at a time.
		if (GetRerollTimeRemaining > 0)
			return;

		rerollsAvailable = RerollsMax;
		nextRerollTimestamp = GetNextTimeBreakpoint();
		OnActiveQuestChanges?.Invoke();
	}

	/// <summary>
	/// Returns the next UTC midnight after the server time, as Unix seconds. For example, day N at
	/// 14:30:15 becomes day N+1 at 14:30:15, and stripping the hours, minutes and seconds gives day
	/// N+1 at 00:00:00.
	/// </summary>
	private static long GetNextTimeBreakpoint()
	{
		DateTime dateTime = new DateTime(DateTime.UnixEpoch.Ticks, DateTimeKind.Utc);
		dateTime = dateTime.AddSeconds(ConnectionManager.SaveConnection.GetServerTime());
		dateTime = dateTime.AddDays(1);
		dateTime = dateTime.AddHours(-dateTime.Hour);
		dateTime = dateTime.AddMinutes(-dateTime.Minute);
		dateTime = dateTime.AddSeconds(-dateTime.Second);

		return (dateTime.Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerSecond;
	}

	public static void RerollQuest(QuestData toReroll)
	{
		// With RerollsMax at 1, this requires the single reroll to be unused.
		if (rerollsAvailable < RerollsMax)
			return;

		int index = ActiveQuests.IndexOf(toReroll);
		if (index == -1)
			return;

		// The old quest's ID is in the list handed to CreateDaily twice, once from the active list
		// and once added here, before the quest is removed; the new quest takes the same index.
		List<string> idsForExclusion = ActiveQuests.Select(x => x.ID).ToList();
		idsForExclusion.Add(toReroll.ID);
		ActiveQuests.RemoveAt(index);
		ActiveQuests.Insert(index, QuestFactory.CreateDaily(idsForExclusion));
		rerollsAvailable--;
		OnActiveQuestChanges?.Invoke();
	}

	public static void QuestProgressWin() => OnWin?.Invoke();

	public static void QuestProgressElimination(EntityController eliminatedEntity) => OnElimination?.Invoke(eliminatedEntity);

	public static void CompleteQuest(QuestData completedQuest)
	{
		AccountManager.AddXP(completedQuest.Reward);
		OnQuestComplete?.Invoke(completedQuest);
		// DailyUpdate acts here only if the daily timestamp has passed.
		DailyUpdate();
		FunStuffProgression.IncrementCounter(FunStuffCounterTypes.QuestCompletes);
	}

	#region Events

	/// <summary>
	/// Appends two event quests tagged with CurrentEvent; FirstLoad keeps saved quests from this
	/// event and drops those from other events.
	/// </summary>
	private void CreateEventQuests()
	{
		var list = ActiveQuests;
		List<QuestData> eventQuests = new List<QuestData>
		{
			QuestFactory.Create(new QuestSave
			{
				ID = "halloween2025_1",
				QuestType = QuestType.Elimination,
				EventType = QuestEventType.Event,
				Reward = 1000,
				TotalProgress = 300,
				EventID = CurrentEvent,
				ValidatorData = new List<QuestValidatorSave>
				{
					new QuestValidatorSave(1),
					new QuestValidatorSave(0, new List<string>{"nana"})
				}
			}),
			QuestFactory.Create(new QuestSave
			{
				ID = "halloween2025_2",
				QuestType = QuestType.Elimination,
				EventType = QuestEventType.Event,
				Reward = 1000,
				TotalProgress = 50,
				EventID = CurrentEvent,
				ValidatorData = new List<QuestValidatorSave>
				{
					new QuestValidatorSave(1),
					new QuestValidatorSave(0, new List<string>{"hero"})
				}
			})
		};

		list.AddRange(eventQuests);
	}

	#endregion Events

	#region IWickedSaveable Interface

	public string GetKey() => "QuestManager";

	/// <summary>
	/// Stores each active quest's save data along with the timestamps, the reroll count and the
	/// current event number; FirstLoad reads the same keys.
	/// </summary>
	public JObject GetSavableDataGlobal()
	{
		JArray data = new JArray();
		foreach (QuestData questData in ActiveQuests)
			data.Add(JToken.FromObject(questData.GetSaveData()));

		JObject jObject = new JObject();

		//save active quests
		jObject.Add("SavedQuests", data);

		// save timers
		jObject.Add("nextDailyTimestamp", nextDailyTimestamp);
		jObject.Add("nextRerollTimestamp", nextRerollTimestamp);
		jObject.Add("rerollsAvailable", rerollsAvailable);

		jObject.Add("SavedEvent", CurrentEvent);

		return jObject;
	}

	public JObject GetSavableDataGlobalRun() => null;
	public JObject GetSavableDataLocal() => null;
	public JObject GetSavableDataLocalRun() => null;

	public void LegacyLoad()
	{
		//Forever has always existed - we can always just do global load for it
	}

	public void FirstLoad()
	{
		JObject saveData = WickedSaveManager.GetGlobalData(GetKey());
		JToken jToken;
		// The quest list is replaced only when the save has a SavedQuests entry; otherwise the
		// existing static list stays.
		if (saveData.TryGetValue("SavedQuests", out jToken))
		{
			ActiveQuests = new List<QuestData>();
			int brokenDailyCount = 0;
			// A saved quest is skipped if it is finished, if it belongs to an event other than
			// CurrentEvent (EventID -1 is always kept), or if QuestFactory.IsValid rejects it.
			foreach (QuestSave loadData in jToken.ToObject<List<QuestSave>>())
			{
				// Correct for completed save
				if (loadData.CurrentProgress >= loadData.TotalProgress)
					continue;

				// If Daily, it is always true if belongs to current events
				if (loadData.EventID != -1 && loadData.EventID != CurrentEvent)
					continue;

				if (!QuestFactory.IsValid(loadData))
				{
					Debug.LogError($"[Quest] Dropping unsatisfiable saved quest '{loadData.ID}' (blank validator parm).");
					// Only rejected repeatables are counted, and each is replaced by a fresh daily
					// after the loop; rejected event quests are simply dropped.
					if (loadData.EventType == QuestEventType.Repeatable)
						brokenDailyCount++;
					continue;
				}

				ActiveQuests.Add(QuestFactory.Create(loadData));
			}

			// Replacement Daily for Dailies
			for(int i = 0; i < brokenDailyCount; ++i)
				ActiveQuests.Add(QuestFactory.CreateDaily(ActiveQuests.Select(x => x.ID).ToList()));
		}

		if (saveData.TryGetValue("nextDailyTimestamp", out jToken))
			nextDailyTimestamp = (long) jToken;

		if (saveData.TryGetValue("nextRerollTimestamp", out jToken))
			nextRerollTimestamp = (long) jToken;

		if (saveData.TryGetValue("rerollsAvailable", out jToken))
			rerollsAvailable = (int) jToken;

		// Periodic checks start only after loading, so they compare against the saved timestamps.
		StartCoroutine(DailyPeriodicCheck());
	}

	public void SlotLoad()
	{
		//Forever has always existed - we can always just do global load for it
	}

	#endregion IWickedSaveable Interface

	/// <summary>
	/// Replaces all active quests with three new dailies.
	/// </summary>
	private void GenerateRandomDailies()
	{
		ActiveQuests.Clear();
		ActiveQuests.Add(QuestFactory.CreateDaily(ActiveQuests.Select(x => x.ID).ToList()));
		ActiveQuests.Add(QuestFactory.CreateDaily(ActiveQuests.Select(x => x.ID).ToList()));
		ActiveQuests.Add(QuestFactory.CreateDaily(ActiveQuests.Select(x => x.ID).ToList()));
		OnActiveQuestChanges?.Invoke();
	}

	/// <summary>
	/// Sets each quest's progress to its total and then calls ProgressQuest(1) on it.
	/// </summary>
	private void CompleteQuests()
	{
		foreach (QuestData quest in ActiveQuests)
		{
			quest.CurrentProgress = quest.TotalProgress;
			quest.ProgressQuest(1);
		}

		OnActiveQuestChanges?.Invoke();
	}

	private void ClearDailies()
	{
		ActiveQuests.Clear();
		OnActiveQuestChanges?.Invoke();
	}

	private void ResetRerollTimer()
	{
		// Makes the reroll refill due in five seconds and saves straight away.
		nextRerollTimestamp = ConnectionManager.SaveConnection.GetServerTime() + 5;
		WickedSaveManager.Instance.SaveAll();
	}

	private void ResetDailyTimer() => nextDailyTimestamp = ConnectionManager.SaveConnection.GetServerTime() + 5;

	/// <summary>
	/// Forces a top-up to DailyCap regardless of the timer.
	/// </summary>
	private void AddDaily() => DailyUpdate(true);
}
