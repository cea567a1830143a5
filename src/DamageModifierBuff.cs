/*
 * A timed damage buff. Activate adds a (0, damageFactor) value to the target's "dmg" attribute and
 * starts a coroutine on the BuffController that removes the buff by Id when the timer runs out.
 * Deactivate subtracts the same value. Stacking refreshes the timer and stops the warning blink.
 */
using System.Collections;
using UnityEngine;

public class DamageModifierBuff : BuffBase
{
    readonly float damageFactor;
    readonly float duration;
    /// <summary>
    /// The absolute time (Time.time) at which the buff ends; Stack and BuffMaintainer both write
    /// it.
    /// </summary>
    float timer;

    BuffController controller;
    BuffIcon icon;

    AttributeController attributeController;


    public DamageModifierBuff(float damageFactor, float duration, Sprite sprite, string id = "DmgUp")
    {
        Id = id;
        this.damageFactor = damageFactor;
        this.duration = duration;
        Sprite = sprite;
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        attributeController = buffController.GetComponent<AttributeController>();
        // Deactivate removes a value built from the same damageFactor, so the two must stay
        // matched or the bonus lingers.
        attributeController.AddAttributeValue("dmg", new AttributeValue(0, damageFactor));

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
        // Stacking only refreshes the end time; newInstance's factor and duration are not read.
        timer = Time.time + duration;

        var max = Time.time + duration;

        if (max > timer)
        {
            timer = max;
        }

        if (icon)
        {
            icon.StopBlinking();
        }
    }

    public override void Deactivate()
    {
        attributeController.RemoveAttributeValue("dmg", new AttributeValue(0, damageFactor));
    }

    IEnumerator BuffMaintainer()
    {
        timer = Time.time + duration;

        while (Time.time < timer)
        {
            // The icon blinks in the last quarter; for example, duration 6 starts blinking when
            // under 1.5 seconds remain.
            if (icon && timer < Time.time + (duration / 4))
            {
                icon.StartBlinking();
            }

            yield return null;
        }

        controller.RemoveBuff(Id);
    }
}
