/*
 * Every frame, points one navigation direction of targetSelectable at the first active candidate.
 * It checks optionA, then optionB, then extraOptions in list order, so controller navigation
 * follows candidates as they are shown or hidden. GetData returns the target, the non-null
 * candidates in the same priority order, and the direction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DynamicNavigationSetter : MonoBehaviour
{
    public enum NavigationDirection { Up, Down, Left, Right }

    [SerializeField] private Selectable targetSelectable;
    [SerializeField] private Selectable optionA;
    [SerializeField] private Selectable optionB;
    [SerializeField] private List<Selectable> extraOptions = new();
    [SerializeField] private NavigationDirection direction = NavigationDirection.Down;

    void Update()
    {
        if (targetSelectable == null) return;

        Navigation nav = targetSelectable.navigation;
        // A target with navigation turned off is left untouched. Any other mode becomes Explicit,
        // so the assigned link is used.
        if (nav.mode == Navigation.Mode.None) return;

        nav.mode = Navigation.Mode.Explicit;

        Selectable selected = null;

        if (optionA != null && optionA.gameObject.activeInHierarchy)
            selected = optionA;
        else if (optionB != null && optionB.gameObject.activeInHierarchy)
            selected = optionB;
        else
        {
            for (int i = 0; i < extraOptions.Count; i++)
            {
                if (extraOptions[i] != null && extraOptions[i].gameObject.activeInHierarchy)
                {
                    selected = extraOptions[i];
                    break;
                }
            }
        }

        // If no candidate is active, the previous link stays in place, even if it now points at a
        // hidden object.
        if (selected == null) return;

        switch (direction)
        {
            case NavigationDirection.Up: nav.selectOnUp = selected; break;
            case NavigationDirection.Down: nav.selectOnDown = selected; break;
            case NavigationDirection.Left: nav.selectOnLeft = selected; break;
            case NavigationDirection.Right: nav.selectOnRight = selected; break;
        }

        targetSelectable.navigation = nav;
    }

    public (Selectable target, List<Selectable> options, NavigationDirection direction) GetData()
    {
        List<Selectable> allOptions = new() { optionA, optionB };
        allOptions.AddRange(extraOptions);

        // Null entries are dropped, but inactive ones are kept, unlike in Update.
        return (targetSelectable, allOptions.Where(x => x != null).ToList(), direction);
    }
}
