/*
 * Keeps a damage-charging orb as a buff on its carrier. Activate looks up the carrier's
 * AttributeController, CastingBar and a buff icon, then resets the orb. Outside callers add damage
 * through StackOrb, guarded by CanStackOrb, and cash it out with ConsumeOrb, which returns the
 * total and starts over. The orb's scale, the icon counter and the casting bar all follow the
 * stack count and the accumulated damage.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LichOrbBuff : BuffBase
{
    public const string ID = "LichOrb";

    public float BaseDamage = 5;
    public float DamageScale = 100;
    public int MaxStacks = 10;
    public GameObject OrbVisual;

    private AttributeController attributeController;
    private CastingBar castingBar;
    /// <summary>
    /// Orb scale runs from baseScale at the first stack toward baseScale + additionalScale, which
    /// is 1, when full.
    /// </summary>
    private float baseScale = 0.25f;
    private float additionalScale = 0.75f;
    private BuffIcon icon;
    private float accumulatedDamage;
    private int currentStacks;

    public LichOrbBuff()
    {
        Id = "LichOrb";
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        attributeController = buffController.GetComponent<AttributeController>();
        castingBar = buffController.GetComponent<CastingBar>();

        icon = buffController.RequestBuffIcon(Id);
        icon.SetUp(Sprite, true);

        ResetOrb();

        return true;
    }

    public override void Deactivate()
    {
    }

    public override void Stack(BuffBase newInstance)
    {
    }

    public bool CanStackOrb()
    {
        return currentStacks < MaxStacks;
    }

    public void StackOrb(float damageValue)
    {
        if (!CanStackOrb()) return;

        accumulatedDamage += damageValue;
        icon.SetCounter(Mathf.FloorToInt(accumulatedDamage));
        currentStacks ++;
        // Example with MaxStacks 10: the fourth stack gives 0.4, so scale 0.25 + 0.4 * 0.75 = 0.55
        // and the bar reads 0.4.
        float scalePercent = (float) currentStacks / MaxStacks;
        float scaleValue = baseScale + (scalePercent * additionalScale);
        // Kills any running scale tween so successive stacks don't fight over the transform.
        OrbVisual.transform.DOKill();
        OrbVisual.transform.DOScale(new Vector3(scaleValue, scaleValue, 1), 0.2f);
        castingBar.SetValue(scalePercent);
        
        if (currentStacks >= MaxStacks)
        {
            castingBar.SetColor(Color.red);
        }
    }

    public float ConsumeOrb()
    {
        float damage = accumulatedDamage;
        ResetOrb();

        return damage;
    }

    /// <summary>
    /// Starting damage is BaseDamage plus MagicDamage scaled by DamageScale percent plus the Damage
    /// attribute; with BaseDamage 5, MagicDamage 20 and DamageScale 100 the first two terms give
    /// 25.
    /// </summary>
    private void ResetOrb()
    {
        accumulatedDamage = BaseDamage;
        accumulatedDamage += attributeController.GetAttribute(AttributeConstants.MagicDamage).Value * DamageScale / 100;
        accumulatedDamage += attributeController.GetAttribute(AttributeConstants.Damage);
        icon.SetCounter(Mathf.FloorToInt(accumulatedDamage));
        currentStacks = 0;
        OrbVisual.transform.DOKill();
        // An empty orb is hidden at scale 0, so the first stack jumps straight to at least
        // baseScale.
        OrbVisual.transform.localScale = new Vector3(0, 0 , 1);
        castingBar.SetValue(0);
        castingBar.SetColor(Color.white);
    }
}
