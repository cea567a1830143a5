/*
 * Keeps a stack count on a buff icon with one shared deadline. Activate draws the icon and starts
 * Timer only for a positive Duration. Stack adds counts and moves the deadline that Timer polls
 * each frame. Timer removes the buff by Id through the controller, and Deactivate stops Timer.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Counts stacks on an icon. Each new instance adds its Count and refreshes the timer; a Duration of
/// zero or less never expires.
/// </summary>
public class GenericStackBuff : BuffBase
{
    public int Count = 1;
    public float Duration = -1f;

    private float timer;
    private BuffController controller;
    private BuffIcon icon;
    private Coroutine timerCoroutine;

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite);
            icon.SetCounter(Count);
        }

        if (Duration > 0f)
        {
            timerCoroutine = buffController.StartCoroutine(Timer());
        }

        return true;
    }

    public override void Stack(BuffBase newInstance)
    {
        var newBuff = (GenericStackBuff)newInstance;

        Count += newBuff.Count;

        // The refresh uses this buff's own Duration, not the new instance's. Without a running
        // Timer, this value is never read.
        timer = Time.time + Duration;

        if (icon)
        {
            icon.StopBlinking();
            icon.SetCounter(Count);
        }
    }

    public override void Deactivate()
    {
        if (timerCoroutine != null)
        {
            controller.StopCoroutine(timerCoroutine);
        }
    }

    private IEnumerator Timer()
    {
        timer = Time.time + Duration;

        while (Time.time < timer)
        {
            // Blinks only in the last quarter of the Duration: with a Duration of 8 it blinks in
            // the final 2 seconds. After a Stack stops the blink, it starts again once the new
            // deadline is that close.
            if (icon && Duration >= 1f && timer < Time.time + Duration / 4f)
            {
                icon.StartBlinking();
            }

            yield return null;
        }

        controller.RemoveBuff(Id);
    }
}
