/// <summary>
/// Shop and party panels for heroes and items, with None last at 4.
/// </summary>
public enum ShopType
{
    ShopHero,
    ShopItem,
    PartyHero,
    PartyItem,
    None
}
