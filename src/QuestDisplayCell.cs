/*
 * Fills one quest row from a QuestData: the prompt, the XP reward, a progress bar and counter, and
 * a reroll button that stays visible only for repeatable quests. Setup must run before Reroll,
 * which passes the stored quest to QuestManager.RerollQuest.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestDisplayCell : MonoBehaviour
{
	[SerializeField] private TMP_Text questPromptText;
	[SerializeField] private TMP_Text rewardText;
	[SerializeField] private TMP_Text progressCounterText;
	[SerializeField] private Slider progressBar;
	[SerializeField] private Button repeatableSlot;

	[SerializeField] private Color completedColor = Color.green;

	private QuestData questData;

	public void Setup(QuestData questData)
	{
		this.questData = questData;
		questPromptText.text = questData.ToString();
		rewardText.text = $"{LeanLocalization.GetTranslationText("questRewardText")}: {questData.Reward} {LeanLocalization.GetTranslationText("questRewardXP")}";
		// Progress as a 0 to 1 fraction; for example, 3 of 4 gives 0.75.
		progressBar.value = (float) questData.CurrentProgress / (float) questData.TotalProgress;
		// When progress equals the total, the counter shows the localized complete text in
		// completedColor instead of "current/total".
		progressCounterText.text = questData.CurrentProgress == questData.TotalProgress ? (string) new ColoredText(LeanLocalization.GetTranslationText("questCompleteText") + "!", completedColor) : $"{questData.CurrentProgress}/{questData.TotalProgress}";
		if (questData.EventType != QuestEventType.Repeatable)
		{
			repeatableSlot.gameObject.SetActive(false);
			return;
		}
		// A repeatable quest can be rerolled only while QuestManager has a reroll left and the
		// quest is not finished.
		repeatableSlot.interactable = QuestManager.CanReroll && questData.CurrentProgress != questData.TotalProgress;
	}

	public void Reroll() => QuestManager.RerollQuest(questData);

	public Button GetRerollBtn() { return repeatableSlot; }
}
