using UnityEngine;

/// <summary>
/// Shows a number on a buff icon and keeps it in counter. It changes no attribute; its owners read
/// and set the counter.
/// </summary>
public class GenericCounterBuff : BuffBase
{
    public int counter;
    public int maxCounter = -1;
    public bool RemoveOnZero = true;

    private BuffController controller;
    private BuffIcon icon;

    public GenericCounterBuff(int counter, string id, Sprite sprite)
    {
        this.counter = counter;
        Id = id;
        Sprite = sprite;
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite);
            icon.SetCounter(counter);
        }

        return true;
    }

    /// <summary>
    /// A second instance with the same Id adds its counter to this one.
    /// </summary>
    public override void Stack(BuffBase newInstance)
    {
        AddValue(((GenericCounterBuff)newInstance).counter);
    }

    public override void Deactivate()
    {
    }

    public void AddValue(int value)
    {
        var newValue = counter + value;

        if (maxCounter > 0)
        {
            newValue = Mathf.Min(newValue, maxCounter);
        }

        SetValue(newValue, true);
    }

    /// <summary>
    /// With RemoveOnZero, a value of zero or less removes the buff from its controller.
    /// </summary>
    public void SetValue(int value, bool jiggle = false)
    {
        counter = value;

        if (counter <= 0 && RemoveOnZero)
        {
            if (controller)
            {
                controller.RemoveBuff(Id);
            }

            return;
        }

        if (icon)
        {
            icon.SetCounter(counter, jiggle);
        }
    }

    public void ChangeSprite(Sprite sprite)
    {
        Sprite = sprite;

        if (icon && sprite)
        {
            icon.SetUp(sprite, false);
        }
    }

    /// <summary>
    /// Hides the number on the icon; the counter keeps its value.
    /// </summary>
    public void ClearCounter()
    {
        if (icon)
        {
            icon.HideCounter();
        }
    }
}
