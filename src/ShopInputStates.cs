/*
 * Input states for the shop screen, each handling InputActions from InputManager while one shop
 * object (shop item, party item, slider, smith, token) is focused. States are pushed with
 * InputManager.AddState and removed with RemoveState or RemoveRecursive, and Enter and Exit pair
 * up to set and undo per-object UI such as hotkey objects, Selectable navigation and the cursor's
 * hint list. ReceiveInput returns true when it handled the action and false otherwise. The two
 * option states turn the picked object's navigation off on Enter and put the saved value back at
 * the end of the frame on Exit, and they restore the cursor hints they replaced.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

/// <summary>
/// Option mode for a picked shop item. While it is active, the item's hotkey objects are shown and
/// directional navigation is off, and actions send the item to the bag, sell it, hand it to a
/// shopkeeper or give it to a party hero by slot.
/// </summary>
public class ShopItemOptionsInputState : InputStateBase
{
	/// <summary>
	/// Read from the same GameObject in the constructor, so it is null when no ShopItem is
	/// attached; Enter and Exit then return at once.
	/// </summary>
	public ShopItem ShopItem;
	/// <summary>
	/// Assigned by whoever creates the state; when it is null, only the cursor hint updates are
	/// skipped.
	/// </summary>
	public CursorController Cursor;
	Navigation navigationOriginal;
	/// <summary>
	/// Set only after Enter gets past the null and Locked checks, so Exit restores navigation and
	/// cursor hints only when Enter actually replaced them.
	/// </summary>
	bool originalSaved;
	List<(Sprite, string)> optionsOriginal = new List<(Sprite, string)>();

	public ShopItemOptionsInputState(GameObject gameObject) : base(gameObject)
	{
		ShopItem = gameObject.GetComponent<ShopItem>();
	}

	public override void Enter()
	{
		if (ShopItem == null)
		{
			return;
		}

		// A locked item gets no tooltip, fade or navigation change, and originalSaved stays false.
		if (ShopItem.Locked)
		{
			return;
		}

		if (ClassicInput.Active == false)
		{
			ShopItem.ShowTooltip();
		}
		ShopItem.Fade();
		HotkeyManager.ShowHotkeyObjects(GameObject);

		// Navigation is a struct, so this keeps a copy of the setting that Exit puts back.
		navigationOriginal = ShopItem.Selectable.navigation;
		originalSaved = true;
		ShopItem.Selectable.navigation = new Navigation
		{
			mode = Navigation.Mode.None
		};

		if (!Cursor)
		{
			return;
		}
		// The current hints are kept so Exit can put them back on the shared cursor.
		optionsOriginal = Cursor.CurrentOptions;
		// Cancel and bag are always listed. The directional hint is left out in the one game mode
		// checked below, and the shopkeeper hint appears only in classic input for a basic item.
		// For example, a basic item in classic input with shopkeepers and selling available shows
		// five hints.
		List<(Sprite, string)> cursorList = new List<(Sprite, string)>
		{
			(InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel"),
			(InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputBuyBag")
		};

		if (WickedSaveManager.CurrentGameMode != "JKJK")
		{
			cursorList.Add((InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputSelectSpot"));
		}

		if (ClassicInput.Active)
		{
			if (ShopItem.ItemDataL != null)
			{
				if (ShopItem.ItemDataL.IsBasic)
				{
					if (ShopkeeperController.ShopkeepersAvailable())
					{
						cursorList.Add((ClassicInput.ShopkeeperSprite(), "InputShopkeeper"));
					}
				}
			}
		}

		if (ShopSellPoint.CanSell())
		{
			cursorList.Add((InputManager.GetHotKeySprite(HotkeyType.Sell), "InputSell"));
		}
		Cursor.SetUp(cursorList);
	}

	public override void Exit()
	{
		if (!ShopItem)
		{
			return;
		}

		HotkeyManager.HideHotkeyObjects();
		ShopItem.Unpick();
		if (!originalSaved)
		{
			return;
		}
		// Navigation is restored at the end of the frame instead of immediately.
		InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
		{
			ShopItem.Selectable.navigation = navigationOriginal;
		}));

		if (Cursor)
		{
			Cursor.SetUp(optionsOriginal);
		}
	}

	public override bool ReceiveInput(InputAction inputAction)
	{
		// For a locked item, nothing is handled and every action falls through.
		if (ShopItem.Locked)
		{
			return false;
		}

		// Cancel and Action both just close the state, and Exit unpicks the item.
		if (inputAction == InputManager.PlayerControls.ShopActions.Cancel || inputAction == InputManager.PlayerControls.ShopActions.Action)
		{
			InputManager.RemoveState(this);
			return true;
		}
		if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
		{
			// The bag closes the state whatever ReceivePartyItem does with the object.
			ShopBag.Instance.ReceivePartyItem(GameObject);
			InputManager.RemoveState(this);
			if (Cursor)
			{
				Cursor.Reset();
			}
			return true;
		}
		if (ShopSellPoint.CanSell())
		{
			if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
			{
				// The state closes only when the sale succeeds; a refused sale keeps the state
				// open but still consumes the action.
				if (ShopSellPoint.Instance.DirectSellItem(ShopItem))
				{
					InputManager.RemoveState(this);
					if (Cursor)
					{
						Cursor.Reset();
					}
				}
				return true;
			}
		}

		if (ClassicInput.Active)
		{
			if (ClassicInput.IsShopkeeperKey(inputAction))
			{
				if (ShopkeeperController.Instance)
				{
					// Same pattern as selling: the state closes only if the shopkeeper accepted
					// the object, and the key is consumed either way.
					if (ShopkeeperController.Instance.SendObjectToShopkeeper(GameObject))
					{
						InputManager.RemoveState(this);
						if (Cursor)
						{
							Cursor.Reset();
						}
					}
				}
				return true;
			}
		}

		// Slot actions map to hero index 0 to 3, and the king or shopkeeper action maps to 4. A
		// result of -1 means the action is not a slot action and is not consumed.
		int heroPos = -1;

		if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyFrontSlot)
		{
			heroPos = 0;
		}
		else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyLeftSlot)
		{
			heroPos = 1;
		}
		else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyBackSlot)
		{
			heroPos = 2;
		}
		else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyRightSlot)
		{
			heroPos = 3;
		}
		else if (inputAction == InputManager.PlayerControls.ShopActions.SetShopKeeper_King || inputAction == ClassicInput.King)
		{
			heroPos = 4;
		}

		if (heroPos == -1)
		{
			return false;
		}

		// The hero is looked up among the hotkey objects now shown by Index. For example,
		// SetPartyLeftSlot gives 1 and picks the hero whose Index is 1. With no match, the action
		// is still consumed and the state stays open.
		PartyHero targetHero = HotkeyManager.GetHotkeysOfType<PartyHero>().FirstOrDefault(x => x.Index == heroPos);

		if (targetHero)
		{
			targetHero.ReceiveBoughtItem(ShopItem);
			InputManager.RemoveState(this);
			if (Cursor)
			{
				Cursor.Reset();
			}
		}
		return true;
	}
}

/// <summary>
/// Swap mode opened for a party hero's items. Enter locks the selection, and Exit unlocks it, fades
/// the hero items back, dismisses the cursor and reselects the father state's object after a frame.
/// </summary>
public class ShopItemSwapInputState : InputStateBase
{
	Vector3 Offset = Vector3.zero;
	ShopHeroItems heroItems;
	/// <summary>
	/// Set in Enter; until then ReceiveInput handles nothing.
	/// </summary>
	bool setUpFlag;
	/// <summary>
	/// Assigned by Select, which dismisses any previous cursor before requesting one for the newly
	/// picked item.
	/// </summary>
	CursorController Cursor;

	public ShopItemSwapInputState(GameObject gameObject, PartyHero partyHero) : base(gameObject)
	{
		heroItems = partyHero.heroItems;
	}

	public override void Enter()
	{
		InputManager.LockSelected = true;
		setUpFlag = true;
	}

	public override void Exit()
	{
		InputManager.LockSelected = false;
		heroItems.Fader(false);
		ControllerCursorSelector.DismissCursor(Cursor);
		heroItems.StartCoroutine(WickedExtensions.Wait1Frame(() =>
		{
			InputManager.SelectObject(FatherState.GameObject, false);
		}, 1));
	}

	public override bool ReceiveInput(InputAction inputAction)
	{
		if (!setUpFlag)
		{
			return false;
		}

		if (inputAction == InputManager.PlayerControls.ShopActions.Action)
		{
			// The action is consumed but does nothing when the selection is not a PartyItem
			// holding data, or when FilterInteraction rejects this state's object.
			if (!InputManager.SelectedGameObject.TryGetComponent(out PartyItem partyItem) || partyItem.ItemDataL == null)
			{
				return true;
			}

			if (!partyItem.FilterInteraction(GameObject))
			{
				return true;
			}

			if (Cursor)
			{
				Cursor.Reset();
			}
			Debug.Log("item cancel");
			// Closes this state and its parents, then selects the hero slot that the side tooltip
			// tracks.
			RemoveRecursive();
			EventSystem.current.SetSelectedGameObject(SideToolTipManager.Instance.currentSlotHero.gameObject);
			return true;
		}
		if (inputAction == InputManager.PlayerControls.ShopActions.Cancel)
		{
			Debug.Log("item cancel");
			RemoveRecursive();
			EventSystem.current.SetSelectedGameObject(SideToolTipManager.Instance.currentSlotHero.gameObject);
			// Only Cancel clears ItemNavigation here; Action leaves it as it is.
			SideToolTipManager.Instance.ItemNavigation = false;
			return true;
		}
		if (inputAction == InputManager.PlayerControls.ShopActions.Directional)
		{
			InputManager.SelectedGameObject.TryGetComponent(out PartyItem partyItem);
			Debug.Log("item directiontal");
			// Directional input ends the swap. At the end of the frame, SelectRoutine selects the
			// tracked hero slot when ItemNavigation is set, otherwise the PartyItem that is
			// selected now.
			RemoveRecursive();
			if (SideToolTipManager.Instance.ItemNavigation)
			{
				if (SideToolTipManager.Instance.currentSlotHero)
				{
					InputManager.Instance.StartCoroutine(SelectRoutine(SideToolTipManager.Instance.currentSlotHero.gameObject));
				}
			}
			else
			{
				InputManager.SelectedGameObject.TryGetComponent(out PartyItem target);
				if (target)
				{
					InputManager.Instance.StartCoroutine(SelectRoutine(target.gameObject));
				}
			}
			SideToolTipManager.Instance.ItemNavigation = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Waits for the end of the frame, then selects the target through the EventSystem.
	/// </summary>
	System.Collections.IEnumerator SelectRoutine(GameObject target)
	{
		yield return new WaitForEndOfFrame();
		EventSystem.current.SetSelectedGameObject(target.gameObject);
	}

	private void Select(PartyItem partyItem)
	{
		// Items without data are ignored, so only one cursor exists at a time and it always
		// belongs to an item with data.
		if (partyItem == null || partyItem.ItemDataL == null)
		{
			return;
		}

		if (Cursor)
		{
			ControllerCursorSelector.DismissCursor(Cursor);
		}
		InputManager.SelectObject(partyItem.gameObject, false);
		Cursor = ControllerCursorSelector.RequestCursor(partyItem.gameObject, Offset);
		if (!Cursor)
		{
			return;
		}
		List<(Sprite, string)> cursorList = new List<(Sprite, string)>();

		if (partyItem.ItemDataL != null)
		{
			cursorList.Add((InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"));
		}

		cursorList.Add((InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputSelectItem"));
		cursorList.Add((InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel"));

		Cursor.SetUp(cursorList);
	}
}
/// <summary>
/// Holding left or right steps the slider toward 1 or 0. A zero x value stops the stepping, and a
/// new direction restarts it.
/// </summary>
public class SliderInputState : PointerStateBase
{
	Slider slider;
	Coroutine incrementCoroutine;

	/// <summary>
	/// Step size per tick. With the default 0 to 1 range, going from 0 to 1 takes 40 steps, about 4
	/// seconds at 0.1 seconds per step.
	/// </summary>
	float increment = 0.025f;
	/// <summary>
	/// Uses real time, so the repeat rate ignores Time.timeScale.
	/// </summary>
	float repeaterTimer = 0.1f;

	public SliderInputState(GameObject gameObject, Slider slider) : base(gameObject)
	{
		this.slider = slider;
	}

	public override bool ReceiveInput(InputAction inputAction)
	{
		if (inputAction == InputManager.PlayerControls.ShopActions.Directional)
		{
			Vector2 input = inputAction.ReadValue<Vector2>();
			if (input.x == 0)
			{
				if (incrementCoroutine != null)
				{
					InputManager.Instance.StopCoroutine(incrementCoroutine);
				}
				return true;
			}
			// StartCoroutine runs IncrementCoroutine up to its first yield before this assignment.
			// At that point the field still holds the previous coroutine, which is stopped there,
			// so only one coroutine steps the slider.
			incrementCoroutine = InputManager.Instance.StartCoroutine(IncrementCoroutine(input.x > 0));
			return true;
		}
		return false;
	}

	public override void Exit()
	{
		if (incrementCoroutine != null)
		{
			InputManager.Instance.StopCoroutine(incrementCoroutine);
		}
		base.Exit();
	}

	System.Collections.IEnumerator IncrementCoroutine(bool positive)
	{
		if (incrementCoroutine != null)
		{
			InputManager.Instance.StopCoroutine(incrementCoroutine);
		}
		// The loop ends once the value equals exactly 1 or 0, which relies on the Slider clamping
		// the value to its limits.
		while (slider.value != (positive ? 1 : 0))
		{
			slider.value += positive ? increment : -increment;
			yield return new WaitForSecondsRealtime(repeaterTimer);
		}
	}
}

/// <summary>
/// Smith hover state. The bag moves the first token display into the smith, left or right switches
/// shopkeeper, and R1 forges or self-feeds, with the cursor hints rebuilt to match.
/// </summary>
public class SmithInputState : PointerStateBase
{
	SmithController smithController;
	bool readyFlag;

	public SmithInputState(GameObject gameObject) : base(gameObject)
	{
		smithController = gameObject.GetComponent<SmithController>();
		Offset = new Vector3(0, 0);
	}

	public override void Enter()
	{
		// Forge takes precedence over self-feed, and both share the same hotkey sprite.
		CursorOptions = new List<(Sprite, string)>
		{
			(InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputShopkeeperToken"),
		};
		if (smithController.CanForge)
		{
			CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.LeftConatianerQuickAction1), "InputShopkeeperSmithForge"));
		}
		else if (smithController.CanSelfFeed)
		{
			CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.LeftConatianerQuickAction1), "InputShopkeeperSmithAgain"));
		}
		CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputShopkeeperSwap"));
		CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"));

		// Directional input is ignored until 0.025 seconds after Enter; the bag and R1 work at
		// once.
		readyFlag = false;
		smithController.StartCoroutine(WickedExtensions.WaitXSeconds(() =>
		{
			readyFlag = true;
		}, 0.025f));

		base.Enter();
	}

	public override bool ReceiveInput(InputAction inputAction)
	{
		if (inputAction == InputManager.PlayerControls.ShopActions.Bag)
		{
			// An error sound plays when the smith refuses the token, and the action is consumed
			// either way.
			if (!smithController.ReceiveShopObject(ShopTokenPanel.Instance.GetFirstDisplay()))
			{
				AudioMenuOpener.Play(Data.SoundType.SFX_MenuError);
			}
			return true;
		}
		if (readyFlag)
		{
			if (inputAction == InputManager.PlayerControls.ShopActions.Directional)
			{
				Vector2 input = inputAction.ReadValue<Vector2>();
				if (input.x == 0)
				{
					return true;
				}
				// Only a fresh press switches shopkeeper, so holding the direction does not keep
				// cycling. This state is removed before Next or Previous runs.
				if (!inputAction.WasPressedThisFrame())
				{
					return true;
				}
				InputManager.RemoveState(this);
				if (input.x > 0)
				{
					ShopkeeperController.Instance.Next();
				}
				else
				{
					ShopkeeperController.Instance.Previous();
				}
				return true;
			}
		}

		// After forging or self-feeding, CanForge and CanSelfFeed may have changed, so the hints
		// are rebuilt.
		if (inputAction == InputManager.PlayerControls.ShopActions.R1 && smithController.CanForge)
		{
			smithController.UpgradeItem();
			SmithCursorUpdate();
			return true;
		}
		if (inputAction == InputManager.PlayerControls.ShopActions.R1 && smithController.CanSelfFeed)
		{
			smithController.SelfFeed();
			SmithCursorUpdate();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Builds the same hint list as Enter and pushes it to the cursor if one exists.
	/// </summary>
	public void SmithCursorUpdate()
	{
		CursorOptions = new List<(Sprite, string)>
		{
			(InputManager.GetHotKeySprite(HotkeyType.SendToBag), "InputShopkeeperToken"),
		};
		if (smithController.CanForge)
		{
			CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.LeftConatianerQuickAction1), "InputShopkeeperSmithForge"));
		}
		else if (smithController.CanSelfFeed)
		{
			CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.LeftConatianerQuickAction1), "InputShopkeeperSmithAgain"));
		}
		CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputShopkeeperSwap"));
		CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"));

		if (Cursor)
		{
			Cursor.SetUp(CursorOptions);
		}
	}
}

/// <summary>
/// Hover state for a token display. Action opens TokenOptionInputState on the same cursor, and the
/// shopkeeper or shrine key uses the token directly and then selects the topmost token.
/// </summary>
public class TokenInputState : PointerStateBase
{
	ShopTokenDisplay shopTokenDisplay;

	public TokenInputState(GameObject gameObject) : base(gameObject)
	{
		shopTokenDisplay = gameObject.GetComponent<ShopTokenDisplay>();
	}

	public override void Enter()
	{
		CursorOptions = new List<(Sprite, string)>
		{
			(InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"),
		};
		if (ShopkeeperController.ShopkeepersAvailable())
		{
			CursorOptions.Add((ClassicInput.ShopkeeperSprite(), "InputShopkeeper"));
		}
		CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"));

		if (ShrineController.Available())
		{
			CursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Sell), "InputMythicSend"));
		}
		base.Enter();
	}

	public override void Exit()
	{
	}

	public override bool ReceiveInput(InputAction inputAction)
	{
		// In the Tutorial game mode, no action is handled here.
		if (WickedSaveManager.CurrentGameMode == "Tutorial")
		{
			return false;
		}

		if (inputAction == InputManager.PlayerControls.ShopActions.OpenTooltip)
		{
			shopTokenDisplay.ShowTooltip();
			return true;
		}
		if (inputAction == InputManager.PlayerControls.ShopActions.Action)
		{
			// The option state shares this cursor and records this state as its father, so
			// RemoveRecursive in it can also close this one.
			InputManager.AddState(new TokenOptionInputState(GameObject)
			{
				Cursor = Cursor,
				FatherState = this
			});
			return true;
		}

		if (ClassicInput.IsShopkeeperKey(inputAction))
		{
			// The state closes only when QuickAction succeeds and reports a true status. The
			// topmost remaining token is then selected at the end of the frame.
			if (ShopkeeperController.QuickAction(shopTokenDisplay, out bool status) && status)
			{
				RemoveRecursive();
				Cursor.Reset();
				GameObject firstToken = ShopTokenPanel.Instance.GetTopMost();
				if (firstToken)
				{
					ShopTokenPanel.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
					{
						EventSystem.current.SetSelectedGameObject(firstToken);
					}));
				}
			}
			return true;
		}
		if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
		{
			if (ShrineController.QuickAction(shopTokenDisplay, out bool status) && status)
			{
				RemoveRecursive();
				Cursor.Reset();
				GameObject firstToken = ShopTokenPanel.Instance.GetTopMost();
				if (firstToken)
				{
					ShopTokenPanel.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
					{
						EventSystem.current.SetSelectedGameObject(firstToken);
					}));
				}
			}
			return true;
		}

		return false;
	}
}

/// <summary>
/// Option mode for a picked token. It lets the token go to a hero slot, a shopkeeper or the shrine,
/// and in classic scenes it reselects a nearby token after use.
/// </summary>
public class TokenOptionInputState : InputStateBase
{
	public CursorController Cursor;
	ShopTokenDisplay shopTokenDisplay;
	Navigation navigationOriginal;
	List<(Sprite, string)> optionsOriginal = new List<(Sprite, string)>();
	/// <summary>
	/// These three fields are recorded just before the token is handed to a hero, for use by
	/// TokensChanged and ReselectAfterUse; -1 means no index was found.
	/// </summary>
	int usedTokenIndex = -1;
	bool classicReselect;
	PartyHero receivingHero;

	public TokenOptionInputState(GameObject gameObject) : base(gameObject)
	{
		shopTokenDisplay = gameObject.GetComponent<ShopTokenDisplay>();
	}

	public override void Enter()
	{
		HotkeyManager.ShowHotkeyObjects(GameObject);
		if (ClassicInput.Active == false)
		{
			shopTokenDisplay.ShowTooltip();
		}
		shopTokenDisplay.SelectionFade();
		shopTokenDisplay.FullPick(false);

		navigationOriginal = shopTokenDisplay.Selectable.navigation;
		shopTokenDisplay.Selectable.navigation = new Navigation
		{
			mode = Navigation.Mode.None
		};

		if (!Cursor)
		{
			return;
		}
		optionsOriginal = Cursor.CurrentOptions;
		List<(Sprite, string)> cursorList = new List<(Sprite, string)>
		{
			(InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel"),
			(InputManager.GetHotKeySprite(HotkeyType.DirectionalAll), "InputTokenHero")
		};
		// The shopkeeper hint needs an active controller instance, and the shrine hint needs an
		// active shrine.
		if (ShopkeeperController.Instance && ShopkeeperController.Instance.isActiveAndEnabled)
		{
			cursorList.Add((ClassicInput.ShopkeeperSprite(), "InputShopkeeper"));
		}

		if (ShrineController.IsShrineActive)
		{
			cursorList.Add((InputManager.GetHotKeySprite(HotkeyType.Sell), "InputMythic"));
		}
		Cursor.SetUp(cursorList);
	}

	public override void Exit()
	{
		HotkeyManager.HideHotkeyObjects();
		shopTokenDisplay.Unpick();
		// The guard lets the restore be skipped when the token display or its Selectable no longer
		// exists by the end of the frame.
		InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
		{
			if (shopTokenDisplay && shopTokenDisplay.Selectable)
			{
				shopTokenDisplay.Selectable.navigation = navigationOriginal;
			}
		}));

		if (Cursor)
		{
			Cursor.SetUp(optionsOriginal);
		}
	}

	public override bool ReceiveInput(InputAction inputAction)
	{
		if (inputAction == InputManager.PlayerControls.ShopActions.Cancel || inputAction == InputManager.PlayerControls.ShopActions.Action)
		{
			InputManager.RemoveState(this);
			return true;
		}

		if (ClassicInput.IsShopkeeperKey(inputAction))
		{
			if (!ShopkeeperController.QuickAction(shopTokenDisplay, out bool status) || status == false)
			{
				return true;
			}

			InputManager.RemoveState(this);
			if (Cursor)
			{
				Cursor.Reset();
			}
			GameObject firstToken = ShopTokenPanel.Instance.GetTopMost();
			if (firstToken)
			{
				ShopTokenPanel.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
				{
					EventSystem.current.SetSelectedGameObject(firstToken);
				}));
			}
			return true;
		}
		if (inputAction == InputManager.PlayerControls.ShopActions.Sell)
		{
			// When the shrine is inactive, Sell falls through to the slot mapping, matches no slot
			// and is not consumed.
			if (ShrineController.IsShrineActive && ShrineController.Instance)
			{
				if (ShrineController.Instance.FilterDragInteraction(GameObject))
				{
					InputManager.RemoveState(this);
					if (Cursor)
					{
						Cursor.Reset();
					}
				}
				return true;
			}
		}

		// Unlike the shop item state, only ClassicInput.King maps to index 4 here.
		int heroPos = -1;

		if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyFrontSlot)
		{
			heroPos = 0;
		}
		else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyLeftSlot)
		{
			heroPos = 1;
		}
		else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyBackSlot)
		{
			heroPos = 2;
		}
		else if (inputAction == InputManager.PlayerControls.ShopActions.SetPartyRightSlot)
		{
			heroPos = 3;
		}
		else if (inputAction == ClassicInput.King)
		{
			heroPos = 4;
		}

		if (heroPos == -1)
		{
			return false;
		}

		PartyHero targetHero = HotkeyManager.GetHotkeysOfType<PartyHero>().FirstOrDefault(x => x.Index == heroPos);

		if (targetHero)
		{
			classicReselect = ClassicTooltips.IsClassicScene(GameObject.scene);
			usedTokenIndex = ShopTokenPanel.Instance ? ShopTokenPanel.Instance.FindTokenDisplayIndex(shopTokenDisplay.Data) : -1;
			receivingHero = targetHero;

			// The handler is attached only during FilterDragInteraction, so TokensChanged runs
			// only if the token change is raised inside that call. Later changes do not close this
			// state, and if nothing changes, the state stays open.
			ShopData.Instance.OnTokensChange += TokensChanged;
			targetHero.FilterDragInteraction(GameObject, false);
			ShopData.Instance.OnTokensChange -= TokensChanged;
		}
		return true;
	}

	/// <summary>
	/// In classic scenes this reselects a nearby token; otherwise it only closes this state and
	/// resets the cursor.
	/// </summary>
	void TokensChanged()
	{
		if (classicReselect)
		{
			ReselectAfterUse();
			return;
		}
		InputManager.RemoveState(this);
		if (Cursor)
		{
			Cursor.Reset();
		}
	}

	void ReselectAfterUse()
	{
		RemoveRecursive();
		if (Cursor)
		{
			Cursor.Reset();
		}

		// Copied into locals so the deferred lambda uses the values recorded for this use.
		int index = usedTokenIndex;
		PartyHero hero = receivingHero;
		InputManager.Instance.StartCoroutine(WickedExtensions.WaitEndFrame(() =>
		{
			ShopTokenPanel panel = ShopTokenPanel.Instance;
			int count = panel ? panel.TokenDisplayCount : 0;
			// The used index is clamped to the tokens left. For example, index 3 with 3 tokens
			// remaining selects index 2, and -1 selects index 0. With no tokens, the receiving
			// hero is selected instead.
			GameObject target = count > 0 ? panel.GetTokenDisplayInIndex(UnityEngine.Mathf.Clamp(index, 0, count - 1)) : null;
			if (!target && hero)
			{
				target = hero.gameObject;
			}
			if (target && EventSystem.current)
			{
				EventSystem.current.SetSelectedGameObject(target);
			}
		}));
	}
}
