/// <summary>
/// Gets and sets ItemData at a slot index on an object that holds items.
/// </summary>
public interface ItemOwner
{
    ItemData GetItemInIndex(int _index);
    void SetItemInIndex(ItemData itemData, int _index);
}
