/*
 * Flags the shop state and then writes all saves when quitting to the menu.
 */
using BRAVETOR.Levels;
using UnityEngine;
using UnityEngine.SceneManagement;

public class JustSaveButton : MonoBehaviour
{
    public static System.Action OnQuitToMenu;
    public static void StaticSave(){
        if(MapProgress.Instance.Completed){
            ShopData.Instance.CanRefreshShop = true;
        }else{
            ShopData.Instance.ShopSave = true;
        }

        // Listeners run before SaveAll, so any changes they make are included in the save.
        OnQuitToMenu?.Invoke();
        WickedSaveManager.Instance.SaveAll();
    }
    public void Save(){
        StaticSave();
    }
}
