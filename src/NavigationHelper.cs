using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wires horizontal and vertical navigation on any set of Selectables.
/// Either feed a single list to ConnectGrid
/// or drag columns in the inspector for multi-column auto-wiring.
/// </summary>
public class NavigationHelper : MonoBehaviour
{
    [System.Serializable]
    public class SelectableColumn
    {
        public List<Selectable> selectables = new();
    }

    public List<SelectableColumn> columns = new();

    /// <summary>
    /// Each column is wired vertically inside itself. Left and right go to the neighbouring
    /// column's item in the same row, or its last item if that column is shorter. An empty
    /// neighbouring column gives no link.
    /// </summary>
    void ApplyNavigation()
    {
        int count = 0;

        for (int col = 0; col < columns.Count; col++)
        {
            var list = columns[col].selectables;

            for (int row = 0; row < list.Count; row++)
            {
                var selectable = list[row];
                if (selectable == null) continue;

                var nav = selectable.navigation;
                // Explicit mode is needed, otherwise Unity ignores the assigned links and finds
                // neighbours automatically.
                nav.mode = Navigation.Mode.Explicit;

                // --- vertical (within column) ---
                nav.selectOnUp    = row > 0              ? list[row - 1] : null;
                nav.selectOnDown  = ColumnDownTarget(row + 1, col);

                // --- horizontal ---
                nav.selectOnLeft  = col > 0 && columns[col - 1].selectables.Count > 0 ? columns[col - 1].selectables[Mathf.Min(row, columns[col - 1].selectables.Count - 1)] : null;
                nav.selectOnRight = col < columns.Count - 1 && columns[col + 1].selectables.Count > 0 ? columns[col + 1].selectables[Mathf.Min(row, columns[col + 1].selectables.Count - 1)] : null;

                selectable.navigation = nav;
                count++;
            }
        }

        Debug.Log($"[NavigationHelper] Wired {count} selectables across {columns.Count} column(s).");
    }
    /// <summary>
    /// The list is read row by row, colCount items per row. colCount must be above zero, since it
    /// is used with % and /. Null entries are skipped, but others can still point to them.
    /// </summary>
    public static void ConnectGrid(List<Selectable> selectables, int colCount)
    {
        int total = selectables.Count;

        for (int i = 0; i < total; i++)
        {
            Selectable s = selectables[i];
            if (s == null) continue;

            Navigation nav = s.navigation;
            nav.mode = Navigation.Mode.Explicit;

            // LEFT
            nav.selectOnLeft = (i % colCount != 0) ? selectables[i - 1] : null;

            // RIGHT
            nav.selectOnRight = RightTarget(i, colCount, total, selectables);

            // UP
            nav.selectOnUp = (i - colCount >= 0) ? selectables[i - colCount] : null;

            // DOWN
            nav.selectOnDown = DownTarget(i, colCount, total, selectables);

            s.navigation = nav;
        }
    }
    static Selectable RightTarget(int i, int colCount, int total, List<Selectable> selectables)
    {
        // normal case (same row)
        if ((i + 1) % colCount == 0)
            return null;

        // If the right neighbour is missing on a short last row, it falls back to the item up and
        // to the right in the row above.
        if (i + 1 < total)
            return selectables[i + 1];

        // fallback only if missing
        int row = i / colCount;
        if (row == 0)
            return null;

        int prevRow = row - 1;
        // For example, with colCount 3 and total 5, i 4 is in row 1, so prevIndex is 0*3+1+1,
        // which is 2.
        int prevIndex = (prevRow * colCount) + (i % colCount) + 1;

        if (prevIndex >= total)
            return null;

        return selectables[prevIndex];
    }

    /// <summary>
    /// If this column has no item at nextRow, it picks the rightmost column that does.
    /// </summary>
    Selectable ColumnDownTarget(int nextRow, int currentCol)
    {
        // Try the same column below
        if (nextRow < columns[currentCol].selectables.Count)
            return columns[currentCol].selectables[nextRow];

        // Fall back: scan all columns right-to-left
        for (int c = columns.Count - 1; c >= 0; c--)
        {
            if (nextRow < columns[c].selectables.Count)
                return columns[c].selectables[nextRow];
        }

        return null;
    }

    static Selectable DownTarget(int i, int colCount, int total, List<Selectable> selectables)
    {
        // normal case
        if (i + colCount < total)
            return selectables[i + colCount];

        int row = i / colCount;

        // From a short last row there is nothing below. From a full row with an incomplete row
        // under it, it goes to the last item. For example, with colCount 3 and total 5, i 2 goes
        // down to index 4.
        if ((row + 1) * colCount >= total)
            return null;

        return selectables[total - 1];
    }
}
