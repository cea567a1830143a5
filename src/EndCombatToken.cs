using System.Linq;
using UnityEngine;

/// <summary>
/// Combat-scene singleton that pays the fight's MVP token: one token of a random synergy of the
/// best-scoring hero in ProgressManager (dealt + taken + healed) goes to the shop's tokens.
/// </summary>
public class EndCombatToken : MonoBehaviour
{
    public static EndCombatToken Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Heroes without a synergy, such as the king, are passed over. Duels pay it on a loss too.
    /// </summary>
    public void RewardMVP(bool duel = false)
    {
        var mvp = ProgressManager.Instance.GetMVPList().FirstOrDefault(x => x.HeroSynergies != null && x.HeroSynergies.Count > 0);
        if (!mvp)
        {
            return;
        }

        var synergy = mvp.HeroSynergies[Random.Range(0, mvp.HeroSynergies.Count)];
        ShopData.Instance.AddTokens((synergy, 1));
    }
}
