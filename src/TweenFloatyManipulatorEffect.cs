/*
 * Effect that ignores its target and owner and runs one configured action on a TweenFloaty:
 * activate, stop, pause or play. Nothing happens when no TweenFloaty is assigned.
 */
using DG.Tweening;
using UnityEngine;

public class TweenFloatyManipulatorEffect : EffectBase
{
    [SerializeField] private BRAVETOR.Tweens.TweenFloaty tweenFloaty;
    [SerializeField] private TweenFloatyManipulatorType actionType;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!tweenFloaty) return;

        // An action type not listed here leaves the tween untouched.
        switch (actionType)
        {
            case TweenFloatyManipulatorType.Activate:
                tweenFloaty.Activate();
                break;
            case TweenFloatyManipulatorType.Stop:
                tweenFloaty.Stop();
                break;
            case TweenFloatyManipulatorType.Pause:
                tweenFloaty.Pause();
                break;
            case TweenFloatyManipulatorType.Play:
                tweenFloaty.Play();
                break;
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        
    }
}
