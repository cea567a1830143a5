/*
 * Base for components that run extra logic when a hero is bought, given the hero data and its
 * party slot.
 */
using UnityEngine;

public abstract class OnPurchaseEffect : MonoBehaviour
{
    public abstract void Purchase(HeroDataRework purchasee, PartyHero slot);
}
