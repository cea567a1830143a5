/*
 * A buff that places its owner in a shared ranking by the "ap" attribute. Each instance registers
 * with MythicFiveHeadController on Activate and leaves it on death or on Deactivate. Any "ap"
 * change on the owner asks the controller to recompute the ranking. The controller calls
 * GainStatus on the highest-ap instance and LoseStatus on the others. Both turn a value into a
 * "cdr" bonus that replaces the previous one. currentStarPupil records whether this instance holds
 * the top spot, so its icon is requested or removed only on a change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MythicFiveHeadBuff : BuffBase
{
    public BuffController controller;
    private BuffIcon icon;
    private AttributeController attributeController;
    private Health health;
    /// <summary>
    /// Holds the bonus currently applied, so it can be subtracted before the next one is added.
    /// </summary>
    private AttributeValue lastUpdateAttribute = new AttributeValue();

    private bool currentStarPupil;

    public float CurrentInt => attributeController.GetAttribute("ap").Value;

    public MythicFiveHeadBuff()
    {
        Id = "MythicFiveHeadBuff";
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        attributeController = controller.GetComponent<AttributeController>();
        attributeController.OnAttributeChange += OnAttributeChange;

        health = controller.GetComponent<Health>();
        health.OnDiedEvent += OnDeath;

        MythicFiveHeadController.Add(this);

        return true;
    }

    private void OnDeath(Health health)
    {
        MythicFiveHeadController.Remove(this);
    }

    public override void Deactivate()
    {
        MythicFiveHeadController.Remove(this);
        // Passing a fresh value takes this buff's cdr contribution back to the fresh value.
        ChangeAttribute(new AttributeValue());

        if (currentStarPupil && Sprite)
        {
            controller.RemoveBuffIcon(Id);
        }

        currentStarPupil = false;
    }

    public override void Stack(BuffBase newInstance)
    {

    }

    /// <summary>
    /// allInt is the sum of ap across all registered instances.
    /// </summary>
    public void GainStatus(float allInt)
    {
        ChangeAttribute(ConvertIntToHaste(allInt));

        if (!currentStarPupil && Sprite)
        {
            icon = controller.RequestBuffIcon(Id);
            icon.SetUp(Sprite);
        }

        currentStarPupil = true;
    }

    public void LoseStatus(float maxInt)
    {
        // For a non-top instance this difference is zero or negative. For example, an own ap of 20
        // against a top of 30 gives a bonus of -20.
        ChangeAttribute(ConvertIntToHaste(CurrentInt - maxInt));

        if (currentStarPupil && Sprite)
        {
            controller.RemoveBuffIcon(Id);
        }

        currentStarPupil = false;
    }

    private void ChangeAttribute(AttributeValue newAtt)
    {
        // Undoes the previous bonus before adding the new one, so the bonuses never pile up. For
        // example, going from 10 to 14 leaves a net 14.
        attributeController.AddAttributeValue("cdr", lastUpdateAttribute * -1);
        attributeController.AddAttributeValue("cdr", newAtt);
        lastUpdateAttribute = newAtt;
    }

    private AttributeValue ConvertIntToHaste(float intValue)
    {
        // The second component is twice the value, rounded down. For example, 7.3 gives 14.
        return new AttributeValue(0, Mathf.Floor(intValue * 2));
    }

    private void OnAttributeChange(string attKey)
    {
        if(attKey != "ap") return;

        MythicFiveHeadController.CallUpdate();
    }
}
