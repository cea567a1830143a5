/// <summary>
/// Item pools hand out references through this, so an empty pool gives null instead of throwing.
/// </summary>
public static class ItemDataExtensions
{
    public static ItemData GetDuelSafeRef(this ItemData itemData)
    {
        return itemData ? itemData : null;
    }
}
