/*
 * A timed buff that adds factor as a Mult on the cooldown attribute of the holder's
 * AttributeController, and Deactivate removes an equal value. Activate starts a coroutine on the
 * BuffController that waits for the timer, makes the icon blink near the end and then asks the
 * controller to remove the buff by Id.
 */
using System.Collections;
using UnityEngine;

public class AttackSpeedModifierBuff : BuffBase
{
    private readonly float factor;
    private readonly float duration;
    private float timer;
    private BuffController controller;
    private BuffIcon icon;
    private AttributeController attributeController;

    public AttackSpeedModifierBuff(float factor, float duration, Sprite sprite, string id = "AtkSpeed")
    {
        Id = id;
        this.factor = factor;
        this.duration = duration;
        Sprite = sprite;
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        attributeController = buffController.gameObject.GetComponentPlugged<AttributeController>();
        attributeController.AddAttributeValue(AttributeConstants.Cooldown, new AttributeValue(0, factor));

        controller = buffController;
        buffController.StartCoroutine(BuffMaintainer());
        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite, true);
        }

        return true;
    }

    public override void Stack(BuffBase newInstance)
    {
        // A stack refreshes the expiry to a full duration from now. The new instance's factor is
        // not used, so the bonus does not grow.
        timer = Time.time + duration;
        var tempTimer = Time.time + duration;
        if (tempTimer > timer)
        {
            timer = tempTimer;
        }

        if (icon)
        {
            icon.StopBlinking();
        }
    }

    public override void Deactivate()
    {
        // Subtracting an equal Flat and Mult returns the cooldown entry to the values it had
        // before Activate.
        attributeController.RemoveAttributeValue(AttributeConstants.Cooldown, new AttributeValue(0, factor));
    }

    private IEnumerator BuffMaintainer()
    {
        timer = Time.time + duration;
        while (Time.time < timer)
        {
            // With duration 8, for example, blinking starts once fewer than 2 seconds are left.
            if (icon && timer < Time.time + duration / 4)
            {
                icon.StartBlinking();
            }

            yield return null;
        }

        controller.RemoveBuff(Id);
    }
}
