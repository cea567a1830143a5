/// <summary>
/// A serializable shop save state; FirstShop starts true in new data.
/// </summary>
[System.Serializable]
public class ShopSaveData
{
    public bool FirstShop;

    public ShopSaveData()
    {
        FirstShop = true;
    }
}
