/*
 * Only in creative mode, sets shop gold to the given amount, 999 unless another value is passed.
 */
using UnityEngine;

public class ReplaceShopGold : MonoBehaviour
{
    public void SetCreativeMode(int _value = 999)
    {
        if (IsCreativeModeAux.IsCreativeMode)
            ShopData.Instance.Gold = _value;
    }
}
