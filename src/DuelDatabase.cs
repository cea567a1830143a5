/*
 * Keeps the pool of recorded opponent parties used for duels, along with the player's own run
 * history. Server data passed to UpdateServerData names a bracket file for the ranked and unranked
 * brackets. When a name is new or not yet confirmed, the file is downloaded to a temp file, merged
 * by player ID and rewritten line by line through SimpleEncrypt, and then the bracket's up-to-date
 * flag is set. Opponent lookups load the matching bracket into a dictionary on first use, falling
 * back to the bundled offline data when no file exists. All state is static, and the save methods
 * persist file names, runs and server data so FirstLoad can restore them and recompute the flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public class DuelDatabase : MonoBehaviour, IWickedSaveable
{
    /// <summary>
    /// Bundled bracket data that LoadFromFile reads when no downloaded file exists; each non-empty
    /// line is parsed as one player card.
    /// </summary>
    [SerializeField] private TextAsset offlineData;

    /// <summary>
    /// Set in Awake; the static loaders read offlineData through it, and with no instance that read
    /// throws inside LoadFromFile's try, so loading returns false.
    /// </summary>
    public static DuelDatabase Instance;
    /// <summary>
    /// Together these build paths under persistentDataPath such as Data/BracketData_Ranked.king for
    /// the merged file and Data/Temp_Ranked.king for the download.
    /// </summary>
    private const string dataFilePath = "Data";
    private const string dataFileTemp = "Temp";
    private const string dataFileFinal = "BracketData";
    private const string dataFileType = ".king";

    public enum BracketType { Ranked, Unranked }

    /// <summary>
    /// These flags are true only once a bracket file matching the stored file name has been
    /// downloaded and merged. LoadFromFile refuses a bracket file on disk while its flag is false;
    /// with no file it falls back to the offline data.
    /// </summary>
    private static bool UpToDateRanked = false;
    private static bool UpToDateUnranked = false;
    /// <summary>
    /// Bracket file names last taken from server data; new server data is compared with them to
    /// decide whether to download, and they are saved globally.
    /// </summary>
    private static string bracketFileNameRanked = "";
    private static string bracketFileNameUnranked = "";
    /// <summary>
    /// Holds only the timestamp and brackets entries of the last accepted server data.
    /// </summary>
    private static JObject serverData = new JObject();

    /// <summary>
    /// Player cards keyed by PlayerID, filled by LoadFromFile; while a dictionary is empty, the
    /// next opponent request tries to load it.
    /// </summary>
    private static Dictionary<string, PlayerCard> playerDatabaseUnranked = new Dictionary<string, PlayerCard>();
    private static Dictionary<string, PlayerCard> playerDatabaseRanked = new Dictionary<string, PlayerCard>();
    
    /// <summary>
    /// Every completed run, newest at index 0.
    /// </summary>
    private static List<RunCard> storedPlayerRuns = new List<RunCard>();
    /// <summary>
    /// Completed victories only, newest at index 0; AddPlayerRun keeps its length near five.
    /// </summary>
    public static List<RunCard> storedPlayerRunsVictoriesBacklog = new List<RunCard>();
    /// <summary>
    /// The run in progress; turns are appended until CompleteRun stores it and replaces it with a
    /// fresh one.
    /// </summary>
    private static RunCard currentRun = new RunCard();
    /// <summary>
    /// Opponent recorded by SetCurrentOpponent and copied into the run by CompleteRun.
    /// </summary>
    private static string currentOpponentID = "";
    private static DuelPartyCard currentOpponentCard = null;

    private static bool encryption = false;

    #region Server Data

    private void Awake()
    {
        Instance = this;

        if (!Application.isEditor)
        {
            encryption = true;
        }
    }

    private static string GetMainDirectory() => Path.Combine(Application.persistentDataPath, dataFilePath);
    private static string GetLocalFilePath(string fileName) => Path.Combine(Application.persistentDataPath, dataFilePath, fileName);

    private static string GetFileName(BracketType type) => $"{dataFileFinal}_{type}{dataFileType}";
    private static string GetTempFileName(BracketType type) => $"{dataFileTemp}_{type}{dataFileType}";

    /// <summary>
    /// Any rank other than DuelRanks.Ranked maps to the unranked bracket; GetNextOpponent applies
    /// the same rule.
    /// </summary>
    private static BracketType GetCurrentBracketType()
    {
        if (DuelRankManager.CurrentRank != DuelRanks.Ranked)
            return BracketType.Unranked;

        return BracketType.Ranked;
    }


    /// <summary>
    /// Forwards any token as an object through an as cast.
    /// </summary>
    public static void UpdateServerData(JToken serverData) => UpdateServerData(serverData as JObject);

    /// <summary>
    /// Returns early when the == check on the two timestamp tokens holds; otherwise it replaces
    /// serverData and checks both brackets.
    /// </summary>
    public static void UpdateServerData(JObject newServerData)
    {
        //console based updated
        if (newServerData["timestamp"] == serverData["timestamp"])
            return;

        // A fresh object is built so entries from earlier data other than timestamp and brackets
        // don't carry over.
        serverData = new JObject();

        // copy the server data into our own
        string[] levels = { "timestamp", "brackets" };
        foreach (string level in levels)
        {
            serverData.Add(level, newServerData[level]);
        }

        UpdateServerData();
    }

    private static void UpdateServerData()
    {
        JObject data = (JObject)serverData["brackets"];

        if (data == null)
            return;

        // Unranked is checked before ranked, and each check may start its own download.
        CheckAndDownloadBracket(data, BracketType.Unranked);
        CheckAndDownloadBracket(data, BracketType.Ranked);
    }

    /// <summary>
    /// Decides for each bracket whether a download is needed. Example: a stored name A with its
    /// flag true and incoming name A marks the bracket up to date. Incoming name B stores B, clears
    /// the flag and starts a download, so LoadFromFile refuses the existing file until the download
    /// and merge finish.
    /// </summary>
    private static void CheckAndDownloadBracket(JObject bracketsData, BracketType type)
    {
        // The unranked bracket is read from the server key bronze.
        string key = type == BracketType.Ranked ? "ranked" : "bronze";

        if (bracketsData[key] is not { } bracketData)
            return;

        string fileName = (string)bracketData["fileName"];
        string fileLink = (string)bracketData["fileLink"];

        // These are copies of the static values; the fields themselves are updated in the branches
        // below.
        var compareData = type == BracketType.Ranked ? bracketFileNameRanked : bracketFileNameUnranked;
        var compareUpToDate = type == BracketType.Ranked ? UpToDateRanked : UpToDateUnranked;

        if (fileName != compareData || !compareUpToDate)
        {
            if (type == BracketType.Ranked)
            {
                bracketFileNameRanked = fileName;
                UpToDateRanked = false;
            }
            else
            {
                bracketFileNameUnranked = fileName;
                UpToDateUnranked = false;
            }


            // new bracket file, download it
            StartDownload(fileLink, type);
        }
        else
        {
            // flag up to date files
            if (type == BracketType.Ranked)
                UpToDateRanked = true;
            else
                UpToDateUnranked = true;
        }
    }
    /// <summary>
    /// Its caller doesn't await it. The up-to-date flag is set only after both the download and the
    /// merge return, and it stays false when the request fails.
    /// </summary>
    private static async void StartDownload(string downloadLink, BracketType type)
    {
        // download
        if (!await DownloadFileFromS3(downloadLink, type))
            return;

        // post process
        ProcessPrepFile(type);

        // flag up to date files
        if (type == BracketType.Ranked)
            UpToDateRanked = true;
        else
            UpToDateUnranked = true;
    }

    /// <summary>
    /// Downloads the file at the given link to the local temp file of the bracket asynchronously using UnityWebRequest.
    /// </summary>
    private static async Task<bool> DownloadFileFromS3(string downloadLink, BracketType type)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(downloadLink))
        {
            // DownloadHandlerFile writes the response to the bracket's temp file, which
            // ProcessPrepFile then reads.
            www.downloadHandler = new DownloadHandlerFile(GetLocalFilePath(GetTempFileName(type)));

            // Suspends until the transfer ends; success is checked only after that.
            await www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"Error downloading {type} file: " + www.error);
            }

            return www.result == UnityWebRequest.Result.Success;
        }
    }

    /// <summary>
    /// Merge the player entries of the downloaded temp file into the encrypted bracket file.
    /// </summary>
    private static void ProcessPrepFile(BracketType type)
    {
        string filePath = GetLocalFilePath(GetFileName(type));
        string filePathTemp = GetLocalFilePath(GetTempFileName(type));

        // With no temp file, the existing merged file is left untouched.
        if (!File.Exists(filePathTemp))
            return;

        Dictionary<string, PlayerCard> tempPlayerData = new Dictionary<string, PlayerCard>();

        // The temp file holds one JSON player card per line. Cards without runs are skipped, and a
        // card whose PlayerID was already seen is merged into the first card with that ID through
        // Merge.
        foreach (var line in File.ReadLines(filePathTemp))
        {
            PlayerCard card = JsonConvert.DeserializeObject<PlayerCard>(line);

            //We don't need them, right?
            if (card.Runs.IsEmpty())
                continue;

            if (tempPlayerData.TryGetValue(card.PlayerID, out PlayerCard otherCard))
            {
                otherCard.Merge(card);
            }
            else
            {
                tempPlayerData.Add(card.PlayerID, card);
            }
        }

        using StreamWriter outputFile = new StreamWriter(filePath);
        // The merged file is overwritten. Each card is written as camel-case JSON on a single line
        // and passed through SimpleEncrypt.Encrypt, so LoadFromFile can read it back one line at a
        // time.
        var encrypt = new SimpleEncrypt();
        foreach (var player in tempPlayerData.Values)
        {
            var json = JsonConvert.SerializeObject(player, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture,
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            });

            outputFile.WriteLine(encrypt.Encrypt(json));
        }

        // Temp file delete
        File.Delete(filePathTemp);
    }

    /// <summary>
    /// Fills one bracket dictionary and returns whether that worked. Any exception is logged and
    /// gives false, leaving the previous dictionary in place.
    /// </summary>
    private static bool LoadFromFile(BracketType typeToLoad)
    {
        print($"LoadFromFile(BracketType {typeToLoad})");
        try
        {
            PrepareDirectories();

            var fileName = GetLocalFilePath(GetFileName(typeToLoad));

            // This returns false when a file exists but the bracket has not been confirmed as
            // up to date.
            if (typeToLoad == BracketType.Ranked && !UpToDateRanked && File.Exists(fileName))
                return false;

            if (typeToLoad == BracketType.Unranked && !UpToDateUnranked && File.Exists(fileName))
                return false;

            // A downloaded file takes precedence over offlineData; with neither, loading fails.
            IEnumerable<string> lines;
            if (File.Exists(fileName))
            {
                lines = File.ReadLines(fileName);
            }
            else if (Instance.offlineData)
            {
                // Splitting on both \r and \n and dropping empty entries gives one entry per card
                // for both CRLF and LF line endings.
                lines = Instance.offlineData.text.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                return false;
            }

            Dictionary<string, PlayerCard> playerList = new Dictionary<string, PlayerCard>();
            var decrypter = new SimpleEncrypt();
            foreach (var line in lines)
            {
                PlayerCard card;

                // Each line is first tried as encrypted. If decrypting or parsing throws, the raw
                // line is parsed as plain JSON, so both forms can be read. A line that fails both
                // ways throws out to the outer catch.
                try
                {
                    card = JsonConvert.DeserializeObject<PlayerCard>(decrypter.Decrypt(line));
                }
                catch (Exception)
                {
                    card = JsonConvert.DeserializeObject<PlayerCard>(line);
                }

                // Duplicate PlayerIDs are merged the same way as in ProcessPrepFile.
                if (playerList.TryGetValue(card.PlayerID, out PlayerCard otherCard))
                {
                    otherCard.Merge(card);
                }
                else
                {
                    playerList.Add(card.PlayerID, card);
                }
            }

            // The new dictionary replaces the old one only after every line has parsed.
            if (typeToLoad == BracketType.Ranked)
            {
                playerDatabaseRanked = playerList;
            }
            else
            {
                playerDatabaseUnranked = playerList;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error on duel database load: " + e.Message);
            return false;
        }

        if (typeToLoad == BracketType.Ranked)
            print($"playerDatabaseRanked.Count: {playerDatabaseRanked.Count}");
        else
            print($"playerDatabaseUnranked.Count: {playerDatabaseUnranked.Count}");
        return true;
    }

    private static void PrepareDirectories()
    {
        DirectoryInfo dataDir = new DirectoryInfo(GetMainDirectory());

        // Create folder if not exists
        if (!dataDir.Exists)
        {
            dataDir.Create();
        }
    }

    #endregion Server Data

    #region Get Opponent

    /// <summary>
    /// Returns the card of a random dictionary entry; throws when the dictionary is empty and
    /// loading fails.
    /// </summary>
    public static PlayerCard GetUnrankedOpponent()
    {
        // Loading is tried only while the dictionary is empty, so a bracket downloaded later is
        // not read into a dictionary that is already filled.
        if (playerDatabaseUnranked.IsEmpty() && !LoadFromFile(BracketType.Unranked))
        {
            Debug.LogError("ERROR LOADING UNRANKED DATA");
            throw new Exception("ERROR LOADING UNRANKED DATA");
        }
        print("GetUnrankedOpponent()");
        return playerDatabaseUnranked.Random().Value;
    }

    /// <summary>
    /// Asks DuelLeaderboardManager for a nearby enemy among the ranked player IDs. Falls back to an
    /// unranked opponent when it returns null or an ID that is missing from the ranked dictionary.
    /// </summary>
    private static PlayerCard GetRankedOpponent()
    {
        if (playerDatabaseRanked.IsEmpty() && !LoadFromFile(BracketType.Ranked))
        {
            Debug.LogError("ERROR LOADING RANKED DATA");
            throw new Exception("ERROR LOADING RANKED DATA");
        }

        var enemyLeaderboardData = DuelLeaderboardManager.GetRandomNearEnemy(playerDatabaseRanked.Keys.ToList());

        if (enemyLeaderboardData == null)
        {
            return GetUnrankedOpponent();
        }
        print($"GetRankedOpponent(string {enemyLeaderboardData.ID})");
        if (playerDatabaseRanked.TryGetValue(enemyLeaderboardData.ID, out var result))
        {
            return result;
        }
        else
        {
            print($"FAILED TO GetRankedOpponent(string {enemyLeaderboardData.ID})");
            return GetUnrankedOpponent();
        }
    }

    public static PlayerCard GetNextOpponent()
    {
        if (DuelRankManager.CurrentRank != DuelRanks.Ranked)
            return GetUnrankedOpponent();

        return GetRankedOpponent();
    }

    #endregion Get Opponent

    #region Player Runs

    /// <summary>
    /// Clears only the full run list; the victory backlog and the current run are kept.
    /// </summary>
    public static void ClearPlayerRuns()
    {
        storedPlayerRuns.Clear();
    }

    /// <summary>
    /// Both getters return the live lists, so changes made by callers alter the stored state.
    /// </summary>
    public static List<RunCard>GetPlayerRuns() => storedPlayerRuns;
    public static List<RunCard>GetPlayerVictoryRuns() => storedPlayerRunsVictoriesBacklog;

    /// <summary>
    /// Each completed run is inserted at index 0. A victory is also put at the front of the
    /// backlog, and once the backlog holds more than five entries, SetLength(5) is called on it.
    /// The same RunCard object then sits in both lists.
    /// </summary>
    private static void AddPlayerRun(RunCard runCard)
    {
        storedPlayerRuns.Insert(0, runCard);

        if (!runCard.Victory)
            return;

        storedPlayerRunsVictoriesBacklog.Insert(0, runCard);
        if (storedPlayerRunsVictoriesBacklog.Count > 5)
        {
            storedPlayerRunsVictoriesBacklog.SetLength(5);
        }
    }
    
    public static RunCard GetPlayerCurrentRun() => currentRun;
    /// <summary>
    /// Appends to the live current run; nothing is stored until CompleteRun.
    /// </summary>
    public static void AddPartyToCurrentRun(DuelPartyCard partyCard) => currentRun.Turns.Add(partyCard);
    /// <summary>
    /// Call this before CompleteRun, which copies these values into the run. They are not cleared
    /// afterwards, so a later run with no new call reuses them.
    /// </summary>
    public static void SetCurrentOpponent(string enemyID, DuelPartyCard turn)
    {
        currentOpponentID = enemyID;
        currentOpponentCard = turn;
    }

    /// <summary>
    /// Stamps the current run with the result, the current rank and the opponent, stores it through
    /// AddPlayerRun, and starts a fresh run. The stored object stays intact because ClearCurrentRun
    /// replaces the reference rather than changing the object.
    /// </summary>
    public static void CompleteRun(bool result)
    {
        currentRun.Victory = result;
        currentRun.Bracket = DuelRankManager.CurrentRank;
        currentRun.EnemyID = currentOpponentID;
        currentRun.EnemyParty = currentOpponentCard;

        print($"Run Complete:\n\n{currentRun}");
        AddPlayerRun(currentRun);
        ClearCurrentRun();
    }

    public static void ClearCurrentRun()
    {
        // The new run takes the rank in effect now; CompleteRun sets Bracket again when the run
        // ends.
        currentRun = new RunCard() { Bracket = DuelRankManager.CurrentRank };
    }

    #region Debug

    public void PrintRuns()
    {
        print("currentRun: " + currentRun.Turns.Count);
        foreach (var t in currentRun.Turns)
        {
            print(t);
        }

        print("storedPlayerRuns: " + storedPlayerRuns.Count);
        for (int index = 0; index < storedPlayerRuns.Count; index++)
        {
            var runCard = storedPlayerRuns[index];
            print($"run {index}: {runCard.Turns.Count} turns");
            foreach (var t in runCard.Turns)
            {
                print(t);
            }
        }
    }

    #endregion Debug

    #endregion Player Runs

    #region Save Support

    /// <summary>
    /// FirstLoad reads the global save data under this key.
    /// </summary>
    public string GetKey()
    {
        return "DuelDatabase";
    }

    public void LegacyLoad()
    {
        // do nothing
    }

    /// <summary>
    /// Restores each saved entry that is present and leaves the static default for any that is
    /// missing. The keys come from nameof, so renaming one of these fields changes its key, and
    /// older saves then no longer restore it.
    /// </summary>
    public void FirstLoad()
    {

        var result = WickedSaveManager.GetGlobalData(GetKey());

        if (result.TryGetValue(nameof(bracketFileNameRanked), out JToken property))
        {
            bracketFileNameRanked = (string)property;
        }

        if (result.TryGetValue(nameof(bracketFileNameUnranked), out property))
        {
            bracketFileNameUnranked = (string)property;
        }

        if (result.TryGetValue(nameof(storedPlayerRuns), out property))
        {
            storedPlayerRuns = property.ToObject<List<RunCard>>();
        }

        if (result.TryGetValue(nameof(storedPlayerRunsVictoriesBacklog), out property))
        {
            storedPlayerRunsVictoriesBacklog = property.ToObject<List<RunCard>>();
        }

        if (result.TryGetValue(nameof(currentRun), out property))
        {
            currentRun = property.ToObject<RunCard>();
        }

        // server data
        if (result.TryGetValue(nameof(serverData), out property))
        {
            serverData = (JObject)property;
        }

        // The up-to-date flags are not saved. They are recomputed here as true only when a bracket
        // has a stored non-empty file name and its merged file exists on disk.
        UpToDateRanked = !string.IsNullOrEmpty(bracketFileNameRanked) && File.Exists(GetLocalFilePath(GetFileName(BracketType.Ranked)));
        UpToDateUnranked = !string.IsNullOrEmpty(bracketFileNameUnranked) && File.Exists(GetLocalFilePath(GetFileName(BracketType.Unranked)));
    }


    public void SlotLoad()
    {
        // do nothing
    }

    /// <summary>
    /// Writes the same nameof keys that FirstLoad reads; the up-to-date flags and the player
    /// dictionaries are not included.
    /// </summary>
    public JObject GetSavableDataGlobal()
    {
        var dataToSave = new JObject();

        dataToSave.Add(nameof(bracketFileNameRanked), bracketFileNameRanked);
        dataToSave.Add(nameof(bracketFileNameUnranked), bracketFileNameUnranked);
        dataToSave.Add(nameof(storedPlayerRuns), JArray.FromObject(storedPlayerRuns));
        dataToSave.Add(nameof(storedPlayerRunsVictoriesBacklog), JArray.FromObject(storedPlayerRunsVictoriesBacklog));
        dataToSave.Add(nameof(currentRun), JObject.FromObject(currentRun));

        dataToSave.Add(nameof(serverData), serverData);

        return dataToSave;
    }

    /// <summary>
    /// Nothing is saved per run or per slot; these three methods return null.
    /// </summary>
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

    #endregion Save Support
}
