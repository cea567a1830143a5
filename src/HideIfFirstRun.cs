/*
 * Disables the object at start when the bag's first slot is null, unless forceToShow is set; an
 * empty list keeps the object shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class HideIfFirstRun : MonoBehaviour
{
    [SerializeField] bool forceToShow;

    void Start()
    {
        List<ItemData> items = BagData.Instance.GetBagItems();
        if (!items.IsEmpty() && items[0] == null && !forceToShow)
        {
            gameObject.SetActive(false);
        }
    }
}
