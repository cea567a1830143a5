/*
 * Spawns localized floating text through FMFloatingTextSpawner at a position taken from the
 * target, activator or owner, plus a fixed offset. OnBeforePlay fires before the text and color
 * fields are read, so subscribers can change them with SetText or SetColor for that same play.
 */
using System;
using UnityEngine;
using DG.Tweening;
using FM.FloatingText;
using Lean.Localization;

public class FloatingTextEffect : EffectBase
{
	[SerializeField]
	private bool spawnAtTarget;

	[SerializeField]
	private Color textColor = Color.white;

	[SerializeField]
	private float textLifetime = 1.2f;

	[SerializeField]
	private float textSpeed = 1f;

	[SerializeField]
	private int textSize = 6;

    [SerializeField]
    private Vector3 _offset = new Vector3(0, 0.1f, 0);

	[SerializeField, TextArea(2, 5)]
	protected string textContent = "Undefined";

	public event Action OnBeforePlay;

	/// <summary>
	/// The yellow sphere marks where text appears relative to this object, using the same offset as
	/// PlayAtPosition.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position + _offset, 0.2f);
	}

	public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
	{
        Vector3 position = Vector3.zero;

		// When spawnAtTarget is set but both target and activator are missing, position stays
		// Vector3.zero and the text still plays at the origin plus offset. Without spawnAtTarget,
		// a missing owner skips playing.
		if (spawnAtTarget)
		{
			if (target)
				position = target.transform.position;
			else if (activator)
				position = activator.transform.position;
		}
		else if (owner)
			position = owner.transform.position;
        else return;

		PlayAtPosition(position);
	}

	/// <summary>
	/// No attributes affect this effect.
	/// </summary>
	public override void LoadAttributes(AttributeController attributeController) { }

	public virtual void PlayAtPosition(Vector3 position)
    {
        OnBeforePlay?.Invoke();

        // textContent serves as the translation key and also as the fallback text when no
        // translation is found.
        FloatingTextInfo floatingTextInfo = new FloatingTextInfo
        {
            Color = textColor,
            Lifetime = textLifetime,
            Speed = textSpeed,
            Size = textSize,
            Text = LeanLocalization.GetTranslationText(textContent, "", textContent),
            Position = (position + _offset)
        };

        FMFloatingTextSpawner.Instance.Spawn(floatingTextInfo);
    }

    public void SetText(string text) => textContent = text;
    
    public void SetColor(Color color) => textColor = color;
}
