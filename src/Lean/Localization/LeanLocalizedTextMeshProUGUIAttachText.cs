/*
 * Sets the attached TextMeshProUGUI text from a localization translation and appends TextToAppend
 * to the result. If there is no translation, or its data is not a string, FallbackText is
 * formatted instead. Awake fills an empty FallbackText from the text the component starts with.
 */
using TMPro;
using UnityEngine;

namespace Lean.Localization
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(TextMeshProUGUI))]
	[AddComponentMenu("Lean/Localization/Lean Localized TextMeshProUGUI Attach")]
	public class LeanLocalizedTextMeshProUGUIAttachText : LeanLocalizedBehaviour
	{
		[Tooltip("If PhraseName couldn't be found, this text will be used")]
		public string FallbackText;

		[Tooltip("Text to append")]
		public string TextToAppend;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			TextMeshProUGUI text = base.GetComponent<TextMeshProUGUI>();
			// The pattern match checks for null and for type at once, so translation data that is
			// not a string takes the fallback branch.
			if (translation != null && translation.Data is string data)
			{
				text.text = LeanTranslation.FormatText(data, text.text, this, base.gameObject) + this.TextToAppend;
			}
			else
			{
				text.text = LeanTranslation.FormatText(this.FallbackText, text.text, this, base.gameObject) + this.TextToAppend;
			}
		}

		protected virtual void Awake()
		{
			if (string.IsNullOrEmpty(this.FallbackText))
			{
				TextMeshProUGUI text = base.GetComponent<TextMeshProUGUI>();
				// TextToAppend is stored inside the fallback here, and UpdateTranslation appends
				// it again. For example, 'Score' with ':' is stored as 'Score:'.
				this.FallbackText = text.text + this.TextToAppend;
			}
		}
	}
}
