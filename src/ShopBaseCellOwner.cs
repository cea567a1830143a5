/*
 * Default trade: swaps the two cells' payloads, each SetData firing OnCellChanged, then plays a
 * swap sound.
 */
using UnityEngine;

public class ShopBaseCellOwner : MonoBehaviour
{
    public virtual void MakeTrade(ShopBaseCell myCell, ShopBaseCell targetCell)
    {
        var aux = targetCell.ShopData;
        var myData = myCell.ShopData;

        targetCell.SetData(myData);
        myCell.SetData(aux);
        AudioMenuOpener.Play(Data.SoundType.CLICK_SWAP);
    }
}
