/*
 * Turns on the Z5 bosses shop tab at Start only in the Dreek zone and only outside duel mode.
 */
using UnityEngine;

public class DreekTabEnabler : MonoBehaviour
{
    void Start()
    {
        bool tabEnabled = !DuelProgressManager.IsGameModeDuel && MapGlobalInfo.zone == ZoneId.Dreek;
        ShopMenuTabSwapper.SetEnabledIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.BossesZ5, tabEnabled);
    }
}
