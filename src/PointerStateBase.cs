/*
 * Base for input states that point a controller cursor at a UI object and list button prompts
 * beside it. Subclasses fill CursorOptions and then call Enter, which selects the object, gets a
 * cursor if none was handed in, sizes the prompt padding and draws the options. Exit dismisses the
 * cursor and hides the object's tooltip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class PointerStateBase : InputStateBase
{
    public CursorController Cursor;
    public List<(Sprite, string)> CursorOptions = new List<(Sprite, string)>();
    public Vector3 Offset = Vector3.zero;
    public bool TooltipOffset;
    public bool SidetooltipOffset;
    public bool DisableCursor;
    /// <summary>
    /// Padding starts from TopPaddingBase, which is not assigned in this class and so stays 0, and
    /// changes by TopPaddingIncrement for each prompt.
    /// </summary>
    int TopPadding;
    int TopPaddingBase;
    int TopPaddingIncrement = -20;
    ITooltipHaver tooltipHaver;

    public PointerStateBase(GameObject gameObject) : base(gameObject)
    {
        tooltipHaver = GameObject.GetComponent<ITooltipHaver>();
    }

    public override void Enter()
    {
        if (!GameObject)
        {
            return;
        }

        InputManager.SelectObject(GameObject, false);

        // A cursor passed in by a parent state is reused; a new one is requested only when none is
        // set.
        if (!DisableCursor && Cursor == null)
        {
            Cursor = ControllerCursorSelector.RequestCursor(GameObject, Offset);
        }
        tooltipHaver?.HideTooltip();

        if(DisableCursor || Cursor == null)
        {
            return;
        }

        TopPadding = TopPaddingBase;
        // Each prompt adds -20, so three prompts give a TopPadding of -60.
        for (int i = 0; i < CursorOptions.Count; i++)
        {
            TopPadding += TopPaddingIncrement;
        }
        Cursor.TopPadding = TopPadding;

        Cursor.SetUp(CursorOptions);
        if (TooltipOffset)
        {
            Cursor.HandLeftOfftset();
        }
        if (SidetooltipOffset)
        {
            Cursor.SetOffSetParentOptionsTooltip();
        }

    }

    public override void Exit()
    {
        ControllerCursorSelector.DismissCursor(Cursor);
        tooltipHaver?.HideTooltip();
    }

    /// <summary>
    /// Submit is always reported handled here; the tooltip key is handled only in classic input and
    /// only when the object has an ITooltipHaver.
    /// </summary>
    public override bool ReceiveInput(InputAction inputAction)
    {
        if (ClassicInput.Active && tooltipHaver != null)
        {
            if (inputAction == InputManager.PlayerControls.ShopActions.OpenTooltip)
            {
                tooltipHaver.ShowTooltip();
                return true;
            }

        }

        if (inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces the prompts and redraws them without recomputing TopPadding.
    /// </summary>
    public void RedrawOptions(List<(Sprite, string)> newOptions)
    {
        CursorOptions = newOptions;

        if(Cursor)
        {
            Cursor.SetUp(CursorOptions);
        }
    }
}
