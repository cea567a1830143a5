/*
 * A buff that adds an attribute value to its holder and shrinks it as time runs out, then removes
 * itself. Activate stores the BuffController and the AttributeController on the same object and
 * applies the full value. A coroutine on the BuffController rescales the value every half second
 * in proportion to the time left. Stack pushes the end time back and restores the full value, and
 * Deactivate stops the coroutine and takes the current value back out.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class AttributeDecayingBuff : BuffBase
{
    public string AttributeKey = "cdr";
    public float Duration = 6f;
    public float StartingFactor = 2f;

    /// <summary>
    /// Time.time at which the buff ends; Clock sets it at start and Stack moves it, and the running
    /// loop reads the new end on its next tick.
    /// </summary>
    private float timer = 0f;

    private AttributeValue currentAttribute = new();

    private BuffIcon icon;

    private AttributeController attributeController;

    private BuffController controller;

    private Coroutine clockCoroutine;

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        attributeController = buffController.GetComponent<AttributeController>();
        UpdateValue(1f);

        // With Duration zero or less no clock runs, so the full value stays until something else
        // removes the buff.
        if (Duration > 0f)
            clockCoroutine = buffController.StartCoroutine(Clock());

        return true;
    }

    public override void Deactivate()
    {
        if (clockCoroutine != null)
            controller.StopCoroutine(clockCoroutine);

        attributeController.RemoveAttributeValue(AttributeKey, currentAttribute);
    }

    public override void Stack(BuffBase newInstance)
    {
        timer = Duration + Time.time;
        UpdateValue(1f);
    }

    private IEnumerator Clock()
    {
        timer = Time.time + Duration;
        // The icon starts blinking once less than a quarter of Duration plus one half-second tick
        // remains.
        float blinkStart = Duration / 4;

        while (timer > Time.time)
        {
            yield return new WaitForSeconds(0.5f);

            var elapsed = timer - Time.time;

            // Example: Duration 6 with 3 s left gives scale 0.5, so the value built from (0,
            // StartingFactor) is multiplied by 0.5.
            UpdateValue(elapsed / Duration);

            if (icon && timer < Time.time + blinkStart + 0.5f)
                icon.StartBlinking();
        }

        this.controller.RemoveBuff(Id);
    }

    private void UpdateValue(float scale)
    {
        // The old value is removed before the new one is added, so the buff keeps one contribution
        // instead of adding one per tick.
        attributeController.RemoveAttributeValue(AttributeKey, currentAttribute);
        currentAttribute = new AttributeValue(0f, StartingFactor);

        currentAttribute *= scale;

        attributeController.AddAttributeValue(AttributeKey, currentAttribute);
    }
}
