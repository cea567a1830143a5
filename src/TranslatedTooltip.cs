/*
 * Shows a localized tooltip for a UI element from its text key, either on click or, when classic
 * tooltips are enabled, on hover. Every path that shows a tooltip ends in SetUp. SetUp uses a
 * two-key shift tooltip when an advanced key is set and otherwise a single key, which is
 * normalized unless rawKey is set. Leaving the element or calling HideTooltip closes it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TranslatedTooltip : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerDownHandler, IPointerExitHandler, ITooltipHaver
{
	public void OnPointerDown(PointerEventData eventData)
	{
		// Any open tooltip closes first, so even a click that returns early below still dismisses
		// it.
		TooltipManager.Instance.End();
		// In classic mode a real click only dismisses, because hover opens tooltips. The null
		// event sent by SelectJoystick gets past this check.
		if (ClassicTooltips.Enabled && eventData != null)
		{
			return;
		}
		if (eventData != null && eventData.dragging)
		{
			return;
		}
		if (this.textKey == "")
		{
			return;
		}
		AudioMenuOpener.Play(Data.SoundType.Button_Click);
		this.SetUp();
	}

	public void SelectJoystick()
	{
		this.OnPointerDown(null);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (ClassicTooltips.Enabled)
		{
			if (!(eventData.dragging || this.textKey == ""))
			{
				AudioMenuOpener.Play(Data.SoundType.Button_Click);
				this.SetUp();
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		TooltipManager.Instance.End();
	}

	public void ShowTooltip()
	{
		if (this.textKey != "")
		{
			TooltipManager.SetControllerPosition(base.transform.position);
			this.SetUp();
			// Only this controller path raises OnTextChanged, passing the key it used.
			if (this.OnTextChanged != null)
			{
				this.OnTextChanged(this.textKey);
			}
		}
	}

	private void SetUp()
	{
		if (this.textAdvancedKey != "")
		{
			TooltipManager.Instance.SetUpShift(this.textKey, this.textAdvancedKey, this.extraSize);
		}
		else
		{
			// Normalizing removes spaces and lowercases, so 'Fire Ball' becomes 'fireball'.
			TooltipManager.Instance.SetUpUsingKeyRaw(this.rawKey ? this.textKey : this.textKey.Replace(" ", "").ToLower(), this.extraSize);
		}
	}

	public void HideTooltip()
	{
		TooltipManager.Instance.End();
	}

	public string textKey;

	public string textAdvancedKey = "";

	[SerializeField]
	private bool rawKey;

	[SerializeField]
	private float extraSize;

	public Action<string> OnTextChanged;
}
