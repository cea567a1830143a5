/*
 * Shows or hides a column's shift-only tooltip cells as the advanced-tooltip input changes. Cells
 * added later get the current stored state through UpdateCellsState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using static ClassicTooltips;

public class TooltipColumnController : MonoBehaviour
{
    [SerializeField] public List<TooltipCell> Cells = new List<TooltipCell>();
    /// <summary>
    /// Stored state; cells are toggled only when this changes, not on every frame.
    /// </summary>
    bool shiftActive = false;

    public void AddCell(TooltipCell _cell)
    {
        Cells.Add(_cell);
        // Every add resets all cells, so shift-only cells follow the last applied shift state.
        UpdateCellsState();
    }

    private void UpdateCellsState()
    {
        foreach (TooltipCell cell in Cells)
        {
            if (cell.Preset.OnlyVisibleWithShift)
            {
                cell.gameObject.SetActive(shiftActive);
            }
            else
            {
                // Cells that are not shift-only are always switched on here.
                cell.gameObject.SetActive(true);
            }
        }
    }

    private void Update()
    {
        // This local shadows the field. In the default mode it reads the Shift action; in
        // ClassicTooltips mode it reads AdvancedHeld. Either way, showAdvancedTooltips forces it
        // on.
        var shiftActive = false;
        if (!Enabled)
            shiftActive = InputManager.PlayerControls.ShopActions.Shift.IsPressed()
                          || TooltipManager.Instance.showAdvancedTooltips;
        else
            shiftActive = ClassicInput.AdvancedHeld || TooltipManager.Instance.showAdvancedTooltips;
        if (shiftActive && !this.shiftActive)
        {
            this.shiftActive = true;
            foreach (TooltipCell cell in Cells)
            {
                if (cell.Preset.OnlyVisibleWithShift)
                {
                    cell.gameObject.SetActive(true);
                }
            }
        }

        var shiftReleased = false;
        // In default mode, release needs a Shift release this frame while advanced tooltips are
        // off. In classic mode, release is simply "not active".
        if (!Enabled)
            shiftReleased = InputManager.PlayerControls.ShopActions.Shift.WasReleasedThisFrame()
                            && !TooltipManager.Instance.showAdvancedTooltips;
        else
            shiftReleased = !shiftActive;
        if (shiftReleased && this.shiftActive)
        {
            this.shiftActive = false;
            foreach (TooltipCell cell in Cells)
            {
                if (cell.Preset.OnlyVisibleWithShift)
                {
                    cell.gameObject.SetActive(false);
                }
            }
        }
    }
}
