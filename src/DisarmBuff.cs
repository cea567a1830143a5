/*
 * A timed buff that halts the owner's skills, can swap the weapon sprite, and removes itself when
 * its timer runs out. Activate caches components, stops the SkillController and starts
 * BuffMaintainer on the BuffController, so the countdown runs on that MonoBehaviour. Stack can
 * push the shared timer later. Deactivate refreshes skills and restores the weapon.
 */
using System.Collections;
using UnityEngine;

public class DisarmBuff : BuffBase
{
	public float Duration;
	public bool HideWeapon;
	public Sprite HideWeaponSprite;

	private float timer;
	private BuffController controller;
	private BuffIcon icon;

	private SkillController skillController;
	private GraphicsContainer graphicsContainer;

	public DisarmBuff()
	{
		this.Id = "Disarm";
	}

	public override bool Activate(BuffController buffController, EntityController owner)
	{
		this.controller = buffController;
		this.skillController = buffController.GetComponent<SkillController>();
		this.graphicsContainer = buffController.GetComponent<GraphicsContainer>();

		this.skillController.Stop();

		buffController.StartCoroutine(this.BuffMaintainer());
		if (this.HideWeapon)
		{
			this.graphicsContainer.SetWeaponSprite(HideWeaponSprite, true, true, Duration);
		}

		if (Sprite)
		{
			this.icon = buffController.RequestBuffIcon(this.Id);
			this.icon.SetUp(this.Sprite);
		}

		return true;
	}

	public override void Stack(BuffBase newInstance)
	{
		// Only a later expiry wins: a new 2 s disarm that arrives with 3 s still left does not
		// shorten the current one.
		var newTimer = Time.time + (newInstance as DisarmBuff).Duration;
		if (newTimer > this.timer)
		{
			this.timer = newTimer;
			if (this.HideWeapon)
			{
				this.graphicsContainer.SetWeaponSprite(HideWeaponSprite, true, true, (newInstance as DisarmBuff).Duration);
			}
		}

		if (this.icon)
		{
			this.icon.StopBlinking();
		}
	}

	public override void Deactivate()
	{
		this.skillController.Refresh();
		if (this.HideWeapon)
		{
			this.graphicsContainer.RestoreWeaponSprite();
		}
	}

	private IEnumerator BuffMaintainer()
	{
		this.timer = Time.time + this.Duration;
		while (Time.time < this.timer)
		{
			// Blinking starts in the last quarter of the original Duration; for example, a 4 s
			// disarm starts blinking once under 1 s remains. Durations under one second never
			// blink.
			if (this.icon && this.Duration >= 1 && this.timer < Time.time + (this.Duration / 4f)) this.icon.StartBlinking();
			yield return null;
		}
		
		this.controller.RemoveBuff(this.Id);
	}
}
