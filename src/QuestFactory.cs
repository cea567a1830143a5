/*
 * Builds quests. CreateDaily picks a random daily ID and tier and fills a QuestSave. Create turns
 * any QuestSave into the matching QuestData subclass and attaches one validator delegate per
 * non-null QuestValidatorSave. Each validator's Index selects its rule and its Parms supply the
 * arguments; the delegates capture the save and read its Parms each time they run. IsValid lets a
 * QuestSave with empty validator parameters be detected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class QuestFactory
{
	/// <summary>
	/// Reward per tier: tier 0 pays 200, tier 1 pays 250 and tier 2 pays 300.
	/// </summary>
	private static readonly List<int> dailyRewardCurve = new List<int> { 200, 250, 300 };

	private static readonly List<string> dailyIDs = new List<string> { "winWithHeroX", "eliminateNanas", "eliminateHeroes", "upgradeLevel3" };

	public static QuestData CreateDaily(List<string> bannedDailies)
	{
		// Banned IDs are removed. If every ID is banned, all four are allowed again rather than
		// returning nothing.
		IEnumerable<string> candidateIDs = dailyIDs.Except(bannedDailies);
		if (candidateIDs.IsEmpty())
		{
			candidateIDs = new List<string>(dailyIDs);
		}
		string dailyID = candidateIDs.Random();
		// The integer Range excludes its upper bound, so the tier is 0, 1 or 2. It indexes both
		// the reward curve and each builder's progress list: tier 1 of eliminateNanas needs 30
		// eliminations and pays 250.
		int tierIndex = UnityEngine.Random.Range(0, 3);
		// A hero is picked on every call, although only winWithHeroX uses it.
		string heroID = PickDailyHeroID();
		if (dailyID == "winWithHeroX" && string.IsNullOrEmpty(heroID))
		{
			Debug.LogError("[Quest] Hero pool empty while building winWithHeroX - falling back to a hero-less daily.");
			// This fallback picks from all the other dailies and ignores the banned list.
			dailyID = dailyIDs.Where((string x) => x != "winWithHeroX").Random();
		}
		QuestSave questSave;
		switch (dailyID)
		{
		case "winWithHeroX":
			questSave = CreateDailyAuxWinHero(tierIndex, heroID);
			break;
		case "eliminateNanas":
			questSave = CreateDailyAuxEliminateNanas(tierIndex);
			break;
		case "upgradeLevel3":
			questSave = CreateDailyAuxUpgradeLvl3(tierIndex);
			break;
		// The default branch covers eliminateHeroes and any other ID.
		default:
			questSave = CreateDailyAuxEliminateHeroes(tierIndex);
			break;
		}
		// These assignments overwrite anything the builders set, so ID, event type and reward are
		// decided only here.
		questSave.ID = dailyID;
		questSave.EventType = QuestEventType.Repeatable;
		questSave.Reward = dailyRewardCurve.SafeIndex(tierIndex);
		return Create(questSave);
	}

	private static string PickDailyHeroID()
	{
		// With no hero manager this returns null, which makes CreateDaily drop winWithHeroX.
		if (HeroDataManager.Instance == null)
		{
			return null;
		}
		// Available heroes are tried first, then the default heroes if none of them yields an ID.
		string heroID = PickHeroID(HeroDataManager.GetAvailableHeroes());
		if (!string.IsNullOrEmpty(heroID))
		{
			return heroID;
		}
		return PickHeroID(HeroDataManager.GetDefaultHeroes());
	}

	private static string PickHeroID(List<HeroDataRework> heroes)
	{
		// A null list gives null. Null heroes and heroes without an ID are skipped.
		return heroes?.Where((HeroDataRework x) => x != null && !string.IsNullOrEmpty(x.ID)).Select((HeroDataRework x) => x.ID).Random();
	}

	public static bool IsValid(QuestSave questSave)
	{
		if (questSave == null)
		{
			return false;
		}
		if (questSave.ValidatorData == null)
		{
			return true;
		}
		// Null validators and null Parms lists are allowed. The save fails only when some
		// parameter string is null or empty, as in a winWithHeroX save built with no hero.
		foreach (QuestValidatorSave validatorSave in questSave.ValidatorData.Where((QuestValidatorSave x) => x != null))
		{
			if (validatorSave.Parms == null)
			{
				continue;
			}
			foreach (string emptyParm in validatorSave.Parms.Where((string y) => string.IsNullOrEmpty(y)))
			{
				return false;
			}
		}
		return true;
	}

	private static QuestSave CreateDailyAuxWinHero(int tierIndex, string questHeroID)
	{
		QuestSave questSave = new QuestSave();
		questSave.QuestType = QuestType.WinCon;
		// Tiers require 1, 2 or 3 wins. Validator 1 checks that the chosen hero is in the party.
		questSave.TotalProgress = new List<int> { 1, 2, 3 }.SafeIndex(tierIndex);
		questSave.ValidatorData = new List<QuestValidatorSave>
		{
			new QuestValidatorSave(1, new List<string> { questHeroID })
		};
		return questSave;
	}

	private static QuestSave CreateDailyAuxEliminateNanas(int tierIndex)
	{
		QuestSave questSave = new QuestSave();
		questSave.QuestType = QuestType.Elimination;
		questSave.TotalProgress = new List<int> { 20, 30, 40 }.SafeIndex(tierIndex);
		// Validator 1 excludes entities whose original team is 1, and validator 0 requires the
		// nana tag.
		questSave.ValidatorData = new List<QuestValidatorSave>
		{
			new QuestValidatorSave(1),
			new QuestValidatorSave(0, new List<string> { "nana" })
		};
		return questSave;
	}

	private static QuestSave CreateDailyAuxEliminateHeroes(int tierIndex)
	{
		QuestSave questSave = new QuestSave();
		questSave.QuestType = QuestType.Elimination;
		questSave.TotalProgress = new List<int> { 8, 16, 24 }.SafeIndex(tierIndex);
		questSave.ValidatorData = new List<QuestValidatorSave>
		{
			new QuestValidatorSave(1),
			new QuestValidatorSave(0, new List<string> { "hero" })
		};
		return questSave;
	}

	private static QuestSave CreateDailyAuxUpgradeLvl3(int tierIndex)
	{
		QuestSave questSave = new QuestSave();
		questSave.QuestType = QuestType.Upgrade;
		questSave.TotalProgress = new List<int> { 10, 20, 30 }.SafeIndex(tierIndex);
		// Validator 0 accepts only upgrades that land on level 3.
		questSave.ValidatorData = new List<QuestValidatorSave>
		{
			new QuestValidatorSave(0, new List<string> { "3" })
		};
		return questSave;
	}

	public static QuestData Create(QuestSave questSave)
	{
		// This query is deferred: it is enumerated only after the constructor has run, and null
		// entries get no delegate.
		IEnumerable<QuestValidatorSave> validatorSaves = questSave.ValidatorData.Where((QuestValidatorSave x) => x != null);
		QuestData questData;
		switch (questSave.QuestType)
		{
		case QuestType.WinCon:
			// Each constructor subscribes its event handler, so the quest is already listening by
			// this point.
			questData = new QuestDataWinCon(questSave);
			{
				foreach (QuestValidatorSave validatorSave in validatorSaves)
				{
					(questData as QuestDataWinCon).Validators.Add(CreateValidatorWinCon(validatorSave));
				}
				break;
			}
		case QuestType.Elimination:
			questData = new QuestDataElimination(questSave);
			{
				foreach (QuestValidatorSave validatorSave in validatorSaves)
				{
					(questData as QuestDataElimination).Validators.Add(CreateValidatorElimination(validatorSave));
				}
				break;
			}
		case QuestType.Upgrade:
			questData = new QuestDataUpgrade(questSave);
			{
				foreach (QuestValidatorSave validatorSave in validatorSaves)
				{
					(questData as QuestDataUpgrade).Validators.Add(CreateValidatorUpgrade(validatorSave));
				}
				break;
			}
		case QuestType.ItemSell:
			questData = new QuestDataSellItem(questSave);
			{
				foreach (QuestValidatorSave validatorSave in validatorSaves)
				{
					(questData as QuestDataSellItem).Validators.Add(CreateValidatorSellItem(validatorSave));
				}
				break;
			}
		case QuestType.Generic:
			questData = new QuestDataGeneric(questSave);
			{
				foreach (QuestValidatorSave validatorSave in validatorSaves)
				{
					(questData as QuestDataGeneric).Validators.Add(CreateValidatorGeneric(validatorSave));
				}
				break;
			}
		default:
			// Unknown types return null before anything is constructed, so no subscription is left
			// behind.
			return null;
		}
		// A save loaded already complete would otherwise keep receiving events, so its handler is
		// detached straight away.
		if (questSave.CurrentProgress >= questSave.TotalProgress)
		{
			questData.Unsubscribe();
		}
		return questData;
	}

	private static Func<QuestWinConPayload, QuestWinConPayload> CreateValidatorWinCon(QuestValidatorSave validatorData)
	{
		switch (validatorData.Index)
		{
		case 0:
			// Passes when any party hero wears skin index 1, except king, which needs skin index
			// 3. In duel mode, only a card Skin value of 1 counts.
			return (QuestWinConPayload payload) =>
			{
				payload.CurrentState = false;
				if (DuelProgressManager.IsGameModeDuel)
				{
					foreach (DuelHeroCard playerHero in DuelPartyData.Instance.PlayerHeroes)
					{
						if (playerHero.Skin == 1)
						{
							payload.CurrentState = true;
							break;
						}
					}
				}
				else
				{
					foreach (HeroDataRework hero in PartyData.Instance.HeroesRework)
					{
						SkinController skinController = hero.GetComponent<SkinController>();
						if (hero.ID == "king")
						{
							if (skinController.GetSkinData().Index == 3)
							{
								payload.CurrentState = true;
								break;
							}
						}
						else if (skinController.GetSkinData().Index == 1)
						{
							payload.CurrentState = true;
							break;
						}
					}
				}
				return payload;
			};
		case 1:
			// Passes when the party, or the duel team in duel mode, contains a hero whose ID
			// equals Parms[0]. Null entries are skipped.
			return delegate(QuestWinConPayload payload)
			{
				payload.CurrentState = false;
				string heroID = validatorData.Parms[0];
				if (DuelProgressManager.IsGameModeDuel)
				{
					foreach (DuelHeroCard playerHero in DuelPartyData.Instance.PlayerHeroes)
					{
						if (playerHero != null && !(playerHero.ID != heroID))
						{
							payload.CurrentState = true;
							break;
						}
					}
				}
				else
				{
					foreach (HeroDataRework hero in PartyData.Instance.HeroesRework)
					{
						if (!(hero == null) && !(hero.ID != heroID))
						{
							payload.CurrentState = true;
							break;
						}
					}
				}
				return payload;
			};
		default:
			// Unknown indices pass the payload through unchanged.
			return (QuestWinConPayload payload) => payload;
		}
	}

	private static Func<QuestEliminationPayload, QuestEliminationPayload> CreateValidatorElimination(QuestValidatorSave validatorData)
	{
		switch (validatorData.Index)
		{
		case 0:
			// Fails unless the eliminated entity carries every tag in Parms. An empty Parms list
			// passes.
			return delegate(QuestEliminationPayload payload)
			{
				foreach (string parm in validatorData.Parms)
				{
					if (!payload.Entity.IsOfTag(parm))
					{
						payload.CurrentState = false;
						break;
					}
				}
				return payload;
			};
		case 1:
			return delegate(QuestEliminationPayload payload)
			{
				// Rejects entities whose OriginalTeam is 1.
				if (payload.Entity.OriginalTeam == 1)
				{
					payload.CurrentState = false;
				}
				return payload;
			};
		default:
			return (QuestEliminationPayload payload) => payload;
		}
	}

	private static Func<QuestUpgradePayload, QuestUpgradePayload> CreateValidatorUpgrade(QuestValidatorSave validatorData)
	{
		if (validatorData.Index == 0)
		{
			return delegate(QuestUpgradePayload payload)
			{
				// An unchanged level never counts, whatever Parms holds.
				if (payload.LevelOld == payload.LevelNew)
				{
					payload.CurrentState = false;
					return payload;
				}
				foreach (string parm in validatorData.Parms)
				{
					// Parms are parsed as integers on each call. With parm 3, an upgrade from
					// level 2 to 3 passes while one from 3 to 4 fails. A non-numeric parm throws.
					if (payload.LevelNew == int.Parse(parm))
					{
						return payload;
					}
				}
				payload.CurrentState = false;
				return payload;
			};
		}
		return (QuestUpgradePayload payload) => payload;
	}

	private static Func<QuestSellItemPayload, QuestSellItemPayload> CreateValidatorSellItem(QuestValidatorSave validatorData)
	{
		if (validatorData.Index == 0)
		{
			// Passes when the sold item's ID matches any entry in Parms; otherwise it clears the
			// state, so an empty Parms list rejects every sale. Like the elimination and upgrade
			// rules, it only ever clears CurrentState, so chained validators act as a logical AND.
			return delegate(QuestSellItemPayload payload)
			{
				foreach (string parm in validatorData.Parms)
				{
					if (payload.Data.ID == parm)
					{
						return payload;
					}
				}
				payload.CurrentState = false;
				return payload;
			};
		}
		return (QuestSellItemPayload payload) => payload;
	}

	private static Func<QuestGenericPayload, QuestGenericPayload> CreateValidatorGeneric(QuestValidatorSave validatorData)
	{
		if (validatorData.Index == 0)
		{
			// Uses the same rule for generic events, matching EventID against Parms.
			return delegate(QuestGenericPayload payload)
			{
				foreach (string parm in validatorData.Parms)
				{
					if (payload.EventID == parm)
					{
						return payload;
					}
				}
				payload.CurrentState = false;
				return payload;
			};
		}
		return (QuestGenericPayload payload) => payload;
	}
}
