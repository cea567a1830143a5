using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// Keeps D-pad navigation off the party cells a Just King run has hidden.
///
/// An explicit navigation link that points at a hidden cell is redirected along
/// the same direction to the next cell that is not hidden. The original target
/// is remembered, so the link is worked out again from it on later frames.
[DefaultExecutionOrder(100)]
public class ClassicJustKingNavigation : MonoBehaviour
{
    [Tooltip("The party cells hidden in Just King mode (every one except the King's)")]
    [SerializeField]
    private List<Selectable> hiddenCells = new List<Selectable>();

    /// One hop usually reaches a visible cell; longer chains are guarded anyway.
    private const int MaxHops = 4;

    /// Per link: the target it originally had and the one written in its place.
    private readonly Dictionary<(Selectable owner, MoveDirection direction), (Selectable origin, Selectable written)>
        rewritten = new Dictionary<(Selectable owner, MoveDirection direction),
            (Selectable origin, Selectable written)>();

    private Selectable[] buffer = new Selectable[256];

    private static readonly MoveDirection[] Directions =
    {
        MoveDirection.Up, MoveDirection.Down, MoveDirection.Left, MoveDirection.Right
    };

    private void Start()
    {
        // Only the "JKJK" mode hides cells; anywhere else LateUpdate never runs.
        if (WickedSaveManager.CurrentGameMode != "JKJK")
        {
            enabled = false;
        }
    }

    /// After all the game's own updates, so the walk sees this frame's state.
    private void LateUpdate()
    {
        // Grows to twice the count so a few new selectables do not force a new array every frame.
        if (buffer.Length < Selectable.allSelectableCount)
        {
            buffer = new Selectable[Selectable.allSelectableCount * 2];
        }

        int count = Selectable.AllSelectablesNoAlloc(buffer);
        for (int i = 0; i < count; i++)
        {
            Selectable selectable = buffer[i];
            Navigation nav = selectable.navigation;
            // Only explicit links name a target that can be rewritten.
            if (nav.mode != Navigation.Mode.Explicit)
            {
                continue;
            }
            bool changed = false;
            foreach (MoveDirection direction in Directions)
            {
                Selectable target = Get(nav, direction);
                Selectable moveDir = Resolve(selectable, direction, target);
                // Writes navigation back only when a link really changed.
                if (moveDir != target)
                {
                    nav = Set(nav, direction, moveDir);
                    changed = true;
                }
            }
            if (changed)
            {
                selectable.navigation = nav;
            }
        }
    }

    /// Returns the target a link should have. A link this component wrote before
    /// is resolved again from its original target; any other link that does not
    /// point at a hidden cell is left as it is.
    private Selectable Resolve(Selectable owner, MoveDirection direction, Selectable current)
    {
        (Selectable, MoveDirection) key = (owner, direction);

        Selectable origin;
        if (IsHidden(current))
        {
            origin = current;
        }
        else if (rewritten.TryGetValue(key, out (Selectable origin, Selectable written) landing)
                 && landing.written == current)
        {
            // The link still holds what was written, so it is worked out again from the original.
            // Once that cell is visible again, the walk stops at once and the link goes back to
            // it.
            origin = landing.origin;
        }
        else
        {
            // Someone else set this link, so the old record no longer applies.
            rewritten.Remove(key);
            return current;
        }

        Selectable walk = origin;
        // Follows each hidden cell's own link in the same direction, at most MaxHops times.
        for (int hop = 0; hop < MaxHops && IsHidden(walk); hop++)
        {
            walk = Get(walk.navigation, direction);
        }
        // A chain that ends in nothing or is still hidden leaves the link on its original target.
        if (!walk || IsHidden(walk))
        {
            walk = origin;
        }
        rewritten[key] = (origin, walk);
        return walk;
    }

    /// A listed party cell that is not active in the hierarchy.
    private bool IsHidden(Selectable selectable)
    {
        // A cell counts only if it is both listed and inactive. Unlisted inactive cells are never
        // skipped.
        return selectable && !selectable.gameObject.activeInHierarchy && hiddenCells.Contains(selectable);
    }

    private static Selectable Get(Navigation nav, MoveDirection direction)
    {
        switch (direction)
        {
            case MoveDirection.Up: return nav.selectOnUp;
            case MoveDirection.Down: return nav.selectOnDown;
            case MoveDirection.Left: return nav.selectOnLeft;
            // Covers Right; Directions holds only the four moves.
            default: return nav.selectOnRight;
        }
    }

    private static Navigation Set(Navigation nav, MoveDirection direction, Selectable target)
    {
        switch (direction)
        {
            case MoveDirection.Up: nav.selectOnUp = target; break;
            case MoveDirection.Down: nav.selectOnDown = target; break;
            case MoveDirection.Left: nav.selectOnLeft = target; break;
            default: nav.selectOnRight = target; break;
        }
        return nav;
    }
}
