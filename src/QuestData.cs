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
		ValidatorData = questSave.ValidatorData;
		EventID = questSave.EventID;
	}

	public abstract void Unsubscribe();

	public virtual void ProgressQuest(int progressValue = 1)
	{
		// Progress is ignored outside duel mode unless achievements are enabled.
		if (!DuelProgressManager.IsGameModeDuel && !AchievementManager.IsAchievementsEnabled())
		{
			return;
		}
		CurrentProgress += progressValue;
		// Overshoot is clamped, e.g. progress 9 of 10 plus 3 stores 10, not 12.
		if (CheckComplete())
		{
			CurrentProgress = TotalProgress;
			QuestComplete();
		}
	}

	public void QuestComplete()
	{
		// Unsubscribe before reporting so a completed quest cannot progress again.
		Unsubscribe();
		QuestManager.CompleteQuest(this);
	}

	public bool CheckComplete()
	{
		return CurrentProgress >= TotalProgress;
	}

	public QuestSave GetSaveData()
	{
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
		string str = "questPrompt_" + ID;
		string text = LeanLocalization.GetTranslationText(str);
		if (text == null)
		{
			return str;
		}
		try
		{
			text = text.Replace("{total}", $"{TotalProgress}");
			// Prompt token looks like {heroName0@0}: the three characters after "{heroName" are
			// validator index, '@', parm index, so each index must be a single digit.
			int num = text.LastIndexOf("{heroName");
			if (num == -1)
			{
				return text;
			}
			string text2 = text.Substring(num + "{heroName".Length, 3);
			int num2 = int.Parse(text2.Split("@")[0]);
			int num3 = int.Parse(text2.Split("@")[1]);
			// Reads the hero ID out of the validator's parameters; a bad index throws and falls to
			// the catch below, returning the text with the token left in.
			string heroID = ValidatorData[num2].Parms[num3];
			HeroDataRework heroByID = HeroDataManager.Instance.GetHeroByID(heroID);
			if (!heroByID)
			{
				Debug.LogError($"validatorFinder({text2}) | validatorIndex({num2}) | parmIndex({num3}) | parm({heroID})");
				Debug.Log("ValidatorData:");
				int num4 = 0;
				foreach (QuestValidatorSave validatorDatum in ValidatorData)
				{
					foreach (string parm in validatorDatum.Parms)
					{
						Debug.Log($"Parm num {num4} / index {validatorDatum.Index}: value {parm}");
					}
					num4++;
				}
				return text;
			}
			string translationText = LeanLocalization.GetTranslationText("heroName_" + heroByID.Name);
			// A missing hero name translation removes the token instead of leaving it visible.
			return text.Replace("{heroName" + text2 + "}", translationText ?? "");
		}
		catch (Exception ex)
		{
			Debug.LogError((object)("Error while parsing quests (" + text + "): " + ex.Message));
		}
		return text;
	}
}
