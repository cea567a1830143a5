/// <summary>
/// Shop hotkey slots. None is 0, and the four party positions come after it.
/// </summary>
public enum ShopHotkeyType
{
    None,
    Front,
    Back,
    Left,
    Right,
    Maw,
    Shopkeeper,
    Bag,
    King
}
