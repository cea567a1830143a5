/*
 * Kills a target whose health fraction is at or below a threshold, then runs a list of follow-up
 * effects on it; attribute loading is passed on to those nested effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExecuteEffect : EffectBase
{
	[SerializeField][Range(0, 1)] private float percentage = 0.25f;
	[SerializeField][Range(0, 1)] private float percentageBoss = 0.1f;

	[SerializeField] private List<EffectBase> effects = new();

	public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
	{
		if (!target)
			return;
		if (!target.TryGetComponent(out Health healthComponent))
			return;
		// Bosses use the lower threshold: with the defaults, a boss at 0.12 survives because 0.12
		// > 0.1, while a normal enemy at 0.2 dies because 0.2 is not above 0.25.
		if (healthComponent.GetPercentage() > (target.Tags.Contains("boss") ? percentageBoss : percentage))
			return;

		healthComponent.Die();
		foreach (EffectBase effect in effects)
			effect.Activate(target, owner, activator);
	}

	public override void LoadAttributes(AttributeController attributeController)
	{
		foreach (EffectBase effectInstance in effects)
			effectInstance.LoadAttributes(attributeController);
	}
}
