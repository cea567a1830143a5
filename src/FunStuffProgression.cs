/*
 * Keeps static counters keyed by FunStuffCounterTypes, a Just King victory flag and two JSON bags,
 * saved through the IWickedSaveable hooks. Only the global hook returns data: the flag, the
 * counters and GlobalGameModeData. The run and local hooks return null. FirstLoad reads those
 * fields back and unlocks a king skin when the flag is set. It then calls SlotLoad, which reads
 * GameModeData from slot data.
 */
using System.Collections.Generic;
using BRAVETOR.Levels;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FunStuffProgression : MonoBehaviour, IWickedSaveable
{
    public static bool JustKingRunVictory = false;
    public static JObject GameModeData = new JObject();
    public static JObject GlobalGameModeData = new JObject();
    /// <summary>
    /// A missing key reads as zero. The whole dictionary is replaced when saved counters load.
    /// </summary>
    static Dictionary<FunStuffCounterTypes, int> counterData = new Dictionary<FunStuffCounterTypes, int>();


    /// <returns> Resulting count. </returns> 
    public static int IncrementCounter(FunStuffCounterTypes type)
    {
        // The first call for a type stores 1. Later calls add one, e.g. a stored 4 becomes 5 and 5
        // is returned.
        if (counterData.TryGetValue(type, out var count))
        {
            counterData[type] = ++counterData[type];
        }
        else
        {
            counterData[type] = 1;
        }

        return counterData[type];
    }

    /// <summary>
    /// Keeps the larger of the stored value and the new one. With nothing stored, the new value is
    /// kept as given, even zero or negative. Example: with 7 stored, passing 5 leaves 7 and passing
    /// 9 stores 9.
    /// </summary>
    public static void ReplaceIfBigger(FunStuffCounterTypes type, int value)
    {
        if (counterData.TryGetValue(type, out var count))
        {
            if (value > count)
            {
                counterData[type] = value;
            }
        }
        else
        {
            counterData[type] = value;
        }
    }

    public static int GetCounter(FunStuffCounterTypes type)
    {
        if(counterData.TryGetValue(type, out var count)){
            return count;
        }else{
            return 0;
        }
    }

    #region IWickedSaveable

    public string GetKey()
    {
        return "FunStuff";
    }

    public JObject GetSavableDataGlobal()
    {
        // GlobalGameModeData is written here and read back on load.
        return new JObject(){
            {"JustKingRunVictory", JustKingRunVictory},
            {"counterData", JObject.FromObject(counterData)},
            {"GlobalGameModeData", GlobalGameModeData}
        };
    }

    public JObject GetSavableDataGlobalRun()
    {
        return null;
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        return null;
    }

    /// <summary>
    /// Old-format saves load exactly like current ones.
    /// </summary>
    public void LegacyLoad()
    {
        FirstLoad();
    }

    public void FirstLoad()
    {
        JObject funStuffData = WickedSaveManager.GetGlobalData(GetKey());
        // Each field is optional, and a missing one keeps the current in-memory value.
        if(funStuffData.TryGetValue("JustKingRunVictory", out var tok)){
            JustKingRunVictory = (bool)tok;
        }
        // The skin unlock runs on every load while the flag is set.
        if(JustKingRunVictory){
            SkinManager.UnlockSkin(SkinManager.GetHeroSkin("king", 2));
        }

        if(funStuffData.TryGetValue("counterData", out tok))
        {
            counterData = tok.ToObject<Dictionary<FunStuffCounterTypes, int>>();
        }

        if(funStuffData.TryGetValue("GlobalGameModeData", out tok)){
            GlobalGameModeData = (JObject)tok;
        }

        // Slot data is read last, after all global fields.
        SlotLoad();
    }

    public void SlotLoad()
    {
        JObject save = WickedSaveManager.GetSlotData(GetKey());
        if(save.TryGetValue("GameModeData", out var tok)){
            GameModeData = (JObject)tok;
        }
    }
    #endregion
}
