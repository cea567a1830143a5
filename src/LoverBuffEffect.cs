/*
 * Effect that gives its target a new LoverBuff built from the serialized settings and skips
 * targets without a BuffController.
 */
using Lean.Localization;
using UnityEngine;

public class LoverBuffEffect : EffectBase
{
    [SerializeField]
    private string buffId = "Lover";
    [SerializeField]
    private float duration = 5f;
    [SerializeField]
    private float marriageDuration = 3f;
    [SerializeField]
    private float kissRange = 1.5f;
    [SerializeField]
    private Sprite startSprite;
    [SerializeField]
    private Sprite activeSprite;
    [SerializeField]
    private BaseSkill activationSkill;
    [SerializeField]
    private BaseSkill activationSkillBoss;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !target.TryGetComponent<BuffController>(out var buffControl))
        {
            return; // No target was provided, or entity does not possess a buff controller
        }

        // Boss-tagged targets get activationSkillBoss instead of activationSkill. The owner is
        // passed on so the buff can read the owner's original team.
        buffControl.ReceiveBuff(new LoverBuff { Id = buffId, Sprite = startSprite, ReplacementSprite = activeSprite, KissRange = kissRange, Duration = duration, MarriageDuration = marriageDuration, ActivationSkill = target.IsOfTag("boss") ? activationSkillBoss : activationSkill }, owner);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
