/*
 * Keeps the game's single connection to the duel server. After the save system finishes loading,
 * it fetches public server data, logs in when there are stored runs to upload or the player is
 * ranked, and then fetches ranked data. Login sets an integer auth token that later ranked calls
 * send, and that token expires locally after 50 minutes. Connection state, season, arena, trophies
 * and the blocked-player list are static, so other systems read them without the instance. Token,
 * terms flag and trophies go through the global save data, and Steam persona callbacks fill a
 * ready list used to wait for player names and avatars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Steamworks;

/// <summary>
/// Implements IWickedSaveable, so it saves and restores its token, season data and blocked list
/// through the global save slot.
/// </summary>
public class DuelServerComs : MonoBehaviour, IWickedSaveable {
    /// <summary>
    /// Filled from the optional "playGamesID" field of a successful login response and persisted in
    /// the global save.
    /// </summary>
    public static string GoogleIDBypass = "";
    public static int CurrentArena = 0;
    /// <summary>
    /// Player IDs this client has reported; ReportEnemyName adds to it before sending, so each ID
    /// is reported at most once, even across sessions, because the list is saved.
    /// </summary>
    public static List<string> BlockedPlayers = new();
    public static int TrophyGold = 0;
    public static int TrophySilver = 0;
    public static int TrophyBronze = 0;
    public static int VariantIndex = 0;

    //VARS
    [SerializeField] bool DEBUG_MODE = false;
    [HideInInspector] public bool PrepareRoundSuccess;
    /// <summary>
    /// Starts as ThirdPartyDisconnected; FirstLoad moves it to ServerDisconnected, and the
    /// connection coroutines move it to Connected or Offline.
    /// </summary>
    private static ConnectionState currentState = ConnectionState.ThirdPartyDisconnected;
    public static Action<ConnectionState> OnComsStateChange;
    /// <summary>
    /// Offline counts as playable as well as Connected, so the game stays usable when Steam or the
    /// server cannot be reached.
    /// </summary>
    public static bool CanPlay => currentState == ConnectionState.Connected || currentState == ConnectionState.Offline;
    /// <summary>
    /// Gates every login path: LoginConnection waits on it, and Login opens the terms form while it
    /// is false.
    /// </summary>
    public static bool TermSigned;
    public static Action<bool> OnTermSigned;
    public static int RankingPointsServer = 0;
    public static int CurrentSeason = 0;
    public static Action<int> OnPointsUpdate;
    // METHODS (LOG)
    private static string _SRV = "[SRV]";
    private static void LogCall(string endpoint)                                                                                 => Debug.Log(_SRV + " --> CALL " + endpoint);
    /// <summary>
    /// TrimEnd removes the trailing space left when detail is empty, e.g. LogApproved("Login") logs
    /// "[SRV] &lt;-- Login SERVER APPROVED".
    /// </summary>
    private static void LogApproved(string endpoint, string detail = "")                                                         => Debug.Log((_SRV + " <-- " + endpoint + " SERVER APPROVED " + detail).TrimEnd());
    private static void LogRejected(string endpoint, object statusCode, object error)                                            => Debug.LogError(_SRV + " <-- " + endpoint + " SERVER REJECTED" + " status=" + statusCode + " error=" + error);
    private static void LogFailed(string endpoint, string reason)                                                                => Debug.LogError(_SRV + " <-- " + endpoint + " REQUEST FAILED " + reason);
    /// <summary>
    /// Third-party login ticket loaded by Login; the empty string means none is held.
    /// </summary>
    private string serverThirdPartyTicket = "";
    /// <summary>
    /// Integer auth token returned by a successful login; -1 means no token (set by ClearToken).
    /// </summary>
    private int serverToken;
    /// <summary>
    /// UTC stamp set by RefreshToken when the token was received; DateTime.MinValue forces a
    /// refresh.
    /// </summary>
    private DateTime tokenTime;
    /// <summary>
    /// True when there is no token, no ticket, or the token is older than 50 minutes; e.g. a token
    /// stamped 51 minutes ago makes this true and the next RankedEnter logs in first.
    /// </summary>
    private bool needsTokenRefresh => serverToken == -1 || serverThirdPartyTicket == "" || (DateTime.UtcNow - tokenTime).TotalMinutes > 50;
    /// <summary>
    /// Set once the first connection attempt ends in any way, so FirstConnection does not repeat
    /// the whole sequence.
    /// </summary>
    private bool firstConnection = false;
    protected Callback<PersonaStateChange_t> personaStateChangeCallback;
    /// <summary>
    /// Steam IDs whose persona data has arrived; FetchPlayerData waits on this list and the persona
    /// callback fills it.
    /// </summary>
    List<ulong> steamDataReadyPlayers = new();

    //STATES
    public enum ConnectionState {
        /// <summary>
        /// ThirdPartyDisconnected is the value before any save is loaded; Offline is used when
        /// Steam is not connected or login times out.
        /// </summary>
        ThirdPartyDisconnected,
        ServerDisconnected,
        Connected,
        Offline
    }

    //PRIVATE METHODS (DEBUG)
    void SetDEBUG() {
        if (!Application.isEditor || !Application.isPlaying) {
            Debug.LogWarning("CAN ONLY ACTIVATE WHILE PLAYING");
            return;
        }
        DEBUG_MODE = true;
        Debug.LogWarning("DuelServerComs IS IN DEBUG MODE");
    }
    
    /// <summary>
    /// Records every Steam ID for which a persona change arrives, without duplicates; entries are
    /// never removed.
    /// </summary>
    void OnPersonaStateChangeHandler(PersonaStateChange_t PersonaStateChange) {
        if (!steamDataReadyPlayers.Contains(PersonaStateChange.m_ulSteamID)) {
            steamDataReadyPlayers.Add(PersonaStateChange.m_ulSteamID);
        }
    }
    
    //STATIC INSTANCE
    public static DuelServerComs Instance;
    
    /// <summary>
    /// Keeps the first instance as the singleton; a later duplicate destroys only this component,
    /// not its GameObject.
    /// </summary>
    void Awake() {
        if (Instance) {
            Destroy(this);
            return;
        }
        Instance = this;
    }
    
    
    //EVENTS
    void OnEnable()
    {
        // Starting the connection only after the save has loaded means TermSigned, the token and
        // the stored runs are already restored.
        WickedSaveManager.OnLoadEnd += OnLoadEnd;
    }

    void OnDisable()
    {
        WickedSaveManager.OnLoadEnd -= OnLoadEnd;
    }

    void OnLoadEnd()
    {
        StartCoroutine(FirstConnection());
    }

    //PUBLIC ACTIONS
    public IEnumerator FirstConnection()
    {
        // Without a Steam connection the client goes Offline and marks the first connection done,
        // so a later call returns immediately.
        if (!ConnectionManager.Connected)
        {
            WarningManager.SetMessage("DuelWarningDisconnectedSteam");
            WarningManager.SetButtonContinue();
            currentState = ConnectionState.Offline;
            firstConnection = true;
            yield break;
        }

        if (firstConnection)
            yield break;
        
        // Each step waits for the previous one, so season and variant data are known before login
        // and the leaderboard fetch comes last.
        yield return FetchPublicData();
        yield return LoginConnection();
        yield return FetchRankedData();
    }
    
    /// <summary>
    /// Waits for the terms to be signed, then logs in only if there is something the server must
    /// see; otherwise it just reports Connected. A login attempt gets about 15 seconds before this
    /// falls back to Offline.
    /// </summary>
    public IEnumerator LoginConnection()
    {

        // Stored runs are uploaded inside the login request body by GenerateSendJSON, which is why
        // their presence forces a login.
        bool hasRunsToUpload = !DuelDatabase.GetPlayerRuns().IsEmpty();
        bool isRanked = DuelRankManager.CurrentRank == DuelRanks.Ranked;
        bool termsUpdated = false;
        
        // Polls once per frame, so this coroutine does not finish until the player has signed the
        // terms.
        while (!TermSigned)
            yield return null;
        
        // termsUpdated is fixed at false here, so only stored runs or the ranked bracket decide
        // whether a login happens.
        if (!hasRunsToUpload && !termsUpdated && !isRanked)
        {
            currentState = ConnectionState.Connected;
            firstConnection = true;
            yield break;
        }
        
        // Login clears ServerDisconnected when it finishes, which is what the wait loop below
        // watches for.
        currentState = ConnectionState.ServerDisconnected;

        Coroutine loginCoroutine = StartCoroutine(Login());

        // The timer counts real frame time, so 15 seconds at 60 fps is about 900 frames of
        // waiting.
        float timer = 15f;
        while (timer > 0f && currentState == ConnectionState.ServerDisconnected) {
            yield return null;
            timer -= Time.deltaTime;
        }

        // Any change away from ServerDisconnected before the time runs out ends here as Connected.
        if (timer <= 0f) {
            StopCoroutine(loginCoroutine);
            currentState = ConnectionState.Offline;
        } else
            currentState = ConnectionState.Connected;

        firstConnection = true;
    }

    /// <summary>
    /// Posts {"info":0} to ServerData and applies the season, arena and variant values, then checks
    /// the app version against the minimum mobile patch.
    /// </summary>
    IEnumerator FetchPublicData() {
        string uri = uriBase + "ServerData";

        var jobj = new JObject() { { "info", 0 } };
        JsonSerializerSettings settings = new() {
            Culture = CultureInfo.InvariantCulture,
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };
        string rankedData = JsonConvert.SerializeObject(jobj, Formatting.None, settings);
        using UnityWebRequest data = UnityWebRequest.Post(uri, rankedData, "application/json");
        yield return data.SendWebRequest();
        if (data.result != UnityWebRequest.Result.Success) {
            LogFailed(uriServerData, data.result + ": " + data.error);
            yield break;
        }
        JObject obj = JObject.Parse(data.downloadHandler.text);
        DuelRankManager.UpdateServerData(obj);
        DuelDatabase.UpdateServerData(obj);
        // These explicit casts expect the keys to be present in the response.
        CurrentSeason = (int)obj["season"];
        CurrentArena = (int)obj["arena"];
        VariantIndex = (int)obj["variant"];
        string mobileMin = (string)obj["patchMobile"];

        bool mobileMinHard = (bool)obj["patchMobileHard"];

        // A hard minimum shows a lethal button and removes the back button; a soft one lets the
        // player continue.
        if (IsOutdated(Application.version, mobileMin)) {
            WarningManager.SetMessage("WarningUpdateAvailable");
            if (mobileMinHard) {
                WarningManager.SetButtonLethal();
                WarningManager.RemoveBackButton();
            } else {
                WarningManager.SetButtonContinue();
            }
        }
    }
    
    public void FetchRankedDataExternal()
    {
        StartCoroutine(FetchRankedData());
    }
    
    /// <summary>
    /// Same ServerData endpoint, but {"info":1} asks for ranked data, which goes straight to the
    /// leaderboard manager.
    /// </summary>
    IEnumerator FetchRankedData() {
        string uri = uriBase + "ServerData"; //REUSED ENDPOINT

        var jobj = new JObject() { { "info", 1 } };
        JsonSerializerSettings settings = new() {
            Culture = CultureInfo.InvariantCulture,
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };
        string rankedData = JsonConvert.SerializeObject(jobj, Formatting.None, settings);
        using UnityWebRequest data = UnityWebRequest.Post(uri, rankedData, "application/json");
        yield return data.SendWebRequest();
        if (data.result != UnityWebRequest.Result.Success) {
            LogFailed(uriServerData, data.result + ": " + data.error);
            yield break;
        }
        JObject ranked = JObject.Parse(data.downloadHandler.text);
        DuelLeaderboardManager.UpdateServerData(ranked);
    }

    /// <summary>
    /// Compares major, minor and patch in order, then the suffix by ordinal order. For example,
    /// "1.2.3" against "1.2.4" is outdated, and "1.2.3" (suffix "a") against "1.2.3-b" is outdated
    /// because "a" sorts before "b".
    /// </summary>
    bool IsOutdated(string gameVersion, string serverVersion)
    {
        var game = ParseVersion(gameVersion);
        var server = ParseVersion(serverVersion);

        // Compare major/minor/patch
        if (game.major < server.major) return true;
        if (game.major > server.major) return false;

        if (game.minor < server.minor) return true;
        if (game.minor > server.minor) return false;

        if (game.patch < server.patch) return true;
        if (game.patch > server.patch) return false;

        // Compare suffix

        return String.Compare(game.suffix, server.suffix, StringComparison.Ordinal) < 0;
    }

    (int major, int minor, int patch, string suffix) ParseVersion(string version)
    {
        // Only the text after the first hyphen is used as the suffix; any further hyphenated parts
        // are ignored.
        var parts = version.Split('-'); // split suffix
        var numParts = parts[0].Split('.', StringSplitOptions.RemoveEmptyEntries); // split numbers

        // Missing parts become 0, so "2.10" parses as major 2, minor 10, patch 0.
        int major = numParts.Length > 0 ? int.Parse(numParts[0]) : 0;
        int minor = numParts.Length > 1 ? int.Parse(numParts[1]) : 0;
        int patch = numParts.Length > 2 ? int.Parse(numParts[2]) : 0;
        // A version without a suffix gets "a", so it sorts before most lettered suffixes when the
        // numbers are equal.
        string suffix = parts.Length > 1 ? parts[1] : "a"; // stable has "a"

        return (major,minor,patch,suffix);
    }


    //SERVER COMMS
    static string uriBase => Environment.GetEnvironmentVariable("DUEL_SERVER_URL") is { Length: > 0 } url ? url : "https://duel-api.example/KingDuel/Duel/";
    const string uriLogin = "Login";
    const string uriServerData = "ServerData";
    const string uriAdvance = "RunAdvance";
    const string uriEnd = "RunEnd";
    const string uriEndRanked = "RunEnd/Ranked";
    const string uriEnterRanked = "RankedEnter";
    const string uriReport = "Report";

    /// <summary>
    /// Authenticates with the server using the Steam ticket, stores the auth token and season data,
    /// and uploads any stored runs in the same request. Status 504 clears the terms flag and
    /// retries, and a season change clears the token and retries. Every path that reaches the end
    /// broadcasts the state through OnComsStateChange.
    /// </summary>
    public IEnumerator Login() {
        string uri = uriBase + uriLogin;
        if (DEBUG_MODE)
        {
            currentState = ConnectionState.Connected;
            OnComsStateChange?.Invoke(currentState);
            yield break;
        }

        bool useSteamLoginTicket = false;

        // If the terms form cannot open, status 503 is applied, which clears both run progress and
        // the token.
        if (!TermSigned) {
            bool termSignSuccess = TermsOfService.OpenSignForm();
            if (!termSignSuccess) {
                ServerResetCalls((int)JKServerErrorActions.LoginAndRun);
                Debug.LogError(WarningManager.SetMessage("Terms of Service required"));
                WarningManager.SetButtonMenu();
                yield break;
            }
            // Waits one frame after opening the form, then polls until the player signs.
            yield return null;
            while (!TermSigned)
                yield return null;

            // Marks that the terms were signed during this call, so the request carries the
            // signature flag.
            useSteamLoginTicket = true;
        }

        // A token that is still fresh skips the network request entirely.
        if (!needsTokenRefresh) {
            currentState = ConnectionState.Connected;
            OnComsStateChange?.Invoke(currentState);
            yield break;
        }

        currentState = ConnectionState.ServerDisconnected;
        OnComsStateChange?.Invoke(currentState);

        // The ticket is cleared before loading, so a failed load leaves it empty and stops here
        // with the state still ServerDisconnected.
        serverThirdPartyTicket = "";
        yield return ConnectionManager.ServerConnection.LoadTicket("JKDuel");
        serverThirdPartyTicket = ConnectionManager.ServerConnection.GetTicket();
        if (serverThirdPartyTicket == "") {
            Debug.LogError("Could not login");
            yield break;
        }

        // Passing true makes the request carry the third-party ticket rather than the auth token;
        // the second argument adds the signature flag only when the terms were signed just now.
        string serverRequestJSON = GenerateSendJSON(true, useSteamLoginTicket);

        LogCall(uriLogin);
        using UnityWebRequest req = UnityWebRequest.Post(uri, serverRequestJSON, "application/json");
        yield return req.SendWebRequest();

        try {
            if (req.result != UnityWebRequest.Result.Success) {
                LogFailed(uriLogin, req.result + ": " + req.error);
                Debug.LogError(WarningManager.SetMessage(req.result + ": " + req.error));
                WarningManager.SetButtonMenu();
                yield break;
            }
        } catch (Exception e) {
            Debug.LogError(e);
            Debug.LogError(WarningManager.SetMessage("Unknown error\nSend the logs to Examplesoft!"));
            WarningManager.SetButtonMenu();
            WarningManager.SetButtonDiscord();
            yield break;
        }

        JObject obj = JObject.Parse(req.downloadHandler.text);
        
        // A response with no statusCode is treated as -1 and falls into the generic rejection
        // branch.
        int serverResponse = -1;
        if (obj.TryGetValue("statusCode", out var statusCodeToken)) {
            serverResponse = (int)statusCodeToken;
        }
        if (serverResponse == 200) {
            serverToken = (int)obj["authToken"];
            CurrentSeason = (int)obj["season"];
            CurrentArena = (int)obj["arena"];
            VariantIndex = (int)obj["variant"];
            if (obj.TryGetValue("playGamesID", out var googleID))
                GoogleIDBypass = (string) googleID;
            // The stored runs went up with this request, so the server accepted them and the local
            // copies are dropped.
            DuelDatabase.ClearPlayerRuns();
            
            if (obj.TryGetValue("winsGold", out var gold))
                TrophyGold = (int)gold;
            if (obj.TryGetValue("winsSilver", out var silver))
                TrophySilver = (int)silver;
            if (obj.TryGetValue("winsBronze", out var bronze))
                TrophyBronze = (int)bronze;

            // Stamps tokenTime now, which starts the 50-minute window checked by
            // needsTokenRefresh.
            RefreshToken();

            currentState = ConnectionState.Connected;

            LogApproved(uriLogin, "season=" + CurrentSeason + " arena=" + CurrentArena);
            
        } else if (serverResponse == (int)JKServerErrorActions.NeedsSignature) {
            // Clearing TermSigned makes the nested Login open the terms form again, and ClearToken
            // forces a fresh ticket.
            LogRejected(uriLogin, serverResponse, "NeedsSignature - retrying after terms");
            TermSigned = false;
            ClearToken();
            yield return Login();
        } else {
            // Any response carrying seasonChanged, whatever its value, triggers a token reset and
            // a fresh login instead of an error.
            if (obj.TryGetValue("seasonChanged", out var seasonChanged))
            {
                ClearToken();
                yield return Login();
                yield break;
            }
            LogRejected(uriLogin, serverResponse, obj["error"]);
            // Applies the local reset that matches the status code, e.g. 501 wipes run progress.
            ServerResetCalls(serverResponse);
            WarningManager.SetMessage(serverResponse, (string)obj["error"]);
            Debug.LogError(obj);
            WarningManager.SetButtonMenu();
        }
        // After a nested Login this fires again, so listeners can see the same state twice.
        OnComsStateChange?.Invoke(currentState);
    }

    /// <summary>
    /// Builds the body shared by Login and RankedServerSend. ticketCode is either the third-party
    /// ticket string or the integer auth token, depending on the first argument.
    /// </summary>
    private string GenerateSendJSON(bool useSteamLoginTicket, bool signedNowFlag = false) {
        JsonSerializerSettings jsonSerializerSettings = new() {
            Culture = CultureInfo.InvariantCulture,
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };
        JsonSerializer jsonSerializer = JsonSerializer.Create(jsonSerializerSettings);
        var jobj = new JObject
        {
            { "type", ConnectionManager.ServerConnection.GetConnectionType().ToString() },
            { "steamID", ConnectionManager.ServerConnection.GetPlayerID() },
            { "ticketCode", useSteamLoginTicket ? serverThirdPartyTicket : serverToken },
            { "patch", SaveVersion.PrepString(Application.version) },
            
            { "bracket", DuelRankManager.CurrentBracket }
        };
        // The signature field is present only when asked for, holding the current TermSigned
        // value.
        if (signedNowFlag)
            jobj.Add("signature", TermSigned);

        // Stored runs and player info are attached only when there are runs; an empty list sends
        // just the identity fields.
        List<RunCard> data = DuelDatabase.GetPlayerRuns();
        if (!data.IsEmpty()) {
            jobj.Add("storedRuns", JArray.FromObject(data, jsonSerializer));
            jobj.Add("playerInfo", new JObject {
                { "playerID", ConnectionManager.ServerConnection.GetPlayerID() },
                { "playerName", AccountManager.PlayerName },
                { "playerIcon", SkinManager.GetEquippedIconIndex() },
                { "playerBorder", SkinManager.GetEquippedBorderIndex() },
                { "playerPlatform", (int)ConnectionManager.ServerConnection.GetConnectionType() }
            });
        }

        return JsonConvert.SerializeObject(jobj, Formatting.None, jsonSerializerSettings);
    }

    /// <summary>
    /// Static entry point; it needs Instance to have been set in Awake.
    /// </summary>
    public static void SendRankedData() => Instance.StartCoroutine(Instance.RankedServerSend());
    /// <summary>
    /// Uploads the finished ranked runs with the auth token and refreshes the leaderboard from the
    /// reply.
    /// </summary>
    IEnumerator RankedServerSend() {
        string uri = uriBase + uriEndRanked;
        
        // Does nothing without stored runs or outside the Ranked bracket.
        List<RunCard> data = DuelDatabase.GetPlayerRuns();
        if (data.IsEmpty())
            yield break;

        if (DuelRankManager.CurrentRank != DuelRanks.Ranked)
            yield break;

        string serverRequestJSON = GenerateSendJSON(false);
        
        LogCall(uriEndRanked);
        using UnityWebRequest req = UnityWebRequest.Post(uri, serverRequestJSON, "application/json");
        yield return req.SendWebRequest();

        try {
            if (req.result != UnityWebRequest.Result.Success) {
                LogFailed(uriEndRanked, req.result + ": " + req.error);
                Debug.LogError(WarningManager.SetMessage(req.result + ": " + req.error));
                WarningManager.SetButtonMenu();
                yield break;
            }
        } catch (Exception e) {
            Debug.LogError(e);
            Debug.LogError(WarningManager.SetMessage("Unknown error\nSend the logs to Examplesoft!"));
            WarningManager.SetButtonMenu();
            WarningManager.SetButtonDiscord();
            yield break;
        }

        JObject obj = JObject.Parse(req.downloadHandler.text);
        Debug.Log($"RankedServerSend()\n\n{obj}");
        int serverResponse = -1;
        if (obj.TryGetValue("statusCode", out var statusCodeToken)) {
            serverResponse = (int)statusCodeToken;
        }
        // Runs are cleared only on a 200 reply, so a rejected upload keeps them for the next
        // login.
        if (serverResponse == 200)
        {
            LogApproved(uriEndRanked, "run recorded");
            DuelDatabase.ClearPlayerRuns();
            DuelLeaderboardManager.UpdateLeaderboard((JObject) obj["currentLeaderboard"]);
        }
        else {
            LogRejected(uriEndRanked, serverResponse, obj["error"]);
            Debug.LogError("[ERROR] RankedServerSend: " + obj["error"]);
            Debug.LogError(WarningManager.SetMessage("Unknown error\nSend the logs to Examplesoft!"));
            WarningManager.SetButtonMenu();
            WarningManager.SetButtonDiscord();
        }
    }
    
    public static void SendRankedEnter() => Instance.StartCoroutine(Instance.RankedEnter());
    
    /// <summary>
    /// Fills the victory backlog with five random unranked opponent runs tagged as Ranked, forces
    /// the Ranked rank, logs in, enters ranked, and then clears the backlog.
    /// </summary>
    private static void DebugEnterRankedWithFakeData() {
        for (int i = 0; i < 5; ++i) {
            RunCard card = DuelDatabase.GetUnrankedOpponent().Runs.Random();
            card.Bracket = DuelRanks.Ranked;
            DuelDatabase.storedPlayerRunsVictoriesBacklog.Add(card);
        }
        
        Instance.StartCoroutine(DebugEnterRankedWithFakeDataAux());

        // Local coroutine so the backlog is cleared only after RankedEnter has finished using it.
        IEnumerator DebugEnterRankedWithFakeDataAux()
        {
            DuelRankManager.CurrentRank = DuelRanks.Ranked;
            yield return Instance.LoginConnection();
            yield return Instance.StartCoroutine(Instance.RankedEnter());
            DuelDatabase.storedPlayerRunsVictoriesBacklog.Clear();
        }
    }
    /// <summary>
    /// Asks the server to admit the player to Ranked by sending the stored victory runs, then
    /// approves or rejects the rank locally depending on the reply.
    /// </summary>
    IEnumerator RankedEnter() {
        print($"RankedEnter({currentState})");
        // Only a fully Connected state may enter; Offline is rejected even though CanPlay allows
        // it.
        if (currentState != ConnectionState.Connected) {
            Debug.LogError(WarningManager.SetMessage("Disconnected"));
            WarningManager.SetButtonContinue();
            DuelRankManager.RejectRanked();
            yield break;
        }
        
        // Refreshes an expired or missing token first, because this request sends serverToken
        // directly.
        if (needsTokenRefresh)
            yield return Login();
        
        string uri = uriBase + uriEnterRanked;
        
        JsonSerializerSettings jsonSerializerSettings = new() {
            Culture = CultureInfo.InvariantCulture,
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };
        JsonSerializer jsonSerializer = JsonSerializer.Create(jsonSerializerSettings);

        var jobj = new JObject
        {
            { "type", ConnectionManager.ServerConnection.GetConnectionType().ToString() },
            { "steamID", ConnectionManager.ServerConnection.GetPlayerID() },
            { "ticketCode", serverToken },
            { "patch", SaveVersion.PrepString(Application.version) }
        };

        // Unlike GenerateSendJSON, this always sends the victory runs and player info, even when
        // the list is empty.
        jobj.Add("storedRuns", JArray.FromObject(DuelDatabase.GetPlayerVictoryRuns(), jsonSerializer));
        jobj.Add("playerInfo", new JObject
        {
            { "playerID", ConnectionManager.ServerConnection.GetPlayerID() },
            { "playerName", AccountManager.PlayerName },
            { "playerIcon", SkinManager.GetEquippedIconIndex() },
            { "playerBorder", SkinManager.GetEquippedBorderIndex() },
            { "playerPlatform", (int)ConnectionManager.ServerConnection.GetConnectionType() }
        });
        
        string data = JsonConvert.SerializeObject(jobj, Formatting.None, jsonSerializerSettings);
        LogCall(uriEnterRanked);
        using UnityWebRequest ranked = UnityWebRequest.Post(uri, data, "application/json");
        yield return ranked.SendWebRequest();
        
        try {
            if (ranked.result != UnityWebRequest.Result.Success) {
                LogFailed(uriEnterRanked, ranked.result + ": " + ranked.error);
                Debug.LogError(WarningManager.SetMessage(ranked.result + ": " + ranked.error));
                WarningManager.SetButtonMenu();
                yield break;
            }
            
            JObject obj = JObject.Parse(ranked.downloadHandler.text);
            
            print(obj);

            // A non-200 status rejects ranked entry and shows the status and error to the player.
            if ((int)obj["statusCode"] != 200) {
                LogRejected(uriEnterRanked, obj["statusCode"], obj["error"]);
                Debug.LogError(WarningManager.SetMessage((string)obj["statusCode"] + ": " +(string)obj["error"]));
                WarningManager.SetButtonContinue();
                DuelRankManager.RejectRanked();
            } else {
                LogApproved(uriEnterRanked, "-> entering Ranked");
                // A leaderboard failure is caught separately so that ranked entry is still
                // approved.
                try {
                    DuelLeaderboardManager.UpdateLeaderboard((JObject)obj["currentLeaderboard"]);
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    Debug.LogError("FAILED TO UPDATE LEADERBOARD");
                }
                DuelRankManager.ApproveRanked();
            }
        } catch (Exception e) {
            Debug.LogError(e);
            Debug.LogError(WarningManager.SetMessage("Unknown error\nSend the logs to Examplesoft!"));
            WarningManager.SetButtonMenu();
            WarningManager.SetButtonDiscord();
        }
    }

    public const string DiscordLink = "https://discord.gg/example";
    
    /// <summary>
    /// Reports the current enemy once: it skips a missing enemy, the player's own ID, and IDs
    /// already blocked.
    /// </summary>
    public void ReportEnemyName() {
        PlayerCard enemyCard = DuelPartyData.Instance.EnemyCard;
        if (enemyCard == null)
        {
            Debug.LogError("REPORT WITHOUT ENEMY");
            return;
        }

        if (ConnectionManager.ServerConnection.GetPlayerID() == enemyCard.PlayerID)
            return;

        if (BlockedPlayers.Contains(enemyCard.PlayerID))
            return;
        
        // Blocked before the request is sent, so a failed request is not retried later.
        BlockedPlayers.Add(enemyCard.PlayerID);
        StartCoroutine(ReportEnemyNameCall(enemyCard));
    }

    void PrintLocalBanned() {
        BlockedPlayers.ForEach((player) => print(player));
    }

    /// <summary>
    /// Posts the reported player's identity and cosmetics to the Report endpoint; the reply is only
    /// printed.
    /// </summary>
    IEnumerator ReportEnemyNameCall(PlayerCard enemyCard) {
        string uri = uriBase + uriReport;
        var jobj = new JObject() {
            { "playerID", ConnectionManager.ServerConnection.GetPlayerID() },
            { "reportedID", enemyCard.PlayerID },
            { "reportedName", enemyCard.PlayerName },
            { "reportedIcon", enemyCard.PlayerIcon },
            { "reportedBorder", enemyCard.PlayerBorder },
            { "reportedPlatform", (int)enemyCard.PlayerPlatform },
        };
        JsonSerializerSettings settings = new() {
            Culture = CultureInfo.InvariantCulture,
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };
        string serverRequestJSON = JsonConvert.SerializeObject(jobj, Formatting.None, settings);
        
        using UnityWebRequest data = UnityWebRequest.Post(uri, serverRequestJSON, "application/json");
        yield return data.SendWebRequest();
        if (data.result != UnityWebRequest.Result.Success) {
            LogFailed(uriReport, data.result + ": " + data.error);
            yield break;
        }
        JObject obj = JObject.Parse(data.downloadHandler.text);
        print(JToken.FromObject(obj).ToString());
    }

    /// <summary>
    /// Records the party as it stands now into the current run. PreparePlayerCards runs first so
    /// PlayerHeroes holds the four heroes used below.
    /// </summary>
    public void ProgressRun() {
        DuelPartyData.Instance.PreparePlayerCards();
        JArray bagItems = new();
        // Skips empty bag slots and records each item's Index.
        BagData.Instance.GetBagItems().ForEach(x => { if (x) bagItems.Add(x.Index); });
        // Hero slots 0 to 3 map to Front, Left, Back and Right; Meta stores shop reroll spending,
        // reroll count, leftover gold and the bag item indexes.
        DuelPartyCard pc = new() {
            Front = DuelPartyData.Instance.PlayerHeroes[0],
            Left = DuelPartyData.Instance.PlayerHeroes[1],
            Back = DuelPartyData.Instance.PlayerHeroes[2],
            Right = DuelPartyData.Instance.PlayerHeroes[3],
            Meta = new JObject {
                { "rerollSpent", ShopData.Instance.RerollGoldSpent },
                { "rerollTimes", ShopData.Instance.RerollTimes },
                { "leftoverGold", ShopData.Instance.Gold },
                { "leftoverItems", bagItems },
            }
        };
        DuelDatabase.AddPartyToCurrentRun(pc);
    }

    private void RefreshToken() {
        tokenTime = DateTime.UtcNow;
    }
    
    /// <summary>
    /// Also available from the inspector context menu.
    /// </summary>
    [ContextMenu("Clear Token")]
    void ClearToken() {
        // These values make needsTokenRefresh true, so the next Login requests a new ticket and
        // token.
        serverToken = -1;
        serverThirdPartyTicket = "";
        tokenTime = DateTime.MinValue;
        currentState = ConnectionState.ServerDisconnected;
    }

    /// <summary>
    /// Yields one frame at a time while the predicate returns true.
    /// </summary>
    IEnumerator BoolWaiter(Func<bool> WaitingBoolFunc) {
        while (WaitingBoolFunc.Invoke())
            yield return null;
    }

    /// <summary>
    /// Requests Steam persona data for the ID and waits until the persona callback has reported it;
    /// IDs that do not parse as ulong return immediately.
    /// </summary>
    public IEnumerator FetchPlayerData(string fetchingPlayerID) {
        if (!ulong.TryParse(fetchingPlayerID, out var ulongID))
            yield break;
        var steamID = new CSteamID(ulongID);

        // A true result means the data is still being fetched, so this waits for the callback;
        // otherwise the data is treated as ready at once.
        if (SteamFriends.RequestUserInformation(steamID, false)) {
            yield return BoolWaiter(() => !steamDataReadyPlayers.Contains(ulongID));
        } else if (!steamDataReadyPlayers.Contains(ulongID)) {
            steamDataReadyPlayers.Add(ulongID);
        }
    }

    /// <summary>
    /// Returns false only for an ID that does not parse. The name is always read; the icon is the
    /// large avatar when available, else the medium one with loadedBigImage set to false.
    /// </summary>
    public bool TryGetPlayerData(string fethingPlayerID, out string playerName, out Texture2D playerIcon, out bool loadedBigImage) {
        playerName = "";
        playerIcon = null;
        loadedBigImage = true;
        
        if (!ulong.TryParse(fethingPlayerID, out var ulongID))
            return false;

        var steamID = new CSteamID(ulongID);
        playerName = SteamFriends.GetFriendPersonaName(steamID);
        int iconID = SteamFriends.GetLargeFriendAvatar(steamID);
        // An avatar handle of 0 leaves playerIcon null and still returns true.
        if (iconID == 0)
            return true;

        if (iconID != -1) {
            playerIcon = GetSteamImageAsTexture2D(iconID);
            return true;
        }
        
        // A large-avatar result of -1 falls back to the medium avatar.
        loadedBigImage = false;
        
        iconID = SteamFriends.GetMediumFriendAvatar(steamID);
        if (iconID == -1)
            return true;
        playerIcon = GetSteamImageAsTexture2D(iconID);

        return true;
    }

    /// <summary>
    /// Blocks duels when Steam is not initialized, shows a warning, and returns false.
    /// </summary>
    public bool CanEnterDuels()
    {
        if (!SteamManager.Initialized) {
            Debug.LogError(WarningManager.SetMessage("Steam not initialized!"));
            WarningManager.SetButtonLethal();
            WarningManager.SetButtonContinue();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the local reset for a server status code; codes that are not JKServerErrorActions
    /// values, and defined ones without a case (200, 500, 504, -1), do nothing.
    /// </summary>
    private void ServerResetCalls(int statusCode = 200)
    {
        if (!Enum.IsDefined(typeof(JKServerErrorActions), statusCode))
            return;
        
        switch ((JKServerErrorActions)statusCode) {
            case JKServerErrorActions.LoseRunProgress:
                DuelProgressManager.Instance.Clear(); 
                break;
            case JKServerErrorActions.LoginAgain:
                ClearToken(); 
                break;
            case JKServerErrorActions.LoginAndRun:
                DuelProgressManager.Instance.Clear();
                ClearToken(); 
                break;
        }
    }
    
    /// <summary>
    /// Copies a Steam image into a texture, then builds a second texture with the rows reversed;
    /// returns null if the size or the pixel data cannot be read.
    /// </summary>
    private Texture2D GetSteamImageAsTexture2D(int iImage)
    {
        Texture2D ret = null;
        if (!SteamUtils.GetImageSize(iImage, out var width, out var height)) return ret;

        // Four bytes per pixel (RGBA), e.g. a 64x64 avatar needs 16384 bytes.
        byte[] image = new byte[width * height * 4];
        if (!SteamUtils.GetImageRGBA(iImage, image, (int)(width * height * 4))) return ret;

        ret = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
        ret.LoadRawTextureData(image);
        ret.Apply();

        //WE NEED TO CONVERT THIS IMAGE
        int w = (int)width;
        int h = (int)height;
        Texture2D img = new(w, h);
        for (int i = 0; i < w; i++) {
            for (int k = 0; k < h; k++) {
                // Row k is written to row h - k - 1, so with h = 64 row 0 becomes row 63.
                img.SetPixel(i, h - k - 1, ret.GetPixel(i,k));
            }
        }
        img.Apply();
        return img;
    }

    /// <summary>
    /// The key under which FirstLoad reads this component's global data.
    /// </summary>
    public string GetKey() {
        return "ServerComs";
    }

    /// <summary>
    /// Only global data is saved; the other save hooks return null. tokenTime is stored as ticks.
    /// </summary>
    public JObject GetSavableDataGlobal() {
        JObject obj = new() {
            { "serverToken", serverToken },
            { "tokenTime", tokenTime.Ticks },
            { "TermSigned", TermSigned },
            { "CurrentSeason", CurrentSeason },
            { "CurrentArena", CurrentArena },
            { "VariantIndex", VariantIndex },
            { "TrophyGold", TrophyGold },
            { "TrophySilver", TrophySilver },
            { "TrophyBronze", TrophyBronze },
            { "BlockedPlayers", JToken.FromObject(BlockedPlayers) },
            { "GoogleIDBypass", GoogleIDBypass }
        };
        return obj;
    }

    public JObject GetSavableDataGlobalRun() {
        return null;
    }

    public JObject GetSavableDataLocal() {
        return null;
    }

    public JObject GetSavableDataLocalRun() {
        return null;
    }

    public void LegacyLoad() {}
    /// <summary>
    /// Restores each saved value only when its key exists, so missing keys keep their defaults.
    /// tokenTime starts at MinValue, so without a saved stamp the token counts as expired.
    /// </summary>
    public void FirstLoad() {
        tokenTime = DateTime.MinValue;
        JObject obj = WickedSaveManager.GetGlobalData(GetKey());
        if (obj.TryGetValue("serverToken", out JToken token))
            serverToken = (int)token;
        if (obj.TryGetValue("tokenTime", out token))
            tokenTime = new DateTime((long)token);
        if (obj.TryGetValue("TermSigned", out token))
            TermSigned = (bool)token;
        if (obj.TryGetValue("CurrentSeason", out token))
            CurrentSeason = (int)token;
        if (obj.TryGetValue("CurrentArena", out token))
            CurrentArena = (int)token;
        if (obj.TryGetValue("VariantIndex", out token))
            VariantIndex = (int)token;
        if (obj.TryGetValue("TrophyGold", out token))
            TrophyGold = (int)token;
        if (obj.TryGetValue("TrophySilver", out token))
            TrophySilver = (int)token;
        if (obj.TryGetValue("TrophyBronze", out token))
            TrophyBronze = (int)token;
        if (obj.TryGetValue("BlockedPlayers", out token))
            BlockedPlayers = token.ToObject<List<string>>();
        if (obj.TryGetValue("GoogleIDBypass", out token))
            GoogleIDBypass = (string)token;
        
        // Moves out of the initial state once the save has loaded, before FirstConnection runs.
        currentState = ConnectionState.ServerDisconnected;
        
        // Registers the Steam persona callback that fills steamDataReadyPlayers for
        // FetchPlayerData.
        personaStateChangeCallback = Callback<PersonaStateChange_t>.Create(OnPersonaStateChangeHandler);
    }

    public void SlotLoad() {
        
    }

    /// <summary>
    /// Sample party in the server's party shape: front and back slots, each with xp, id, level and
    /// item IDs as strings; only front has a skin.
    /// </summary>
    private readonly JObject debugReceiveParty = new() {
        { "front", new JObject {
            { "xp", 0 },
            { "id", "oni"},
            { "level", 3},
            { "skin", 1},
            { "items", new JArray {
                "59",
                "80",
                "155"
            }},
        }},
        { "back", new JObject {
            { "xp", 0 },
            { "id", "archer"},
            { "level", 2},
            { "items", new JArray {
                "56"
            }},
        }},
    };

    /// <summary>
    /// Server status codes; ServerResetCalls maps 501 to 503 to local resets, and Login handles 504
    /// by asking for the terms again.
    /// </summary>
    public enum JKServerErrorActions {
        Unknown = -1,
        Success = 200,
        ReturnToMenu = 500,
        LoseRunProgress = 501,
        LoginAgain = 502,
        LoginAndRun = 503,
        NeedsSignature = 504
    }
}
