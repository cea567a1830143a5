/// <summary>
/// Seven shop screen regions, from Party through MenuOptions, numbered 0 to 6.
/// </summary>
public enum ShopUIResizerType
{
    Party,
    SideTooltip,
    Shop,
    Bag,
    StartButton,
    Maw,
    MenuOptions
}
