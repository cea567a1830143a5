/*
 * Buff that changes no attribute. It carries only an optional icon, an optional duration and
 * callbacks for activation and removal. Activate starts a countdown hosted on the BuffController
 * when the duration is positive and requests an icon when a sprite is set. The countdown blinks
 * the icon in its last quarter, then invokes OnRemoveAction and asks the controller to remove the
 * buff by Id. Stack pushes the expiry later, or stops the countdown when the new instance has no
 * duration, which makes the buff permanent.
 */
using System;
using System.Collections;
using UnityEngine;

public class EmptyBuff : BuffBase
{
    private readonly float duration;

    private float timer;
    private BuffController controller;
    private BuffIcon icon;

    private Coroutine clockRef;

    public Action OnActivateAction;
    public Action OnRemoveAction;

    public EmptyBuff(string id, Sprite sprite = null, float duration = -1f)
    {
        Id = id;
        Sprite = sprite;

        // A duration of zero or less leaves the field at 0, which means the buff never expires.
        if (duration > 0f)
        {
            this.duration = duration;
        }
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        if (duration > 0f)
        {
            // The coroutine runs on the controller because this buff is not a MonoBehaviour.
            clockRef = buffController.StartCoroutine(Countdown());
        }
        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite);
        }
        OnActivateAction?.Invoke();
        return true;
    }

    public override void Stack(BuffBase newInstance)
    {
        EmptyBuff newBuff = (EmptyBuff) newInstance;
        // No countdown means the buff is already permanent, so there is nothing to extend.
        if (clockRef == null)
        {
            return;
        }
        if (newBuff.duration <= 0f)
        {
            controller.StopCoroutine(clockRef);
            if (icon)
            {
                icon.StopBlinking();
            }
            return;
        }
        // Example: expiry at 10, time now 8, new duration 5 gives 13, which replaces 10. A new
        // duration of 1 gives 9, and 10 is kept.
        float newTime = Time.time + newBuff.duration;
        if (newTime > timer)
        {
            timer = newTime;
        }

        if (icon)
        {
            // Blinking resumes on the next countdown frame if the remaining time is still under a
            // quarter of this buff's own duration.
            icon.StopBlinking();
        }
    }

    /// <summary>
    /// Removal through this path does not invoke OnRemoveAction; only a finished countdown does.
    /// </summary>
    public override void Deactivate()
    {
    }

    private IEnumerator Countdown()
    {
        timer = Time.time + duration;
        while (Time.time < timer)
        {
            // Example: with a duration of 8, blinking starts once less than 2 seconds remain.
            if (icon && timer < Time.time + (duration / 4))
            {
                icon.StartBlinking();
            }

            yield return null;
        }
        OnRemoveAction?.Invoke();
        controller.RemoveBuff(Id);
    }

    public void ChangeIcon(Sprite newSprite)
    {
        Sprite = newSprite;
        if (icon)
        {
            icon.SetUp(Sprite, false);
        }
    }
}
