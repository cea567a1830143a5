/*
 * Abstract base for components that react when an item is sold, receiving that item's ItemData.
 */
using UnityEngine;

public abstract class OnSellBehaviour : MonoBehaviour
{
    public abstract void Sell(ItemData itemData);
}
