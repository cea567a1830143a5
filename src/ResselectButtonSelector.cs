/*
 * Replaces the pointer state built by SimpleButtonSelector with a ReselectStateBase that targets
 * overrideGameObject and skips the set number of frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ResselectButtonSelector : SimpleButtonSelector
{
    [SerializeField] private int skippedFrames = 1;
    [SerializeField] private GameObject overrideGameObject;
    
    protected override void Awake()
    {
        // Falls back to this object when no override is assigned.
        if (!overrideGameObject)
        {
            overrideGameObject = gameObject;
        }
        List<(Sprite, string)> cursorOptions = new();
        if(TryGetComponent<ITooltipHaver>(out _))
            cursorOptions.Add((InputManager.GetHotKeySprite(HotkeyType.Tooltip), "InputShift"));
        
        // base.Awake is not called, so ownsOptions stays false and OnSelect keeps these cursor
        // options instead of rebuilding them.
        InputState = new ReselectStateBase(gameObject)
        {
            OverrideGameObject = overrideGameObject,
            SkippedFrames      = skippedFrames,
            Offset             = offset,
            CursorOptions      = cursorOptions,
        };
    }
}
