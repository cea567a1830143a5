using System.Collections;
using UnityEngine;

/// <summary>
/// Adds AttributeValue to AttributeKey while held. A Duration of zero or less keeps it until it is
/// removed; ChangeAttribute swaps the value in place.
/// </summary>
public class GenericAttributeBuff : BuffBase
{
    public string AttributeKey;
    public AttributeValue AttributeValue = new AttributeValue();
    public float Duration = -1f;
    public bool ShowNumber;

    private float timer;
    private BuffController controller;
    private AttributeController attributeController;
    private BuffIcon icon;
    private Coroutine timerCoroutine;

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        attributeController = buffController.GetComponent<AttributeController>();
        // A copy is added, because the controller keeps the first value it gets for a key.
        attributeController.AddAttributeValue(AttributeKey, new AttributeValue(AttributeValue));

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite);
            UpdateNumber(false);
        }

        if (Duration > 0f)
        {
            timerCoroutine = buffController.StartCoroutine(Timer());
        }

        return true;
    }

    /// <summary>
    /// A new instance replaces the value and only ever pushes the end time later.
    /// </summary>
    public override void Stack(BuffBase newInstance)
    {
        var newBuff = (GenericAttributeBuff)newInstance;

        ChangeAttribute(newBuff.AttributeValue);

        var newTimer = Time.time + newBuff.Duration;
        if (newBuff.Duration > 0f && newTimer > timer)
        {
            timer = newTimer;

            if (icon)
            {
                icon.StopBlinking();
            }
        }
    }

    public override void Deactivate()
    {
        if (timerCoroutine != null)
        {
            controller.StopCoroutine(timerCoroutine);
        }

        attributeController.RemoveAttributeValue(AttributeKey, AttributeValue);
    }

    /// <summary>
    /// Before activation this only sets the value that Activate will add.
    /// </summary>
    public void ChangeAttribute(AttributeValue newValue)
    {
        if (attributeController)
        {
            attributeController.RemoveAttributeValue(AttributeKey, AttributeValue);
            attributeController.AddAttributeValue(AttributeKey, new AttributeValue(newValue));
        }

        AttributeValue = newValue;
        UpdateNumber(true);
    }

    private void UpdateNumber(bool jiggle)
    {
        if (!icon || !ShowNumber)
        {
            return;
        }

        // Shows the flat part if it is positive, otherwise the multiplier.
        icon.SetCounter(AttributeValue.Flat > 0 ? AttributeValue.Flat : AttributeValue.Mult, jiggle);
    }

    private IEnumerator Timer()
    {
        timer = Time.time + Duration;

        while (Time.time < timer)
        {
            if (icon && Duration >= 1f && timer < Time.time + Duration / 4f)
            {
                icon.StartBlinking();
            }

            yield return null;
        }

        controller.RemoveBuff(Id);
    }
}
