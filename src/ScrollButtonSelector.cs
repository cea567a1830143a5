/*
 * A SimpleButtonSelector whose select and deselect handlers push no input state and play no sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollButtonSelector : SimpleButtonSelector
{
    [SerializeField] private Transform movingTransform;
    public UnityEngine.UI.ScrollRect ScrollRect;
    private UnityEngine.UI.ScrollRect.MovementType originalScroll;
    protected override void Awake()
    {
        if (!movingTransform)
        {
            movingTransform = transform;
        }
        // base.Awake still builds the pointer state, so OnDisable in the base class can remove it.
        base.Awake();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        // The property is read and the result discarded.
        _ = InputManager.IsMouseActive;
    }

    public override void OnDeselect(BaseEventData eventData)
    { }
}
