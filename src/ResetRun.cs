/*
 * Resets run state across shared singletons. MainReset clears the synergies, map progress, party,
 * nodes, bag items, items, shop and DreekProgressController data, and raises the run-reset
 * achievement event. ForceResetRun first calls SetUp on the shop, bag and party, then runs
 * MainReset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using BRAVETOR.Levels;

public class ResetRun : MonoBehaviour
{

    public void ForceResetRun()
    {
        ShopData.Instance.SetUp();
        BagData.Instance.SetUp(false);
        PartyData.Instance.SetUp();
        MainReset();
    }

    public void MainReset()
    {
        AchievementManager.OnRunReset?.Invoke();
        Synergies.SynergyManager.GetInstance().Clear();
        MapProgress mapProgress = MapProgress.Instance;
        // Map progress is cleared only when an instance exists.
        if (mapProgress)
        {
            mapProgress.Clear();
        }
        
        PartyData.Instance.SetUp();
        // The nodes to pick are cleared before the possible-node list is repopulated.
        InteractionNodeData.Instance.ClearNodesToPick();
        BagData.Instance.ResetItemsToStarter();
        ItemManager.Instance.Clear();
        InteractionNodeData.Instance.PopulatePossibleNodesList();
        ShopData.Instance.SetUp();
        DreekProgressController.ResetData();
    }

    public void ResetRunButKeepInitialItems()
    {
        MainReset();
    }
}
