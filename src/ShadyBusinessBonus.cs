/*
 * A singleton that, after a won combat only, adds interest of floor(gold × interestFactor), capped
 * at maxInterest, and records the payout in bonusGold. For example, 25 gold pays 2, while 50 gold
 * would pay 5 but is capped to 3.
 */
using UnityEngine;

public class ShadyBusinessBonus : MonoBehaviour
{
    [SerializeField] private int maxInterest = 3;
    [SerializeField] private float interestFactor = 0.1f;
    public int bonusGold;

    public static ShadyBusinessBonus Instance;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // Detached so it no longer moves with or depends on its former parent's transform.
        transform.SetParent(null);
    }

    private void OnEnable()
    {
        CombatSpawner.OnBeforeCombatEnd += CashIn;
    }

    private void OnDisable()
    {
        CombatSpawner.OnBeforeCombatEnd -= CashIn;
    }

    private void CashIn(bool isVictory)
    {

        // A loss pays nothing and leaves bonusGold at the previous payout.
        if (!isVictory) return;

        int cashInGold = Mathf.FloorToInt(ShopData.Instance.Gold * interestFactor);
        cashInGold = Mathf.Min(cashInGold, maxInterest);
        ShopData.Instance.ChangeGold(cashInGold);
        bonusGold = cashInGold;
    }
}
