/*
 * Static store for the mythic deity choice: the selected deity ids, how many of them count as
 * active, whether a swap is allowed and two one-time freebies. UpdateTotalDeities sets the active
 * count and grants a swap the first time synergy reaches 1 or 2. SetActiveDeities spends that
 * swap. Listeners learn of changes through the three Action fields. GetSavableData and
 * LoadSavableData round-trip every field through a JObject keyed by the field names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

public static class MythicData
{
    public static List<int> SelectedDeities = new List<int>();
    public static int TotalDeities = 0;
    public static bool FirstTierFreebie = true;
    public static bool SecondTierFreebie = true;
    private static bool canSwap = true;

    public static bool CanSwap { 
        get
        {
            return canSwap;
        }
        // The change event is raised on every assignment, even when the value stays the same.
        set
        {
            canSwap = value;
            OnChangeCanSwap?.Invoke(canSwap);
        }
    }

    public static System.Action<List<int>> OnSelectedDeitiesChanged;
    public static System.Action<int> OnTotalDeitiesChanged;
    public static System.Action<bool> OnChangeCanSwap;
    
    public static void DEBUGPrint()
    {
        Debug.Log("TotalDeities " + TotalDeities);
        Debug.Log("CanSwap " + CanSwap);

        string aux = "";
        SelectedDeities.ForEach(x =>
        {
            aux += x + " ";
        });

        Debug.Log("SelectedDeities " + aux);

        Debug.Log("FirstTierFreebie " + FirstTierFreebie);
        Debug.Log("SecondTierFreebie " + SecondTierFreebie);
    }

    public static void UpdateTotalDeities(int synergyAmount)
    {
        // The DeityAltar modifier adds one active deity on top of the synergy amount.
        int altarAddition = DifficultyManager.GetModifierStatus(DifficultyModifierOptions.DeityAltar) ? 1 : 0;
        TotalDeities = synergyAmount + altarAddition;
        OnTotalDeitiesChanged?.Invoke(TotalDeities);
        // Each tier grants a swap only once. For example, synergy 2 with SecondTierFreebie set
        // enables swapping and clears that freebie, so a later synergy 2 grants nothing. Reaching
        // 2 directly leaves the first-tier freebie unspent.
        if (synergyAmount == 2 && SecondTierFreebie)
        {
            CanSwap = true;
            SecondTierFreebie = false;
        }
        else if (synergyAmount == 1 && FirstTierFreebie)
        {
            CanSwap = true;
            FirstTierFreebie = false;
        }
    }

    public static List<int> GetActiveDeities()
    {
        // Returns the first TotalDeities selections. For example, 3 selected with a total of 2
        // returns the first two, and a total of 0 returns an empty list.
        return SelectedDeities.GetRange(0, Mathf.Min(SelectedDeities.Count, TotalDeities));
    }

    public static void SetActiveDeities(List<int> newDeities)
    {
        // A selection is accepted only while a swap is available, and each accepted selection uses
        // up the swap.
        if (!CanSwap) return;

        CanSwap = false;
        // The incoming list is copied, so later changes by the caller do not alter the stored
        // selection.
        SelectedDeities = new List<int>(newDeities);
        OnSelectedDeitiesChanged?.Invoke(GetActiveDeities());
    }

    /// <summary>
    /// Listeners hear only the CanSwap change here. The total and selection events are not raised.
    /// </summary>
    public static void Reset()
    {
        TotalDeities = DifficultyManager.GetModifierStatus(DifficultyModifierOptions.DeityAltar) ? 1 : 0;
        CanSwap = true;
        FirstTierFreebie = true;
        SecondTierFreebie = true;
        SelectedDeities = new List<int>();
    }

    public static string GetSaveKey()
    {
        return "MythicProgress";
    }

    /// <summary>
    /// Keys that are absent keep their current values. CanSwap is set through its property, so its
    /// listeners are notified.
    /// </summary>
    public static void LoadSavableData(JObject data)
    {
        if (data.TryGetValue(nameof(TotalDeities), out var totalDei))
            TotalDeities = (int)totalDei;

        if (data.TryGetValue(nameof(CanSwap), out var canSwap))
            CanSwap = (bool)canSwap;

        if(data.TryGetValue(nameof(FirstTierFreebie), out var firstFree))
            FirstTierFreebie = (bool)firstFree;

        if(data.TryGetValue(nameof(SecondTierFreebie), out var SecondFree))
            SecondTierFreebie = (bool)SecondFree;

        if (data.TryGetValue(nameof(SelectedDeities), out var selectedDeities))
            SelectedDeities = selectedDeities.ToObject<List<int>>();
    }

    public static JObject GetSavableData()
    {
        var toSave = new JObject();
        toSave.Add(nameof(TotalDeities), TotalDeities);
        toSave.Add(nameof(CanSwap), CanSwap);
        toSave.Add(nameof(FirstTierFreebie), FirstTierFreebie);
        toSave.Add(nameof(SecondTierFreebie), SecondTierFreebie);
        toSave.Add(nameof(SelectedDeities), new JArray(SelectedDeities));

        return toSave;
    }

}
