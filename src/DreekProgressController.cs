using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The Dreek zone contest: each act a red and a blue god are drawn, and every won fight there
/// scores a round for one of them (or a draw). Once MinRounds rounds are played the leader blesses
/// the party and the other god curses it; at the act change the result is kept as the previous
/// one and a new pair is drawn. Saved with the run.
/// </summary>
public class DreekProgressController : MonoBehaviour, IWickedSaveable
{
    public const int Draw = 0;
    public const int Red = 1;
    public const int Blue = 2;
    private const int MinRounds = 3;

    [SerializeField] private List<DreekBlessData> redBlesses = new List<DreekBlessData>();
    [SerializeField] private List<DreekBlessData> blueBlesses = new List<DreekBlessData>();

    private static DreekProgressController instance;

    public static int RedScore;
    public static int BlueScore;
    /// <summary>
    /// Result of the last round (Draw, Red or Blue); -1 once the shop has announced it.
    /// </summary>
    public static int LastWin = -1;

    private static bool initialized;
    private static int rounds;
    private static int previousWinner = -1;
    private static int redBless = -1;
    private static int blueBless = -1;
    private static int previousRedBless = -1;
    private static int previousBlueBless = -1;

    public static bool IsOverMinimum => rounds >= MinRounds;

    public static int RoundsToMin => Mathf.Max(0, MinRounds - rounds);

    /// <summary>
    /// Leader of this act and winner of the previous act (-1 when there is none); Draw on a tie.
    /// </summary>
    public static (int, int) ScoreResult => (CurrentWinner, previousWinner);

    private static int CurrentWinner => RedScore > BlueScore ? Red : BlueScore > RedScore ? Blue : Draw;

    private void Awake()
    {
        instance = this;
    }

    public static void SetInitialized(bool state)
    {
        initialized = state;
    }

    public static void ResetData()
    {
        RedScore = 0;
        BlueScore = 0;
        rounds = 0;
        LastWin = -1;
        previousWinner = -1;
        redBless = blueBless = previousRedBless = previousBlueBless = -1;
        initialized = false;
    }

    /// <summary>
    /// Starts the contest the first time the Dreek shop opens in a run.
    /// </summary>
    public static void SetUp()
    {
        if (initialized) return;

        ResetData();
        DrawGods();
        initialized = true;
    }

    /// <summary>
    /// Act change: the current result becomes the previous one and a new contest starts.
    /// </summary>
    public static void SetUpNext()
    {
        previousWinner = CurrentWinner;
        previousRedBless = redBless;
        previousBlueBless = blueBless;
        RedScore = 0;
        BlueScore = 0;
        rounds = 0;
        LastWin = -1;
        DrawGods();
        initialized = true;
    }

    public static void AddRound(int winner)
    {
        rounds++;
        LastWin = winner;
        if (winner == Red) RedScore++;
        else if (winner == Blue) BlueScore++;
    }

    /// <summary>
    /// Red current, red previous, blue current, blue previous; missing ones are null.
    /// </summary>
    public static List<DreekBlessData> GetDreekBlessDatas()
    {
        return new List<DreekBlessData>
        {
            GetBless(true, redBless),
            GetBless(true, previousRedBless),
            GetBless(false, blueBless),
            GetBless(false, previousBlueBless),
        };
    }

    private static DreekBlessData GetBless(bool red, int index)
    {
        if (!instance || index < 0) return null;

        var list = red ? instance.redBlesses : instance.blueBlesses;
        return index < list.Count ? list[index] : null;
    }

    private static void DrawGods()
    {
        redBless = instance && instance.redBlesses.Count > 0 ? Random.Range(0, instance.redBlesses.Count) : -1;
        blueBless = instance && instance.blueBlesses.Count > 0 ? Random.Range(0, instance.blueBlesses.Count) : -1;
    }

    #region IWickedSaveable
    public string GetKey()
    {
        return "DreekProgressController";
    }

    public void LegacyLoad()
    {
        FirstLoad();
    }

    public void FirstLoad()
    {
        SlotLoad();
    }

    public void SlotLoad()
    {
        ResetData();
        JObject data = WickedSaveManager.GetGameModeData(GetKey());
        if (data.TryGetValue("RedScore", out var token)) RedScore = (int)token;
        if (data.TryGetValue("BlueScore", out token)) BlueScore = (int)token;
        if (data.TryGetValue("Rounds", out token)) rounds = (int)token;
        if (data.TryGetValue("LastWin", out token)) LastWin = (int)token;
        if (data.TryGetValue("PreviousWinner", out token)) previousWinner = (int)token;
        if (data.TryGetValue("RedBless", out token)) redBless = (int)token;
        if (data.TryGetValue("BlueBless", out token)) blueBless = (int)token;
        if (data.TryGetValue("PreviousRedBless", out token)) previousRedBless = (int)token;
        if (data.TryGetValue("PreviousBlueBless", out token)) previousBlueBless = (int)token;
    }

    private JObject GenerateSaveData()
    {
        return new JObject
        {
            { "RedScore", RedScore },
            { "BlueScore", BlueScore },
            { "Rounds", rounds },
            { "LastWin", LastWin },
            { "PreviousWinner", previousWinner },
            { "RedBless", redBless },
            { "BlueBless", blueBless },
            { "PreviousRedBless", previousRedBless },
            { "PreviousBlueBless", previousBlueBless },
        };
    }

    public JObject GetSavableDataGlobal()
    {
        return null;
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
        return GenerateSaveData();
    }
    #endregion
}
