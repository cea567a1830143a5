/// <summary>
/// Constant string keys that name item lists; each value exactly matches its field name, Consumable
/// included.
/// </summary>
public static class ItemListCodes
{
    public const string Unique = "Unique";
    public const string Legendary = "Legendary";
    public const string Epic = "Epic";
    public const string Rare = "Rare";
    public const string Common = "Common";
    public const string Consumable = "Consumable";
}
