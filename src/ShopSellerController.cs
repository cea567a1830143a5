/*
 * Runs a shop screen. On Start it fills the hero and item sellers, restores or clears the lock,
 * sets the reroll price and saves. It then handles reroll, golden reroll, lock and unlock
 * requests. Shared state lives in ShopData.Instance (gold, reroll cost, lock flag, saved-shop
 * flags); each action reads or changes it, and WickedSaveManager.Instance.SaveAll stores it.
 * Outside duels, a map at layer 0 stops Start, Reroll, Lock and Unlock early, so that shop gets no
 * lock, no paid reroll and no save from here.
 */
using System;
using DG.Tweening;
using BRAVETOR.Levels;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class ShopSellerController : MonoBehaviour
{
	[SerializeField]
	private ShopSellerHeroes shopHeroes;

	[SerializeField]
	private ShopSellerItems shopItems;

	[SerializeField]
	private LockSwapper lockController;

	[SerializeField]
	private GameObject unlockButton;

	[SerializeField]
	private GameObject rollButton;

	[SerializeField]
	private ShopSellerCost[] costs;

	[SerializeField]
	private TMP_Text rollCostText;

	public static ShopSellerController Instance;

	public CanvasGroup myGroup;

    public bool DisableReroll;

    public Button CloseUI;

	/// <summary>
	/// Publishes this as the static Instance; in Tutorial mode the Animator component is removed so
	/// it does not play.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		Animator component = GetComponent<Animator>();
		if ((bool)component && WickedSaveManager.CurrentGameMode == "Tutorial")
		{
			UnityEngine.Object.Destroy(component);
		}
	}

	/// <summary>
	/// Each time the object is enabled, a CanvasGroup on it is cached in myGroup and set back to
	/// fully visible and clickable.
	/// </summary>
	private void OnEnable()
	{
		if ((bool)GetComponent<CanvasGroup>())
		{
			myGroup = GetComponent<CanvasGroup>();
			myGroup.alpha = 1f;
			myGroup.interactable = true;
			myGroup.blocksRaycasts = true;
		}
	}

	private void Start()
	{
		global::BRAVETOR.Levels.MapProgress.Instance.Completed = false;
		shopHeroes.FirstShop();
		shopItems.FirstShop();
		// A saved, locked shop re-applies the lock visuals and state; any other case stores the
		// unlocked flag.
		if (ShopData.Instance.ShopSave && ShopData.Instance.Locked)
		{
			Lock();
		}
		else
		{
			ShopData.Instance.SetLocked(false);
		}
		// A fresh shop that may refresh restarts the reroll price at 1; a restored shop keeps its
		// saved price.
		if (ShopData.Instance.CanRefreshShop && !ShopData.Instance.ShopSave)
		{
			ShopData.Instance.RerollCost = 1;
		}
		if ((bool)rollCostText)
		{
			rollCostText.text = ShopData.Instance.RerollCost.ToString() + "¢";
		}
		// Outside duels, layer 0 stops here: no save, no refresh event and no tutorial reroll
		// block.
		if ((!DuelProgressManager.IsGameModeDuel) && (MapGlobalInfo.IsLayer0()))
		{
            return;
        }
		WickedSaveManager.Instance.SaveAll();
		ShopHero.OnSameEnergyRefres?.Invoke();
		if (!(WickedSaveManager.CurrentGameMode == "Duel") && WickedSaveManager.CurrentGameMode == "Tutorial")
		{
			BlockReroll(value: true);
		}
	}

    public void BlockReroll(bool value)
    {
        DisableReroll = value;
    }

    [ContextMenu("Reroll")]
	public void Reroll()
	{
        if (DisableReroll)
        {
            return;
        }

		if ((!DuelProgressManager.IsGameModeDuel) && (MapGlobalInfo.IsLayer0()))
		{
			return;
		}
		// Too little gold ends silently. Creative mode rerolls without paying or redrawing the
		// price; otherwise PayReroll runs first and the label is redrawn from the updated
		// RerollCost.
		if (ShopData.Instance.Gold >= ShopData.Instance.RerollCost)
		{
			if (!DuelProgressManager.IsGameModeDuel && WickedSaveManager.CurrentGameMode != "Tutorial" && DifficultyManager.GetModifierStatus(DifficultyModifierOptions.RemoveRollButton))
			{
				return;
			}
			if (!IsCreativeModeAux.IsCreativeMode)
			{
				ShopData.Instance.PayReroll();
				UpdateRollText();
			}
			RerollDirect();
			ShopHero.OnSameEnergyRefres?.Invoke();
			TooltipManager.Instance.End();
		}
	}

	/// <summary>
	/// Checks DisableReroll again, so callers that skip Reroll's gold check still respect the
	/// block. It clears ShopData, rerolls heroes then items, unlocks without sound so a locked shop
	/// does not stay locked after a reroll, and saves.
	/// </summary>
	public void RerollDirect()
	{
        if (DisableReroll)
        {
            return;
        }

		ShopData.Instance.ClearData(true);
		shopHeroes.Reroll();
		shopItems.Reroll();
		Unlock(sound: false);
		if ((bool)rollButton)
		{
			rollButton.GetComponent<BounceOnTrigger>().AnimateBounce(false);
		}
		AudioMenuOpener.Play(SoundType.BUTTON_02);
		ShopHero.OnSameEnergyRefres?.Invoke();
		WickedSaveManager.Instance.SaveAll();
	}

	/// <summary>
	/// Same flow as RerollDirect but with golden rerolls, no DisableReroll check and no button
	/// sound.
	/// </summary>
	public void GoldenRerollDirect()
	{
		ShopData.Instance.ClearData(true);
		shopHeroes.GoldenReroll();
		shopItems.GoldenReroll();
		Unlock(sound: false);
		if ((bool)rollButton)
		{
			rollButton.GetComponent<BounceOnTrigger>().AnimateBounce(false);
		}
		ShopHero.OnSameEnergyRefres?.Invoke();
		WickedSaveManager.Instance.SaveAll();
	}

	private void UpdateRollText()
	{
		if ((bool)rollCostText)
		{
			rollCostText.text = ShopData.Instance.RerollCost.ToString() + "¢";
		}
	}

	public void Lock()
	{
		if ((!DuelProgressManager.IsGameModeDuel) && (MapGlobalInfo.IsLayer0()))
        {
            return;
        }

		lockController?.SetLocked();
		unlockButton?.GetComponent<BounceOnTrigger>().AnimateBounce(false);
		ShopData.Instance.SetLocked(true);
		AudioMenuOpener.Play(SoundType.BUTTON_04);
		WickedSaveManager.Instance.SaveAll();
	}

	/// <summary>
	/// With sound false, as the rerolls pass it, only the bounce and the click are skipped; the
	/// lock visual, the flag and the save still happen.
	/// </summary>
	public void Unlock(bool sound = true)
	{
		if ((!DuelProgressManager.IsGameModeDuel) && (MapGlobalInfo.IsLayer0()))
        {
            return;
        }

		lockController.SetUnlocked();
		if (sound)
		{
			unlockButton?.GetComponent<BounceOnTrigger>().AnimateBounce(false);
		}
		ShopData.Instance.SetLocked(false);
		if (sound)
		{
			AudioMenuOpener.Play(SoundType.BUTTON_05);
		}
		WickedSaveManager.Instance.SaveAll();
	}
}
