/*
 * Pointer state whose submit action selects OverrideGameObject after SkippedFrames frames (1 by
 * default), using a coroutine on InputManager; all other inputs go to PointerStateBase.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class ReselectStateBase : PointerStateBase
{
    public GameObject OverrideGameObject;
    public int SkippedFrames = 1;

    public ReselectStateBase(GameObject gameObject) : base(gameObject) { }

    public override bool ReceiveInput(InputAction inputAction)
    {

        if (inputAction == InputManager.PlayerControls.ShopActions.Action)
        {

            InputManager.Instance.StartCoroutine(WickedExtensions.Wait1Frame(() => {
                InputManager.SelectObject(OverrideGameObject, false);
            }, SkippedFrames));


            return true;
        }
        return base.ReceiveInput(inputAction);
    }


}
