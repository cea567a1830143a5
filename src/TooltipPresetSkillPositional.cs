/*
 * Rewrites the text of a shared skill tooltip preset according to the party position the hovered
 * hero holds. Awake gets the hero data and the tooltip operator from the same object, and Start
 * subscribes to the operator's hero-change event. On each change, one set of title, cooldown and
 * description strings is copied into the preset, so the preset keeps whichever set was written
 * last.
 */
using UnityEngine;

public class TooltipPresetSkillPositional : MonoBehaviour
{
	[SerializeField]
	private TooltipPresetSkill tooltipPreset;

	[TextArea(2, 5)]
	public string TitleFront;

	[TextArea(2, 5)]
	public string TitleLeft;

	[TextArea(2, 5)]
	public string TitleRight;

	[TextArea(2, 5)]
	public string TitleBack;

	[TextArea(2, 5)]
	public string CooldownFront;

	[TextArea(2, 5)]
	public string CooldownLeft;

	[TextArea(2, 5)]
	public string CooldownRight;

	[TextArea(2, 5)]
	public string CooldownBack;

	[TextArea(2, 5)]
	public string DescriptionFront;

	[TextArea(2, 5)]
	public string DescriptionLeft;

	[TextArea(2, 5)]
	public string DescriptionRight;

	[TextArea(2, 5)]
	public string DescriptionBack;

	private HeroDataRework heroData;

	private TooltipAttributeOperator tooltipAttributeOperator;

	private void Awake()
	{
		this.heroData = base.gameObject.GetComponentPlugged<HeroDataRework>();
		this.tooltipAttributeOperator = base.gameObject.GetComponentPlugged<TooltipAttributeOperator>();
	}

	private void Start()
	{
		// This needs the operator that Awake fetched. Each later hero change runs the position
		// switch below.
		this.tooltipAttributeOperator.OnPartyHeroChange += this.OnPartyHeroChange;
	}

	private void OnPartyHeroChange(PartyHero partyHero)
	{
		// A null hero, or index -1, leaves whatever the preset last showed unchanged.
		if (partyHero && partyHero.Index != -1)
		{
			int index = partyHero.Index;
			switch (index)
			{
			case 0:
				this.tooltipPreset.Title = this.TitleFront;
				this.tooltipPreset.Cooldown = this.CooldownFront;
				this.tooltipPreset.Description = this.DescriptionFront;
				break;
			case 1:
				this.tooltipPreset.Title = this.TitleLeft;
				this.tooltipPreset.Cooldown = this.CooldownLeft;
				this.tooltipPreset.Description = this.DescriptionLeft;
				break;
			// Index 2 selects the Back strings, not the Right ones.
			case 2:
				this.tooltipPreset.Title = this.TitleBack;
				this.tooltipPreset.Cooldown = this.CooldownBack;
				this.tooltipPreset.Description = this.DescriptionBack;
				break;
			// Any other index, such as 3, falls through to the Right strings.
			default:
				this.tooltipPreset.Title = this.TitleRight;
				this.tooltipPreset.Cooldown = this.CooldownRight;
				this.tooltipPreset.Description = this.DescriptionRight;
				break;
			}
		}
	}
}
