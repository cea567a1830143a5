/*
 * A damage-over-time buff that deals Damage to the holder's Health every tickDelay seconds until
 * its timer lapses, then asks the BuffController to remove it. Activate starts the DoT coroutine
 * and keeps its handle so Deactivate can stop it. Stack either adds the new damage (when
 * stackable) or keeps the higher value, then refreshes the timer from this instance's own
 * duration.
 */
using System.Collections;
using UnityEngine;

public class DoTBuff : BuffBase
{
	public float Damage;

	private readonly bool stackable = true;

	private Health health;
	private readonly float duration;
	private readonly float tickDelay;
	private float timer;
	private BuffController controller;
	private BuffIcon icon;

	private EntityController owner;

	private Coroutine activeCoroutineRef;

	public DoTBuff(float damage = 1, Sprite sprite = null, string id = "Poison1", float tickDelay = 1, float duration = 1, bool stackable = true, EntityController owner = null)
	{
		this.stackable = stackable;
		this.Damage = damage;
		this.tickDelay = tickDelay;
		this.duration = duration;
		this.Id = id;
		this.Sprite = sprite;
		this.owner = owner;
	}

	public override bool Activate(BuffController buffController, EntityController _owner)
	{
		this.controller = buffController;
		this.health = buffController.GetComponent<Health>();

		this.activeCoroutineRef = buffController.StartCoroutine(this.DoT());

		if (this.Sprite)
        {
			this.icon = buffController.RequestBuffIcon(this.Id);
			this.icon.SetUp(Sprite);

			// The counter shows the per-tick damage rounded down; for example, two stacked 1.5
			// hits show 3.
			if (this.stackable) this.icon.SetCounter(Mathf.FloorToInt(this.Damage));
		}

		this.owner = _owner;

		return true;
	}

	public override void Stack(BuffBase newInstance)
	{
		if (this.stackable) this.Damage += (newInstance as DoTBuff).Damage;
		else this.Damage = Mathf.Max(this.Damage, (newInstance as DoTBuff).Damage);

		var newTimer = Time.time + this.duration;
		if (newTimer > this.timer) this.timer = newTimer;

		if (this.icon)
		{
			this.icon.StopBlinking();
			if (this.stackable) icon.SetCounter(Mathf.FloorToInt(this.Damage));
		}
	}

	public override void Deactivate()
	{
		if (this.activeCoroutineRef != null) this.controller.StopCoroutine(this.activeCoroutineRef);
	}

	private IEnumerator DoT()
	{
		this.timer = Time.time + duration;
		var blinkStart = duration / 4f;
		// The timer is checked before each wait, so the final tick lands at or just after expiry.
		// With duration 1 and tickDelay 1, exactly one tick is dealt, at about 1 s.
		while (this.timer > Time.time)
		{
			yield return new WaitForSeconds(this.tickDelay);
			this.health.TakeDamage(new DamagePayload(this.Damage, owner));
			// Adding one tickDelay moves the warning a tick earlier, so blinking starts before the
			// last tick rather than after it.
			if (this.icon && this.duration >= 1 && this.timer < Time.time + blinkStart + this.tickDelay) this.icon.StartBlinking();
		}

		this.controller.RemoveBuff(this.Id);
	}
}
