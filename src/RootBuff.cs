/*
 * Roots the owner by locking its MovementController on Activate and unlocking it on Deactivate.
 * When Duration is positive, a coroutine on the BuffController waits until timer passes and then
 * removes the buff by Id. With Duration of zero or less, the buff stays until it is removed
 * elsewhere. The icon blinks during the last quarter of Duration.
 */
using System.Collections;
using UnityEngine;



public class RootBuff : BuffBase
{
    public float Duration;
    public bool HardStop;
    
    private float timer;
    private BuffController controller;
    private BuffIcon icon;
    private MovementController movementController;

    public RootBuff()
    {
        Id = "Root";
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        movementController = buffController.GetComponent<MovementController>();
        movementController.LockMovement(HardStop);
        if (Duration > 0)
        {
            buffController.StartCoroutine(BuffMaintainer());
        }

        // Sets Buff Icon in UI
        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite, true);
        }

        return true;
    }

    public override void Stack(BuffBase newInstance)
    {
        // Stacking keeps the later end time rather than adding the durations; for example, with
        // timer ending at 10 and a new 3-second root applied at 8, the end moves to 11.
        float duration = Time.time + (newInstance as RootBuff).Duration;
        if (duration > timer) timer = duration;

        if (icon)
        {
            icon.StopBlinking();
        }
    }

    public override void Deactivate()
    {
        movementController.UnlockMovement();
    }

    private IEnumerator BuffMaintainer()
    {
        timer = Time.time + Duration;

        while (Time.time < timer)
        {
            // With Duration 4, blinking starts once under 1 second remains; because a stack can
            // push timer back out, the icon stops blinking there.
            if (icon && timer < Time.time + Duration / 4)
            {
                icon.StartBlinking();
            }
            yield return null;
        }

        controller.RemoveBuff(Id);
    }
}
