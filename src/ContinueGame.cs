/*
 * Resets all run data for a new game through a static method and stores the scene's continue
 * button statically.
 */
using BRAVETOR.Levels;
using Synergies;
using UnityEngine;
using UnityEngine.UI;


public class ContinueGame : MonoBehaviour
{
    public static Button ContinueButton;
    void Awake()
    {
        // Keeps any earlier static button when this object has no Button.
        if(GetComponent<Button>()){
            ContinueButton = GetComponent<Button>();
        }
    }

    public void SetRunReset()
    {
        RunStateManager.SetRunReset(false);
    }

    public void NewGame()
    {
        NewGameStatic();
    }

    public static void NewGameStatic()
    {
        PartyData.Instance.SetUp();
        InteractionNodeData.Instance.ClearNodesToPick();
        // The bag setup is told whether the first zone has been beaten.
        BagData.Instance.SetUp(ZonesManager.Instance.ZonesData[0].Status == ZoneStates.Beaten);
        ShopData.Instance.SetUp();
        // MapProgress is null-checked here, unlike the other singletons.
        MapProgress.Instance?.Clear();
        SynergyManager.Instance.Clear();
        DreekProgressController.ResetData();
    }

}
