/*
 * Shows one trophy entry on the end-of-combat screen: a name tinted by colorCode and a swappable
 * sprite. SetTokenTooltip stores three localization keys. They are translated through
 * LeanLocalization only when the pointer enters, then passed to TooltipManager, and leaving the
 * element ends that tooltip.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EndCombatHudTrophyIncome : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] public string colorCode = "#cc3";
	[SerializeField] private TextMeshProUGUI trophyName;
	[SerializeField] private Image trophyImage;
	[SerializeField] private Image trophyImageBg;
	[SerializeField] private Sprite defaulttrophySprite;
	[SerializeField] private Sprite defaulttrophySpriteBg;

	string title = "";
	string description = "";
	string flavor = "";

	public void SetName(string _name)
	{
		// Wraps the name in a TextMeshPro rich-text color tag, so colorCode must be a value the
		// tag accepts, such as the default short hex "#cc3".
		trophyName.text = "<color=" + colorCode + ">" + _name + "</color>";
	}

	public void SwapTrophySprite(Sprite _targettrophyImage)
	{
		trophyImage.sprite = _targettrophyImage;
	}

	public void SetTokenTooltip(string _title, string _description, string _flavor)
	{
		title = _title;
		description = _description;
		flavor = _flavor;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		TooltipManager.Instance.SetUp(LeanLocalization.GetTranslationText(title), "", LeanLocalization.GetTranslationText(description), LeanLocalization.GetTranslationText(flavor), 0f);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		TooltipManager.Instance.End();
	}

	public void OnDrop(PointerEventData eventData)
	{

	}
}
