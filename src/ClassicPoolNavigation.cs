using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// Explicit pad navigation between the hero or item pool grid, the two tabs,
/// Continue and the items page's Ban All button. Rewritten every frame, so it
/// overrides navigation wired by hand; does nothing while a
/// TagButtonDynamicNavigationManager is present.
public class ClassicPoolNavigation : MonoBehaviour {
    [SerializeField]
    private HeroPool heroPool;

    [SerializeField]
    private ItemPool itemPool;

    [SerializeField]
    private GameObject heroesPanel;

    [SerializeField]
    private GameObject itemsPanel;

    [SerializeField]
    private Selectable heroesTab;

    [SerializeField]
    private Selectable itemsTab;

    [SerializeField]
    private Selectable continueButton;

    // The items page's Ban All button.
    [SerializeField]
    private Selectable banAllItems;

    // Cells per grid row.
    const int Columns = 6;

    // Rebuilt each call: pool cells come and go.
    readonly List<Selectable> grid = new();

    void LateUpdate() {
        if (TagButtonDynamicNavigationManager.Instance) return;
        var heroes = heroesPanel && heroesPanel.activeInHierarchy;
        var items = !heroes && itemsPanel && itemsPanel.activeInHierarchy;
        if (!heroes && !items) return;
        // Hero cells hold their Selectable in a child while item cells carry it on the cell
        // itself.
        grid.Clear();
        if (heroes && heroPool) foreach (var cell in heroPool.cells)
            Add(cell ? cell.GetComponentInChildren<Selectable>() : null);
        else if (items && itemPool) foreach (var cell in itemPool.cells)
            Add(cell ? cell.GetComponent<Selectable>() : null);
        var count = grid.Count;
        if (count == 0) return;
        // Up from the first row: the displayed page's tab, else the other one.
        var tab = First(heroes ? heroesTab : itemsTab, heroes ? itemsTab : heroesTab);
        var first = grid[0];
        // Integer division rounds down to the first index of the last row, e.g. 14 cells with 6
        // columns gives (13 / 6) * 6 = 12.
        var lastRow = grid[(count - 1) / Columns * Columns];
        for (var i = 0; i < count; i++) {
            if (i < Columns) Set(grid[i], up: tab);
            // Every cell with nothing below it, the whole last row and the end of a short row
            // above it, leads down.
            if (i + Columns >= count) Set(grid[i], down: First(continueButton, items ? banAllItems : null));
            else Set(grid[i], down: grid[i + Columns]);
            // Items only: left from the first column reaches Ban All.
            if (items && i % Columns == 0) Set(grid[i], left: First(banAllItems));
        }
        // The tabs lead down to the first cell; Continue leads up to the start
        // of the last row.
        Set(heroesTab, down: first);
        Set(itemsTab, down: first);
        Set(continueButton, up: lastRow);
        // Ban All leads right to Continue and nowhere else.
        if (items && banAllItems) {
            var navigation = banAllItems.navigation;
            // Set never clears links, so Ban All is written directly to clear up, down and left;
            // it is written only when something differs to avoid reassigning every frame.
            if (navigation.mode != Navigation.Mode.Explicit
                || navigation.selectOnRight != continueButton
                || navigation.selectOnLeft
                || navigation.selectOnUp
                || navigation.selectOnDown) {
                navigation.mode = Navigation.Mode.Explicit;
                navigation.selectOnRight = continueButton;
                // A typed null, since the navigation fields need a Selectable value.
                Selectable none = null;
                navigation.selectOnDown = none;
                navigation.selectOnUp = none;
                navigation.selectOnLeft = none;
                banAllItems.navigation = navigation;
            }
        }
    }

    void Add(Selectable selectable) {
        // Inactive cells are skipped.
        if (selectable && selectable.gameObject.activeInHierarchy) grid.Add(selectable);
    }

    static Selectable First(params Selectable[] candidates) {
        foreach (var candidate in candidates)
            if (candidate && candidate.isActiveAndEnabled) return candidate;
        return null;
    }

    // Writes only what is given and only when it differs.
    static void Set(Selectable selectable, Selectable up = null, Selectable down = null,
                    Selectable left = null, Selectable right = null) {
        if (!selectable) return;
        var navigation = selectable.navigation;
        var changed = false;
        // A null target leaves the existing link untouched, which is why unset directions keep
        // whatever was there before.
        if (up && navigation.selectOnUp != up) { navigation.selectOnUp = up; changed = true; }
        if (down && navigation.selectOnDown != down) { navigation.selectOnDown = down; changed = true; }
        if (left && navigation.selectOnLeft != left) { navigation.selectOnLeft = left; changed = true; }
        if (right && navigation.selectOnRight != right) { navigation.selectOnRight = right; changed = true; }
        // Explicit mode is forced so the links written above take effect instead of automatic
        // navigation; directions not given keep the neighbour automatic navigation would pick.
        if (navigation.mode != Navigation.Mode.Explicit) {
            if (!up) navigation.selectOnUp = selectable.FindSelectableOnUp();
            if (!down) navigation.selectOnDown = selectable.FindSelectableOnDown();
            if (!left) navigation.selectOnLeft = selectable.FindSelectableOnLeft();
            if (!right) navigation.selectOnRight = selectable.FindSelectableOnRight();
            navigation.mode = Navigation.Mode.Explicit;
            changed = true;
        }
        if (changed) selectable.navigation = navigation;
    }
}
