/*
 * Public no-argument debug actions: they grant gold, unlock or wipe progress, and offer to restore
 * a save.
 */
using UnityEngine;
using UnityEngine.Events;

public class Cheat : MonoBehaviour
{
    public void GoldCheat() => ShopData.Instance.ChangeGold(99999, true);

    public void UnlockAll()
    {
        AchievementManager.Instance.UnlockAll();
        ZonesManager.Instance.UnlockAll();
        
        // Saves after unlocking so the unlocked state persists.
        WickedSaveManager.Instance.SaveAll();
    }

    public void LockAll() => WickedSaveManager.Instance.DebugRemoveAllSaves();
    
    public void SaveRestore()
    {
        WarningManager.SetMessage("SaveRestoreMessage");
        WarningManager.SetButtonCancel(ButtonColor.Red);
        // RestoreSave runs only if the player picks Continue in the warning dialog.
        WarningManager.SetButtonCustom(WickedSaveManager.RestoreSave, "Continue", ButtonColor.Green);
    }
}
