/*
 * Hides target, or this object when none is set, as soon as any listed hero raises OnBuyHero; null
 * entries are skipped.
 */
using UnityEngine;

public class ShopButtonDisabler : MonoBehaviour
{
    [SerializeField] private PartyHero[] heroes;
    [SerializeField] private GameObject target;

    private void Start()
    {
        foreach (PartyHero hero in heroes)
        {
            if(hero == null)
                continue;
            
            hero.OnBuyHero += _ => { (target ? target : gameObject).SetActive(false); };
        }
    }
}
