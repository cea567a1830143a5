/*
 * Builds a DisarmBuff and hands it to the target's BuffController. Its duration is the serialized
 * base plus the modifier loaded from attributes, cut to a third on targets tagged "boss".
 */
using UnityEngine;

public class DisarmEffect : EffectBase
{
	[SerializeField] private AttributeValue durationBase = new AttributeValue(3f);
	private AttributeValue durationMod = new AttributeValue();

	[SerializeField] private Sprite buffIcon = null;
	[SerializeField] private bool hideWeapon = false;
	[SerializeField] private Sprite hideWeaponSprite = null;

	public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
	    if (!target) return;

		float duration = (this.durationBase + this.durationMod).Value;
		// For example, a 3 s base with no modifier gives a 1 s disarm on a boss.
		if (target.IsOfTag("boss")) duration /= 3;

		var buffController = target.GetComponent<BuffController>();
		// Team falls back to -1 when there is no owner.
		buffController.ReceiveBuff(new DisarmBuff
		{
			Team = owner ? owner.OriginalTeam : -1,
			Duration = duration,
			Sprite = this.buffIcon,
			HideWeapon = this.hideWeapon,
			HideWeaponSprite = this.hideWeaponSprite,
		}, owner);
	}

	public override void LoadAttributes(AttributeController attributeController)
    {
        this.durationMod = attributeController.GetAttribute("duration");
	}
}
