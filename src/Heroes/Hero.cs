/*
 * Defines a hero asset made from the editor menu with its prefab, synergies, cost (3 by default),
 * name, sprite and texts. FormerlySerializedAs keeps data saved under older lowercase names.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Heroes
{
	[CreateAssetMenu(fileName = "New Hero", menuName = "King/Hero")]
	public class Hero : ScriptableObject
	{
		[FormerlySerializedAs("flavorText")] [TextArea(2, 5)]
		public string FlavorText;

		public Health HeroPrefab;

		public SynergyData[] HeroSynergies;

		public int Cost = 3;

		public string Name;
		public Sprite Sprite;

		[FormerlySerializedAs("tooltipText")] [TextArea(5, 20)]
		public string TooltipText;

		[FormerlySerializedAs("tooltipTextExtended")] [TextArea(5, 20)]
		public string TooltipTextExtended;
	}
}
