/*
 * Shows a countdown to the next daily refill, updated once per real second, and calls
 * QuestManager.DailyUpdate when the countdown reads zero.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class QuestNoQuest : MonoBehaviour
{
	[SerializeField] private TMP_Text comebackTime;

	private IEnumerator Start()
	{
		while (true)
		{
			long timeRemaining = QuestManager.GetDailyTimeRemaining;
			// Shows whole hours when at least one hour remains, otherwise whole minutes, otherwise
			// seconds.
			long hours = timeRemaining / TimeToSeconds.Hours;
			long mins = timeRemaining / TimeToSeconds.Minutes;
			if (hours > 0)
				comebackTime.text = $"Come back in: {hours} hours";
			else if (mins > 0)
				comebackTime.text = $"Come back in: {mins} minutes";
			else
				comebackTime.text = $"Come back in: {timeRemaining} seconds";
			yield return new WaitForSecondsRealtime(1f);

			// Uses the value read before the one-second wait.
			if (timeRemaining == 0)
				QuestManager.DailyUpdate();
		}
	}
}
