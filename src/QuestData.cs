/*
 * Holds a quest's live progress and converts it to and from QuestSave. Subclasses subscribe to a
 * QuestManager event in their constructors and call ProgressQuest when their validators accept an
 * event. Once CurrentProgress reaches TotalProgress, ProgressQuest clamps it, unsubscribes and
 * hands the quest to QuestManager.CompleteQuest. ToString builds the localized prompt and fills in
 * hero names from ValidatorData.
 */
using Lean.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class QuestData
{
	public string ID;

	public QuestType QuestType;

	public int Reward = 100;

	public int CurrentProgress;

	public int TotalProgress = 1;

	public QuestEventType EventType;

	public int EventID = -1;

	public List<QuestValidatorSave> ValidatorData = new List<QuestValidatorSave>();

	public QuestData(QuestSave questSave)
	{
		ID = questSave.ID;
		CurrentProgress = questSave.CurrentProgress;
		TotalProgress = questSave.TotalProgress;
		EventType = questSave.EventType;
		QuestType = questSave.QuestType;
		Reward = questSave.Reward;
		// The save's list is taken by reference, so later changes to the validator data show up in
		// both objects.
		ValidatorData = questSave.ValidatorData;
		EventID = questSave.EventID;
	}

	public abstract void Unsubscribe();

	public virtual void ProgressQuest(int progressValue = 1)
	{
		// Progress is ignored unless the game is in duel mode or achievements are enabled.
		if (!DuelProgressManager.IsGameModeDuel && !AchievementManager.IsAchievementsEnabled())
		{
			return;
		}
		CurrentProgress += progressValue;
		if (CheckComplete())
		{
			// Overshoot is clamped: at 9 of 10 with progressValue 3, progress becomes 10, not 12.
			CurrentProgress = TotalProgress;
			QuestComplete();
		}
	}

	public void QuestComplete()
	{
		// Unsubscribing first stops later events from advancing a quest that is already complete.
		Unsubscribe();
		QuestManager.CompleteQuest(this);
	}

	public bool CheckComplete()
	{
		return CurrentProgress >= TotalProgress;
	}

	public QuestSave GetSaveData()
	{
		// ValidatorData is passed by reference here too, so the save and the quest share one list.
		return new QuestSave
		{
			ID = ID,
			QuestType = QuestType,
			Reward = Reward,
			CurrentProgress = CurrentProgress,
			TotalProgress = TotalProgress,
			EventType = EventType,
			ValidatorData = ValidatorData,
			EventID = EventID
		};
	}

	public override string ToString()
	{
		string promptKey = "questPrompt_" + ID;
		string prompt = LeanLocalization.GetTranslationText(promptKey);
		if (prompt == null)
		{
			return promptKey;
		}
		try
		{
			prompt = prompt.Replace("{total}", $"{TotalProgress}");
			int tokenIndex = prompt.LastIndexOf("{heroName");
			if (tokenIndex == -1)
			{
				return prompt;
			}
			// A token such as {heroName0@1} yields the three characters 0@1, meaning validator 0
			// and parameter 1, whose value is the hero ID looked up below. Only the last such
			// token in the prompt is handled, and only single-digit indices fit in three
			// characters.
			string validatorFinder = prompt.Substring(tokenIndex + "{heroName".Length, 3);
			int validatorIndex = int.Parse(validatorFinder.Split("@")[0]);
			int parmIndex = int.Parse(validatorFinder.Split("@")[1]);
			string heroID = ValidatorData[validatorIndex].Parms[parmIndex];
			HeroDataRework heroByID = HeroDataManager.Instance.GetHeroByID(heroID);
			if (!heroByID)
			{
				Debug.LogError($"validatorFinder({validatorFinder}) | validatorIndex({validatorIndex}) | parmIndex({parmIndex}) | parm({heroID})");
				Debug.Log("ValidatorData:");
				int validatorNumber = 0;
				foreach (QuestValidatorSave validatorDatum in ValidatorData)
				{
					foreach (string parm in validatorDatum.Parms)
					{
						Debug.Log($"Parm num {validatorNumber} / index {validatorDatum.Index}: value {parm}");
					}
					validatorNumber++;
				}
				return prompt;
			}
			// A missing hero-name translation is replaced by an empty string, not null.
			return prompt.Replace("{heroName" + validatorFinder + "}", LeanLocalization.GetTranslationText("heroName_" + heroByID.Name) ?? "");
		}
		catch (Exception ex)
		{
			Debug.LogError("Error while parsing quests (" + prompt + "): " + ex.Message);
		}
		return prompt;
	}
}
