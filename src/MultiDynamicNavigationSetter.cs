/*
 * Keeps a group of origin Selectables pointing, in one configured direction, at whichever target
 * Selectable is currently usable. Each frame, Update scans the targets in list order and picks the
 * first one that exists and is active and enabled. It rewrites that direction's link on every
 * origin only when the pick differs from the cached currentTarget. Every list change (set, add,
 * remove, prune) clears that cache, so the next Update rewrites the origins even if the same
 * target wins again. A private helper prints every navigation link leading to a given Selectable,
 * including links made by these setter components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MultiDynamicNavigationSetter : MonoBehaviour
{
    public enum NavigationDirection
    {
        Up,
        Down,
        Left,
        Right
    };

    /// <summary>
    /// Origins are the Selectables whose link gets rewritten; their order does not matter.
    /// </summary>
    [SerializeField] List<Selectable> originSelectables = new();
    /// <summary>
    /// Targets are in priority order: the earliest entry that exists and is active and enabled
    /// wins.
    /// </summary>
    [SerializeField] List<Selectable> targetSelectables = new();
    [SerializeField] NavigationDirection direction = NavigationDirection.Down;

    /// <summary>
    /// The last target written into the origins; null forces a rewrite on the next Update that
    /// finds a usable target.
    /// </summary>
    Selectable currentTarget;

    void Update()
    {
        // If no target qualifies, nothing changes, so the origins keep pointing at the last chosen
        // target even if it is now disabled.
        foreach (var target in targetSelectables)
        {
            if (target && target.isActiveAndEnabled)
            {
                // Same winner as before, so the origins are left alone and are only touched when
                // the choice changes.
                if (target == currentTarget)
                    return;

                currentTarget = target;
                UpdateOriginSelectables();
                return;
            }
        }
    }

    void UpdateOriginSelectables()
    {
        foreach (var originSelectable in originSelectables)
        {
            if (!originSelectable)
                continue;

            // Navigation is a struct, so this copy is edited and then assigned back below; editing
            // it without that assignment would not affect the Selectable.
            var navigation = originSelectable.navigation;

            // Only the configured direction is written and the other three links stay as they
            // were. Unity reads these fields only when the origin's navigation mode is Explicit.
            switch (direction)
            {
                case NavigationDirection.Up:
                    navigation.selectOnUp = currentTarget;
                    break;
                case NavigationDirection.Down:
                    navigation.selectOnDown = currentTarget;
                    break;
                case NavigationDirection.Left:
                    navigation.selectOnLeft = currentTarget;
                    break;
                case NavigationDirection.Right:
                    navigation.selectOnRight = currentTarget;
                    break;
            }

            originSelectable.navigation = navigation;
        }
    }

    public void SetOrigin(List<Selectable> newSelectables)
    {
        SetList(newSelectables, origin: true);
    }

    public void SetTarget(List<Selectable> newSelectables)
    {
        SetList(newSelectables, origin: false);
    }

    /// <summary>
    /// Stores the caller's list by reference, so later Add and Remove calls modify that same list
    /// object.
    /// </summary>
    public void SetList(List<Selectable> newSelectables, bool origin)
    {
        if (origin)
            originSelectables = newSelectables;
        else
            targetSelectables = newSelectables;
        // Clearing the cache makes the next Update rewrite the origins, which newly assigned
        // origins need even when the winning target is unchanged.
        currentTarget = null;
    }

    public void AddOrigin(List<Selectable> newSelectables)
    {
        AddList(newSelectables, origin: true);
    }

    public void AddTarget(List<Selectable> newSelectables)
    {
        AddList(newSelectables, origin: false);
    }

    /// <summary>
    /// Appends only entries not already present: adding [A, B] to [B, C] gives [B, C, A], so newly
    /// added targets get the lowest priority.
    /// </summary>
    void AddList(List<Selectable> newSelectables, bool origin)
    {
        var list = origin ? originSelectables : targetSelectables;

        foreach (var newSelectable in newSelectables)
        {
            if (!list.Contains(newSelectable))
                list.Add(newSelectable);
        }

        currentTarget = null;
    }

    public void RemoveOrigin(List<Selectable> newSelectables)
    {
        RemoveList(newSelectables, origin: true);
    }
    public void RemoveTarget(List<Selectable> newSelectables)
    {
        RemoveList(newSelectables, origin: false);
    }
    /// <summary>
    /// List.Remove drops only the first match of each entry, and entries that are absent are
    /// ignored.
    /// </summary>
    void RemoveList(List<Selectable> newSelectables, bool origin)
    {
        var list = origin ? originSelectables : targetSelectables;
        foreach (var newSelectable in newSelectables)
            list.Remove(newSelectable);
        currentTarget = null;
    }

    public void PruneOrigin()
    {
        PruneList(origin: true);
    }

    public void PruneTarget()
    {
        PruneList(origin: false);
    }

    /// <summary>
    /// Where(x =&gt; x) uses Unity's object-to-bool conversion, which drops both null and destroyed
    /// entries, and it builds a new list.
    /// </summary>
    void PruneList(bool origin)
    {
        if (origin)
            originSelectables = originSelectables.Where(x => x).ToList();
        else
            targetSelectables = targetSelectables.Where(x => x).ToList();
        currentTarget = null;
    }

    /// <summary>
    /// Returns the live lists rather than copies, so changes made by the caller affect this
    /// component.
    /// </summary>
    public (List<Selectable>, List<Selectable>, NavigationDirection) GetData()
    {
        return (originSelectables, targetSelectables, direction);
    }

    /// <summary>
    /// Swaps the roles using fresh list copies and flips the direction, so the link describes the
    /// same spatial relation from the other side.
    /// </summary>
    void Reverse()
    {
        var originClone = new List<Selectable>(originSelectables);
        originSelectables = new List<Selectable>(targetSelectables);
        targetSelectables = new List<Selectable>(originClone);

        direction = direction switch
        {
            NavigationDirection.Up => NavigationDirection.Down,// directions are inverse
            NavigationDirection.Down => NavigationDirection.Up,
            NavigationDirection.Left => NavigationDirection.Right,
            NavigationDirection.Right => NavigationDirection.Left,
        };
    }

    /// <summary>
    /// Collects, as text, every link that leads to selectable: plain navigation fields,
    /// DynamicNavigationSetter targets tagged (D), and MultiDynamicNavigationSetter targets tagged
    /// (MD).
    /// </summary>
    void FindAllConnections(Selectable selectable)
    {
        var allRelations = new List<string>();
        var allSelectables = FindObjectsByType<Selectable>(FindObjectsInactive.Include, FindObjectsSortMode.None);

        foreach (var x in allSelectables.OfType<Selectable>())
        {
            var data = x.navigation;
            // Selectables whose navigation mode is None are skipped even if their fields still
            // reference the selectable.
            if (data.mode == Navigation.Mode.None)
                continue;

            if (data.selectOnDown == selectable)
                allRelations.Add("Down: " + x.gameObject.name);

            if (data.selectOnUp == selectable)
                allRelations.Add("Up: " + x.gameObject.name);

            if (data.selectOnLeft == selectable)
                allRelations.Add("Left: " + x.gameObject.name);

            if (data.selectOnRight == selectable)
                allRelations.Add("Right: " + x.gameObject.name);
        }

        foreach (var x in FindObjectsByType<DynamicNavigationSetter>(FindObjectsInactive.Include, FindObjectsSortMode.None).OfType<DynamicNavigationSetter>())
        {
            var data = x.GetData();
            // Item2 of GetData is the target list and Item3 is the direction used for the label.
            if (!data.Item2.Contains(selectable))
                continue;

            allRelations.Add(data.Item3 switch
            {
                DynamicNavigationSetter.NavigationDirection.Up => $"Up (D): {x.gameObject.name}",
                DynamicNavigationSetter.NavigationDirection.Down => $"Down (D): {x.gameObject.name}",
                DynamicNavigationSetter.NavigationDirection.Left => $"Left (D): {x.gameObject.name}",
                DynamicNavigationSetter.NavigationDirection.Right => $"Right (D): {x.gameObject.name}",
                _ => throw new NotImplementedException()
            });
        }

        foreach (var x in FindObjectsByType<MultiDynamicNavigationSetter>(FindObjectsInactive.Include, FindObjectsSortMode.None).OfType<MultiDynamicNavigationSetter>())
        {
            if (!x.targetSelectables.Contains(selectable))
                continue;

            allRelations.Add(x.direction switch
            {
                NavigationDirection.Up => $"Up (MD): {x.gameObject.name}",
                NavigationDirection.Down => $"Down (MD): {x.gameObject.name}",
                NavigationDirection.Left => $"Left (MD): {x.gameObject.name}",
                NavigationDirection.Right => $"Right (MD): {x.gameObject.name}",
                _ => throw new NotImplementedException()
            });
        }

        // Sorting alphabetically groups the lines by direction before they are printed as one log
        // message.
        print(string.Join("\n", allRelations.OrderBy(x => x)));
    }
}
