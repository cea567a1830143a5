/*
 * Adds nothing to TooltipCell; item cells use its behavior unchanged.
 */
using UnityEngine;

public class TooltipCellItem : TooltipCell
{
}
