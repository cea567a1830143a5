/*
 * Holds the static RunReset flag and a per-mode progress JSON, and saves both through
 * IWickedSaveable. Run saves store only RunReset. The global save first writes the current mode's
 * progress into GameModeData: Duel stores its turn, and any other mode stores zone, layer and
 * loop. FirstLoad replaces GameModeData from global data and then calls SlotLoad, which reads
 * RunReset from game mode data.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class RunStateManager : MonoBehaviour, IWickedSaveable
{
    /// <summary>
    /// When true, ChangeGameMode starts a fresh run instead of resuming.
    /// </summary>
    public static bool RunReset = true;
    public static JObject GameModeData = new JObject();

    public static void SetRunReset(bool state)
    {
        RunReset = state;
    }

    #region IWickedSaveable
    public string GetKey()
    {
        return "RunStateManager";
    }

    private JObject GenerateSaveData()
    {
        return new JObject(){
            {"RunReset", RunReset},
        };
    }

    public JObject GetSavableDataGlobalRun()
    {
        return GenerateSaveData();
    }

    public JObject GetSavableDataLocalRun()
    {
        return GenerateSaveData();
    }

    public JObject GetSavableDataGlobal()
    {
        // Only the current mode's entry is refreshed. Other modes keep what was loaded.
        GameModeData[WickedSaveManager.CurrentGameMode] = WickedSaveManager.CurrentGameMode == "Duel" ? DuelGenerateSavable() : CampaignGenerateSavable();

        return new JObject(){
            {"GameModeData", GameModeData}
        };
    }

    private JObject DuelGenerateSavable()
    {
        return new JObject(){
           {"Layer", DuelProgressManager.CurrentTurn}
        };
    }
    private JObject CampaignGenerateSavable()
    {
        // Falls back to zone 1 when there is no manager or no current zone.
        int zone = ZonesManager.Instance?.CurrentZone ? 
        (int)(ZonesManager.Instance?.CurrentZone.zoneId) : 1;
        // Layer is stored one above MapGlobalInfo's value, so layer 0 saves as 1. This matches the
        // 1-based display in ChangeGameMode.
        return new JObject(){
         {"Zone", zone},
         {"Layer", MapGlobalInfo.GetCurrentLayer() + 1},
         {"Loop", MapGlobalInfo.currentLoop }
        };
    }


    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public void LegacyLoad()
    {
        FirstLoad();
    }

    public void FirstLoad()
    {
        var thisData = WickedSaveManager.GetGlobalData(GetKey());
        // Cleared first, so a save without the key leaves an empty object rather than earlier
        // data.
        GameModeData = new JObject();
        if (thisData.TryGetValue("GameModeData", out var tok))
        {
            GameModeData = (JObject)tok;
        }

        SlotLoad();
    }

    public void SlotLoad()
    {
        RunReset = true;// default/ fallback
        if (WickedSaveManager.GetGameModeData(GetKey()).TryGetValue("RunReset", out var token))
        {
            RunReset = (bool)token;
        }
    }
    #endregion
}
