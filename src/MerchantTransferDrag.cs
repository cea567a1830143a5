/*
 * Forwards drops on this object to the merchant's ReceiveShopObject, so another area accepts
 * tokens under the same rules.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MerchantTransferDrag : MonoBehaviour, IDropHandler
{
    [SerializeField] private MerchantController merchantController;

    public void OnDrop(PointerEventData eventData)
    {
        merchantController.ReceiveShopObject(eventData.pointerDrag);
    }
}
