/// <summary>
/// A pair of calls that show and hide the implementer's tooltip.
/// </summary>
public interface ITooltipHaver
{
    void ShowTooltip();
    void HideTooltip();
}
