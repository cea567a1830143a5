/*
 * Base for shopkeepers that accept shop objects and can consume tokens automatically. While
 * enabled, it registers a passthrough input handler with InputManager. When the auto input arrives
 * from a mouse user, or while the auto button is already selected, it calls AutoConsumeToken.
 * Otherwise that first press only moves the selection to the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public abstract class ShopkeeperBase : MonoBehaviour {
    public Button autoBtn;

    public abstract bool ReceiveShopObject(GameObject receivingObject);
    public abstract void AutoConsumeToken();

    public GameObject GetParent() {
        return this.transform.parent.gameObject;
    }

    public Button GetAutoButton() {
        return autoBtn;
    }

    protected virtual void OnEnable() {
        InputManager.PassthroughFuncs.Add(PassthroughFunction);

        // With a ClassicSwapSlot present, hotkey indicators under the auto button, including
        // inactive ones, show the ShopkeeperAuto binding.
        if (ClassicSwapSlot.Instance) {
            HotkeyIndicator[] indicators = this.autoBtn.GetComponentsInChildren<HotkeyIndicator>(true);
            foreach (HotkeyIndicator indicator in indicators) {
                indicator.SetHotkey(HotkeyType.ShopkeeperAuto);
            }
        }
    }

    protected virtual void OnDisable() {
        InputManager.PassthroughFuncs.Remove(PassthroughFunction);
    }

    private bool IsAutoInput(InputAction inputAction) {
        PlayerControls.ShopActionsActions shopActions = InputManager.PlayerControls.ShopActions;

        // Which actions count as auto depends on ClassicSwapSlot. With it, only its ShopkeeperAuto
        // action counts; without it, either of two other shop actions counts.
        if(ClassicSwapSlot.Instance) {
            return inputAction == shopActions.ShopkeeperAuto;
        } else {
            return inputAction == shopActions.SetShopKeeper_King || inputAction == shopActions.ShopQuickAction1;
        }
    }

    protected virtual bool PassthroughFunction(InputAction inputAction) {
        if(!this.autoBtn) {
            return false;
        }

        if (IsAutoInput(inputAction)) {
			if (InputManager.IsLastDeviceMouse || EventSystem.current.currentSelectedGameObject == this.autoBtn.gameObject) {
				AutoConsumeToken();
			}else {
                EventSystem.current.SetSelectedGameObject(this.autoBtn.gameObject);
            }

			// Returns true for any auto input, whichever branch ran. Every other input returns
			// false.
			return true;
		}

        return false;
    }
}
