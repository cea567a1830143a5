/*
 * On wake, clears all items and marks the progress controller uninitialized.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetPartyItemsOnFirstShop : MonoBehaviour{
   
   void Awake(){
    ItemManager.Instance.Clear();
    DreekProgressController.SetInitialized(false);
   }
}
