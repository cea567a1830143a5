/*
 * Puts a DoTBuff on the target, using damage and duration attributes that LoadAttributes
 * recomputes from the caster's attributes. Awake sets plain defaults from the serialized numbers.
 * When no id string is given, Awake uses the BuffId enum name instead, and that name becomes the
 * buff's Id.
 */
using UnityEngine;

public class DoTEffect : EffectBase
{
	#region Variables

	[SerializeField] private float damage = 1;
	[SerializeField] private float damageScale = 35;

	[SerializeField] private float duration = 6f;
	[SerializeField] private Sprite buffSprite;

	[SerializeField] private string buffIdNew = "";

	[SerializeField] private bool stackable = true;

	
	[SerializeField] private float tickDelay = 1f;
	[SerializeField] private BuffId id;

	private AttributeValue damageAttribute;
	private AttributeValue durationAttribute;

    #endregion

    #region Core

	private void Awake()
    {
		durationAttribute = new AttributeValue(duration);
		damageAttribute = new AttributeValue(damage);

		if (buffIdNew == "")
        {
			buffIdNew = id.ToString();
        }
    }

	public override void Activate(EntityController target, EntityController _owner, GameObject activator = null)
	{
		if (!target) return;

		var intensity = this.damageAttribute.Value;
		var duration = this.durationAttribute.Value;

		var buffController = target.GetComponent<BuffController>();
		buffController.ReceiveBuff(new DoTBuff(intensity, this.buffSprite, this.buffIdNew, this.tickDelay, duration, this.stackable, _owner), _owner);
	}

	public override void LoadAttributes(AttributeController attributeController)
	{
		this.durationAttribute = new AttributeValue(this.duration) + attributeController.GetAttribute("duration");

		// Ability power scales the base damage by damageScale percent. For example, ap 20 with
		// scale 35 adds 7, so a base of 1 becomes 8 before the flat dmg attribute is added.
		var multi = attributeController.GetAttribute("ap").Value * this.damageScale / 100;
		this.damageAttribute = new AttributeValue(this.damage + multi) + attributeController.GetAttribute("dmg");
	}

    #endregion
}
