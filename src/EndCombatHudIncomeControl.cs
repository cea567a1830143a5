using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The results screen's income list: a fixed set of row slots, filled in order.
/// </summary>
public class EndCombatHudIncomeControl : MonoBehaviour
{
    [SerializeField] private List<Transform> incomeSlots = new List<Transform>();

    /// <summary>
    /// Puts a copy of prefab in slot index and returns it; returns null when the list has no such
    /// slot.
    /// </summary>
    public GameObject SetIncome(GameObject prefab, int index)
    {
        if (index < 0 || index >= incomeSlots.Count || !incomeSlots[index]) return null;

        GameObject row = Instantiate(prefab, incomeSlots[index]);
        row.transform.localScale = Vector3.one;
        return row;
    }
}
