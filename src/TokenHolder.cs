/*
 * On pointer down, asks the owner's CookerController to give back the token at this holder's
 * index; nothing happens without a cooker.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TokenHolder : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private int index;
    [SerializeField] private GameObject owner;

    public void OnPointerDown(PointerEventData eventData)
    {
        CookerController cooker = owner.GetComponent<CookerController>(); 
        if (cooker)
        {
            cooker.GiveBackTokenIndex(index);
        }       
    }
}
