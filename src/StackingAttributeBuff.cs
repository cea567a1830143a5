/*
 * A buff that adds ValueStack to one attribute per stack and keeps the running total in
 * accumulated, so Deactivate can take the whole amount back in one call. Activate applies the
 * first stack and starts the expiry timer when Duration is positive. Stack adds further stacks
 * from incoming instances up to MaxStacks and can restart the timer. When the timer ends, stacks
 * drain one per StackLossDelay seconds, or with a negative delay the buff is removed at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class StackingAttributeBuff : BuffBase
{
    public string AttributeKey;

    public AttributeValue ValueStack = new AttributeValue(0, 5f);

    public int MaxStacks = -1;

    public float Duration = -1;

    public float StackLossDelay = -1;

    public bool RefreshTimer = true;

    public bool DisplayAttributeOnIcon;

    private int currentStacks = 1;
    private AttributeValue accumulated = new();

    public Action OnStacksMax;
    public Action OnStacksGain;

    private BuffController controller;

    private AttributeController attributeController;

    private BuffIcon icon;

    private float timer;

    private Coroutine timerCoroutine;

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        if (AttributeKey == "mSpeed" || AttributeKey == "mSlow")
        {
            // Negative values for these keys only produce a log message; the buff is still
            // applied.
            if (ValueStack.Flat < 0 || ValueStack.Mult < 0)
            {
                Debug.Log("DEPRECATED VALUE. DON'T USE NEGATIVES! AT " + buffController.gameObject.name + " - " + Id);
            }
        }

        controller = buffController;

        attributeController = buffController.GetComponent<AttributeController>();
        attributeController.AddAttributeValue(AttributeKey, ValueStack);
        accumulated += ValueStack;

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite);
            UpdateCounter();
        }

        if (Duration > 0)
        {
            timerCoroutine = controller.StartCoroutine(Timer());
        }

        return true;
    }

    public override void Deactivate()
    {
        attributeController.RemoveAttributeValue(AttributeKey, accumulated);
    }

    public override void Stack(BuffBase newInstance)
    {
        // The refresh runs before the stack cap check, so a capped buff still has its timer
        // renewed.
        if (RefreshTimer && Duration > 0)
        {
            timer = Time.time + Duration;
            timerCoroutine = controller.StartCoroutine(Timer());

            if (icon)
            {
                icon.StopBlinking();
            }
        }

        // The cap applies only when MaxStacks is above 1, and -1 leaves stacking unbounded. With
        // MaxStacks 3, going from 1 to 2 stacks raises OnStacksGain, going from 2 to 3 raises
        // OnStacksMax, and later calls stop here.
        if (MaxStacks > 1)
        {
            if (MaxStacks <= currentStacks)
            {
                return;
            }
        }

        currentStacks++;

        if (MaxStacks == currentStacks)
        {
            OnStacksMax?.Invoke();
        }
        else
        {
            OnStacksGain?.Invoke();
        }

        // Each stack adds the incoming instance's ValueStack, which may differ from the first one.
        var stackingAux = newInstance as StackingAttributeBuff;

        accumulated += stackingAux.ValueStack;
        attributeController.AddAttributeValue(AttributeKey, stackingAux.ValueStack);

        UpdateCounter();
    }

    private IEnumerator Timer()
    {
        // StartCoroutine runs this method up to its first yield before its result is stored, so
        // timerCoroutine still holds the previous timer, which is stopped here.
        if (timerCoroutine is not null)
        {
            controller.StopCoroutine(timerCoroutine);
        }

        timer = Time.time + Duration;

        // With Duration 8, blinkStart is 2 and the icon starts blinking once less than 2.2 seconds
        // remain.
        float blinkStart = Duration / 4;
        while (timer > Time.time)
        {
            yield return new WaitForSeconds(0.2f);

            if (icon && timer < Time.time + blinkStart + 0.2f)
            {
                icon.StartBlinking();
            }
        }

        if (StackLossDelay >= 0f)
        {
            while (currentStacks > 0)
            {
                yield return new WaitForSeconds(StackLossDelay);
                currentStacks--;

                // Each drained stack removes this instance's own ValueStack.
                accumulated -= ValueStack;

                attributeController.RemoveAttributeValue(AttributeKey, ValueStack);
                UpdateCounter();
            }
        }

        controller.RemoveBuff(Id);
    }

    private void UpdateCounter()
    {
        // No counter is shown for a missing icon or for MaxStacks of 1 or below, except -1.
        if (!icon || (MaxStacks != -1 && MaxStacks <= 1))
        {
            return;
        }

        if (DisplayAttributeOnIcon)
        {
            // Shows the flat total when positive, otherwise the multiplier total.
            var amount = accumulated.Flat > 0 ? accumulated.Flat : accumulated.Mult;
            icon.SetCounter(amount);
        }
        else
        {
            icon.SetCounter(currentStacks);
        }
    }
}
