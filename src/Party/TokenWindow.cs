using System.Collections.Generic;
using UnityEngine;

namespace Party
{
    /// <summary>
    /// The old shop's token stacks, one display per synergy, filled by selling heroes.
    /// </summary>
    public class TokenWindow : MonoBehaviour
    {
        [SerializeField] private TokenDisplay tokenDisplayPrefab;
        [SerializeField] private Transform container;

        private readonly List<TokenDisplay> displays = new List<TokenDisplay>();

        /// <summary>
        /// A sold hero leaves one token of each of its synergies.
        /// </summary>
        public void ScavengeTokens(HeroData heroData)
        {
            if (heroData == null || !heroData.IsValid()) return;

            foreach (SynergyData synergy in heroData.Hero.HeroSynergies)
            {
                TokenDisplay display = displays.Find(x => x && x.Synergy == synergy);
                if (!display)
                {
                    display = Instantiate(tokenDisplayPrefab, container);
                    display.Synergy = synergy;
                    displays.Add(display);
                }

                display.Count++;
            }
        }
    }
}
