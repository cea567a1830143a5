/*
 * Holds duel run progress as static state: the turn, from 1 to MaxTurns, and the remaining lives,
 * saved per game mode through IWickedSaveable. TurnVictory and TurnDefeat move to the next turn.
 * Both reset to turn 1 with full lives once the last turn is played or the lives run out. The
 * single instance kept by Awake owns the duel variants and numbers them by position, so they can
 * be found by the server's variant index.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using UnityEngine;

public class DuelProgressManager : MonoBehaviour, IWickedSaveable
{
    public static System.Action<bool> OnGameModeChange;

    public static DuelProgressManager Instance;
    [SerializeField] private List<DuelVariantCard> duelVariants = new List<DuelVariantCard>();

    public const int MaxTurns = 10;
    public const int MaxLives = 2;

    public const float BaseHealthFactor = 1.5f;
    public const float LevelArmorFactor = 2f;

    public static int CurrentTurn = 1;
    public static int CurrentLives = MaxLives;

    /// <summary>
    /// Duel mode comes from the save manager's current mode string, not from state held here.
    /// </summary>
    public static bool IsGameModeDuel => WickedSaveManager.CurrentGameMode == "Duel";
    public static bool IsFirstTurn => CurrentTurn == 1;
    public static bool IsFinalTurn => CurrentTurn == MaxTurns;

    public enum LossTypes
    {
        Alive, Dead, DeadFinal
    }
    private void Awake()
    {
        // A second copy destroys only this component, not its GameObject.
        if (Instance)
        {
            Destroy(this);
            return;
        }

        Instance = this;

        for (int i = 0; i < duelVariants.Count; i++)
            duelVariants[i].Index = i;
    }

    /// <summary>
    /// Without fullReset the turn and lives stay as they are; only the party, bag, shop and items
    /// are set up again.
    /// </summary>
    public static void ResetRun(bool fullReset = false)
    {
        if (fullReset)
            Instance.Clear();

        PartyData.Instance.SetUp();
        BagData.Instance.SetUp(true);
        ShopData.Instance.SetUp();
        ItemManager.Instance.Clear();
    }

    /// <summary>
    /// Invokes only when the requested mode differs, and passes the current mode rather than the
    /// requested one; for example, asking for duel while outside duel mode invokes with false.
    /// </summary>
    public static void SetGameMode(bool isDuel)
    {
        if (IsGameModeDuel != isDuel)
            OnGameModeChange?.Invoke(IsGameModeDuel);
    }

    public void Clear()
    {
        CurrentTurn = 1;
        CurrentLives = MaxLives;

        RunStateManager.SetRunReset(true);
    }
    public bool TurnVictory()
    {
        // Winning the last turn ends the run, clears it and returns true; otherwise the turn
        // advances, for example from 9 to 10, and the method returns false.
        if (CurrentTurn == MaxTurns)
        {
            Clear();
            return true;
        }

        CurrentTurn++;
        return false;
    }
    public LossTypes TurnDefeat()
    {
        // A loss on the last turn ends the run whatever the remaining lives.
        if (CurrentTurn == MaxTurns)
        {
            Clear();
            return LossTypes.DeadFinal;
        }

        // With MaxLives 2, the first loss before the last turn leaves 1 life and advances the
        // turn; the second loss drops lives to 0, clears the run and returns Dead.
        CurrentLives--;

        if (CurrentLives <= 0)
        {
            Clear();
            return LossTypes.Dead;
        }

        CurrentTurn++;

        return LossTypes.Alive;
    }

    public static DuelVariantCard GetCurrentDuelVariant()
    {
        // The index comes from the server and goes through SafeIndex, so an out-of-range value
        // gets whatever that helper returns.
        return Instance.duelVariants.SafeIndex(DuelServerComs.VariantIndex);
    }

    public static DuelVariantCard GetDuelVariant(int index)
    {
        return Instance.duelVariants.SafeIndex(index);
    }


    #region Debug
    [ContextMenu("CurrentTurn")]
    private void PrintCurrentTurn()
    {
        print(CurrentTurn);
    }
    #endregion

    #region Save
    public string GetKey() => "DuelProgressManager";

    public JObject GetSavableDataGlobal()
    {
        return null;
    }

    /// <summary>
    /// Only turn and lives are saved, in the global run scope; every other scope returns null.
    /// </summary>
    public JObject GetSavableDataGlobalRun()
    {
        return new()
        {
            ["CurrentTurn"] = CurrentTurn,
            ["CurrentLives"] = CurrentLives,
        };
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        return null;
    }

    public void LegacyLoad()
    {
        return;
    }

    public void FirstLoad()
    {
        SlotLoad();
    }

    /// <summary>
    /// A missing key leaves its static value as it was in memory; FirstLoad uses this same path.
    /// </summary>
    public void SlotLoad()
    {
        JObject data = WickedSaveManager.GetGameModeData(GetKey());

        if (data.TryGetValue("CurrentTurn", out JToken turn))
            CurrentTurn = (int)turn;

        if (data.TryGetValue("CurrentLives", out JToken lives))
            CurrentLives = (int)lives;
    }
    #endregion
}
