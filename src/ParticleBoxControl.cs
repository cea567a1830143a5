/*
 * Decides for each drop slot whether it lights for the held pick-up, and shows its particles.
 * Accepts checks the trigger's kind against three serialized flags and two runtime flags, which
 * callers set through SetIfIsOccupied and SetIfCanReceiveItems.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The particle box around a drop target. A hero slot takes heroes while empty, and items and
/// tokens while it holds a hero; tokens only light heroes sharing the held token's synergy.
/// </summary>
public class ParticleBoxControl : MonoBehaviour
{
    [SerializeField] private GameObject particles;
    [SerializeField] private bool acceptsHeroes;
    [SerializeField] private bool acceptsItems;
    [SerializeField] private bool acceptsTokens;

    private bool isOccupied;
    private bool canReceiveItems = true;

    public bool IsActive
    {
        get => particles && particles.activeSelf;
        set
        {
            if (particles) particles.SetActive(value);
        }
    }

    public void SetIfIsOccupied(bool occupied) => isOccupied = occupied;

    public bool GetIfIsOccupied() => isOccupied;

    public void SetIfCanReceiveItems(bool canReceive) => canReceiveItems = canReceive;

    public bool Accepts(ParticleBoxTrigger trigger)
    {
        // A slot that never takes heroes counts as always holding one. An item-only slot with
        // canReceiveItems left true therefore lights for every item.
        bool hasHolder = isOccupied || !acceptsHeroes;
        switch (trigger.TriggerKind)
        {
            case ParticleBoxTrigger.Kind.Hero:
                return acceptsHeroes && !isOccupied;
            case ParticleBoxTrigger.Kind.Item:
                return acceptsItems && canReceiveItems && hasHolder;
            default:
                return acceptsTokens && hasHolder && SharesTargetTokenSynergy();
        }
    }

    public void Show(Color? color)
    {
        IsActive = true;
        // A null color leaves each particle system's start color as it was.
        if (color == null || !particles) return;
        foreach (ParticleSystem system in particles.GetComponentsInChildren<ParticleSystem>())
        {
            var main = system.main;
            main.startColor = color.Value;
        }
    }

    private bool SharesTargetTokenSynergy()
    {
        var token = ParticleBoxManager.TargetToken;
        var hero = GetComponentInParent<PartyHero>();
        // With no token held, no PartyHero above the slot, or no hero data on it, the synergy
        // check passes.
        if (!token || !hero || !hero.HeroDataL) return true;
        return hero.HeroDataL.HeroSynergies.Any(x => x == token.Data);
    }
}
