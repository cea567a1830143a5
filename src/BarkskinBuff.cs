/*
 * A buff that reduces incoming hits to 1 damage for a set number of charges, optionally for a
 * limited time. Activate registers TakeHit on the Health component's before-damage hook as a tuple
 * with -6, and Deactivate has to remove that same tuple. For a positive duration, Activate also
 * starts a countdown coroutine, which Deactivate stops. Without a positive duration, the buff
 * lasts until its charges run out.
 */
using System.Collections;
using UnityEngine;

public class BarkskinBuff : BuffBase
{
    private int quantity;
    private readonly float duration;
    private float timer;
    private BuffController controller;
    private BuffIcon icon;
    private AttributeController attributeController;
    private Health health;
    private Coroutine timerCoroutine;

    public BarkskinBuff(int quantity, float duration, Sprite sprite, string id = "Barkskin")
    {
        Id = id;
        this.quantity = quantity;
        this.duration = duration;
        Sprite = sprite;
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        health = buffController.GetComponent<Health>();
        health.OnBeforeDamageDealt += (-6, TakeHit);

        if (duration > 0)
        {
            timerCoroutine = buffController.StartCoroutine(BuffMaintainer());
        }

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite, true);
            icon.SetCounter(quantity, true);
        }

        return true;
    }

    private DamagePayload TakeHit(DamagePayload payload)
    {
        // Hits of zero or less, or of exactly 1, pass unchanged and use no charge.
        if (payload.Value <= 0)
        {
            return payload;
        }
        
        if (payload.Value == 1)
        {
            return payload;
        }

        // A hit of 30 with 3 charges, for example, deals 1 damage and leaves 2 charges. The last
        // charge still reduces its hit before the removal is requested.
        quantity--;
        if (icon)
        {
            icon.SetCounter(quantity, true);
        }

        if (quantity <= 0)
        {
            controller.RemoveBuff(Id);
        }

        payload.Value = 1;
        return payload;
    }

    public override void Stack(BuffBase newInstance)
    {
        var barkskinNewInstance = (BarkskinBuff) newInstance;
        // Only a stack with more charges replaces the count and resets the timer with the new
        // instance's duration. Equal or smaller stacks are ignored.
        if (barkskinNewInstance.quantity <= quantity)
        {
            return;
        }

        quantity = barkskinNewInstance.quantity;
        timer = Time.time + barkskinNewInstance.duration;

        if (icon)
        {
            icon.StopBlinking();
            icon.SetCounter(quantity, true);
        }
    }

    public override void Deactivate()
    {
        health.OnBeforeDamageDealt -= (-6, TakeHit);

        if (timerCoroutine != null)
        {
            controller.StopCoroutine(timerCoroutine);            
        }
    }

    private IEnumerator BuffMaintainer()
    {
        timer = Time.time + duration;
        // The loop rereads timer on every frame, so a stack that moves the timer later extends the
        // buff.
        while (Time.time < timer)
        {
            if (icon && timer < Time.time + duration / 4)
            {
                icon.StartBlinking();
            }

            yield return null;
        }

        controller.RemoveBuff(Id);
    }
}
