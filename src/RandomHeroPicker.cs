/*
 * Buys a random hero from the seller's list into a party slot, disables all shop heroes and raises
 * a static flag. The flag is cleared on both Awake and OnDestroy, so it only holds during the
 * picker's own lifetime.
 */
using UnityEngine;

public class RandomHeroPicker : MonoBehaviour
{
    public ShopSellerHeroes HeroList;
    public PartyHero PartySlot;
    public static bool RandomHeroPickerActivated;

    private void Awake()
    {
        RandomHeroPickerActivated = false;
    }

    private void OnDestroy()
    {
        RandomHeroPickerActivated = false;
    }

    public void PickRandomHeroToParty()
    {
        PartySlot.BuyHero(HeroList.cells.Random());
        ShopHero.OnDisableAllHeroes?.Invoke();
        RandomHeroPickerActivated = true;
    }
}
