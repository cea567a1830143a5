// Stand-in for the game's HTTP duel server (KingDuel/Duel): logins, stored runs, bracket files and leaderboards, in memory.
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Server settings. Each field can be given as "--kebab-name value" or as the environment variable
/// DUEL_UPPER_NAME (e.g. MinVersionHard: --min-version-hard true, DUEL_MIN_VERSION_HARD=true).
/// </summary>
public class DuelServerSettings
{
    public int Season = 1;
    public int Arena = 0;
    public int Variant = 0;
    public string MinVersion = "0.0.0";
    public bool MinVersionHard = false;
    // True: the terms changed since the players signed them in the game; each login is refused with 504 until one
    // carries the signature.
    public bool RequireSignature = false;
    public int TokenMinutes = 60;
    public int RankedEnterWins = 1;
    public int StartPoints = 0;
    public int WinPoints = 10;
    public int LossPoints = 5;
    public int PassiveWinPoints = 2;
    public int ReportLimit = 3;
    public int MaxRuns = 20;
    // Nonzero: every Login is refused with this statusCode (501 lose run progress, 502 login again, 503 both).
    public int LoginStatus = 0;
    public double SeasonMinutes = 0;
    public string Seed;
    public bool Verbose;

    public static string Option(string[] args, string name)
    {
        int i = Array.IndexOf(args, "--" + name);
        if (i >= 0 && i + 1 < args.Length)
            return args[i + 1];
        return Environment.GetEnvironmentVariable("DUEL_" + name.ToUpperInvariant().Replace('-', '_'));
    }

    public static DuelServerSettings FromArgs(string[] args)
    {
        var settings = new DuelServerSettings();
        foreach (FieldInfo field in typeof(DuelServerSettings).GetFields())
        {
            string value = Option(args, Regex.Replace(field.Name, "(?<!^)([A-Z])", "-$1").ToLowerInvariant());
            if (!string.IsNullOrEmpty(value))
                field.SetValue(settings, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
        }
        return settings;
    }
}

public static class DuelServerHost
{
    /// <summary>
    /// Starts the server on a loopback url such as "http://127.0.0.1:0" (0 = a free port).
    /// </summary>
    public static DuelServerInstance Start(string url, DuelServerSettings settings = null)
    {
        string host = new Uri(url).Host.Trim('[', ']');
        if (!IPAddress.TryParse(host, out IPAddress ip) || !IPAddress.IsLoopback(ip))
            throw new ArgumentException("The duel server listens on a loopback address only: " + url);
        return new DuelServerInstance(url, settings ?? new DuelServerSettings());
    }

    public static void Main(string[] args)
    {
        DuelServerSettings settings = DuelServerSettings.FromArgs(args);
        settings.Verbose = true;
        using DuelServerInstance server = Start("http://127.0.0.1:" + (DuelServerSettings.Option(args, "port") ?? "5080"), settings);
        Console.WriteLine("Duel server stand-in listening; DUEL_SERVER_URL=" + server.ApiUrl);
        server.WaitForShutdown();
    }
}

public sealed class DuelServerInstance : IDisposable
{
    class Player
    {
        public string Id;
        public JObject Info;
        public int Season;
        public bool Signed;
        public bool OnBoard;
        public int Points, AWins, PWins;
        public readonly HashSet<string> RunKeys = new();
        public readonly List<JObject> Ranked = new(), Unranked = new();
        public readonly Dictionary<string, int> Wins = new();
    }

    static readonly string[] rankNames = { "Bronze", "Silver", "Gold", "Ranked" };
    static readonly string[] bracketKeys = { "ranked", "bronze" };

    readonly object gate = new();
    readonly DuelServerSettings settings;
    readonly Dictionary<string, Player> players = new();
    readonly Dictionary<int, (string id, DateTime issued)> tokens = new();
    readonly Dictionary<string, HashSet<string>> reports = new();
    readonly Dictionary<string, int> versions = new() { { "ranked", 1 }, { "bronze", 1 } };
    readonly WebApplication app;
    readonly Timer seasonTimer;
    JArray lastWeekTop = new();
    int season;
    long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    public string BaseUrl { get; }
    public string ApiUrl => BaseUrl + "KingDuel/Duel/";
    public int Season { get { lock (gate) return season; } }

    internal DuelServerInstance(string url, DuelServerSettings settings)
    {
        this.settings = settings;
        season = settings.Season;
        if (!string.IsNullOrEmpty(settings.Seed))
            foreach (string line in File.ReadLines(settings.Seed).Where(l => l.Trim().Length > 0))
                Seed(JObject.Parse(line));

        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        app = builder.Build();
        Map("ServerData", ServerData);
        Map("Login", Login);
        Map("RunEnd/Ranked", (b, r) => RunEnd(b, true));
        Map("RunEnd", (b, r) => RunEnd(b, false));
        Map("RunAdvance", (b, r) => RunEnd(b, false));
        Map("RankedEnter", RankedEnter);
        Map("Report", Report);
        app.MapGet("/KingDuel/Duel/Brackets/{file}", (string file) =>
        {
            lock (gate)
                foreach (string key in bracketKeys)
                    if (file == FileName(key))
                        return Results.Text(BracketText(key), "application/x-ndjson");
            return Results.NotFound();
        });
        app.StartAsync().GetAwaiter().GetResult();
        BaseUrl = app.Urls.First().TrimEnd('/') + "/";
        if (settings.SeasonMinutes > 0)
        {
            TimeSpan every = TimeSpan.FromMinutes(settings.SeasonMinutes);
            seasonTimer = new Timer(_ => NextSeason(), null, every, every);
        }
    }

    public void WaitForShutdown() => app.WaitForShutdown();

    public void Dispose()
    {
        seasonTimer?.Dispose();
        app.StopAsync().GetAwaiter().GetResult();
        app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Ends the season: the top three become lastWeekTop, the board starts over, and players
    /// logging in from the old season are told "seasonChanged".
    /// </summary>
    public void NextSeason()
    {
        lock (gate)
        {
            lastWeekTop = new JArray(Board().Properties().Take(3).Select(p => p.Value));
            foreach (Player p in players.Values)
            {
                p.OnBoard = false;
                p.Points = p.AWins = p.PWins = 0;
            }
            season++;
            Touch("ranked");
            Touch("bronze");
        }
    }

    // Every reply goes out as HTTP 200: the game reads the outcome from "statusCode" only when the
    // request itself succeeded.
    void Map(string path, Func<JObject, HttpRequest, JObject> handler)
    {
        app.MapPost("/KingDuel/Duel/" + path, async (HttpContext ctx) =>
        {
            string text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            JObject reply;
            try
            {
                JObject body = JObject.Parse(text);
                lock (gate)
                    reply = handler(body, ctx.Request);
            }
            catch (Exception e)
            {
                reply = Reply(400, "Bad request: " + e.Message);
            }
            if (settings.Verbose)
                Console.WriteLine(path + " -> " + reply["statusCode"] + " " + reply["error"]);
            return Results.Content(reply.ToString(Formatting.None), "application/json");
        });
    }

    static JObject Reply(int statusCode, string error = "") => new() { { "statusCode", statusCode }, { "error", error } };

    JObject ServerData(JObject body, HttpRequest request)
    {
        int info = (int)body["info"];
        JObject reply = Reply(200);
        if (info == 0)
        {
            reply["season"] = season;
            reply["arena"] = settings.Arena;
            reply["variant"] = settings.Variant;
            reply["patchMobile"] = settings.MinVersion;
            reply["patchMobileHard"] = settings.MinVersionHard;
            reply["timestamp"] = timestamp;
            var brackets = new JObject();
            foreach (string key in bracketKeys)
                brackets[key] = new JObject
                {
                    { "fileName", FileName(key) },
                    { "fileLink", $"{request.Scheme}://{request.Host}/KingDuel/Duel/Brackets/{FileName(key)}" },
                };
            reply["brackets"] = brackets;
        }
        else if (info == 1)
        {
            reply["lastWeekTop"] = lastWeekTop.DeepClone();
            reply["currentLeaderboard"] = Board();
        }
        else
        {
            return Reply(400, "Unknown info " + info);
        }
        return reply;
    }

    JObject Login(JObject body, HttpRequest request)
    {
        JObject fail = Check(body, true, out Player p);
        if (fail != null)
            return fail;
        if (settings.LoginStatus != 0)
            return Reply(settings.LoginStatus, "Refused (LoginStatus " + settings.LoginStatus + ")");

        if (settings.RequireSignature && !p.Signed)
        {
            if ((bool?)body["signature"] != true)
                return Reply(504, "Terms of service must be signed");
            p.Signed = true;
        }

        if (p.Season != 0 && p.Season < season)
        {
            p.Season = season;
            JObject changed = Reply(409, "Season changed");
            changed["seasonChanged"] = true;
            return changed;
        }
        p.Season = season;

        TakeInfo(p, body);
        TakeRuns(p, body["storedRuns"]);

        foreach (int old in tokens.Where(t => Expired(t.Value.issued)).Select(t => t.Key).ToList())
            tokens.Remove(old);
        int token;
        do token = Random.Shared.Next(1, int.MaxValue);
        while (tokens.ContainsKey(token));
        tokens[token] = (p.Id, DateTime.UtcNow);

        JObject reply = Reply(200);
        reply["authToken"] = token;
        reply["season"] = season;
        reply["arena"] = settings.Arena;
        reply["variant"] = settings.Variant;
        reply["winsGold"] = p.Wins.GetValueOrDefault("Gold");
        reply["winsSilver"] = p.Wins.GetValueOrDefault("Silver");
        reply["winsBronze"] = p.Wins.GetValueOrDefault("Bronze");
        return reply;
    }

    JObject RunEnd(JObject body, bool ranked)
    {
        JObject fail = Check(body, false, out Player p);
        if (fail != null)
            return fail;

        TakeInfo(p, body);
        TakeRuns(p, body["storedRuns"]);
        JObject reply = Reply(200);
        if (ranked)
            AddBoard(reply, p);
        return reply;
    }

    JObject RankedEnter(JObject body, HttpRequest request)
    {
        JObject fail = Check(body, false, out Player p);
        if (fail != null)
            return fail;

        TakeInfo(p, body);
        int wins = (body["storedRuns"] as JArray)?.OfType<JObject>()
            .Count(r => ((bool?)r["victory"] ?? true) && r["turns"] is JArray { Count: > 0 }) ?? 0;
        TakeRuns(p, body["storedRuns"]);
        if (wins < settings.RankedEnterWins)
            return Reply(403, $"Ranked needs {settings.RankedEnterWins} recorded victories, got {wins}");

        EnterBoard(p);
        JObject reply = Reply(200);
        AddBoard(reply, p);
        return reply;
    }

    JObject Report(JObject body, HttpRequest request)
    {
        string reporter = (string)body["playerID"];
        string reported = (string)body["reportedID"];
        if (string.IsNullOrEmpty(reporter) || string.IsNullOrEmpty(reported) || reporter == reported)
            return Reply(400, "A report needs playerID and a different reportedID");

        if (!reports.TryGetValue(reported, out HashSet<string> by))
            reports[reported] = by = new HashSet<string>();
        if (by.Add(reporter) && by.Count == settings.ReportLimit)
        {
            Touch("ranked");
            Touch("bronze");
        }
        return Reply(200);
    }

    /// <summary>
    /// Checks the caller: steamID, version against the hard minimum, and ticketCode. Login takes a
    /// third-party ticket (hex, not verifiable here) or a token; the other calls need a live token
    /// of this player, else 502 (login again). Returns null when the caller may go on.
    /// </summary>
    JObject Check(JObject body, bool login, out Player p)
    {
        p = null;
        string id = (string)body["steamID"];
        if (string.IsNullOrEmpty(id) || id == "-1")
            return Reply(400, "Missing steamID");
        string patch = (string)body["patch"];
        if (string.IsNullOrEmpty(patch))
            return Reply(400, "Missing patch");
        if (settings.MinVersionHard && IsOutdated(patch, settings.MinVersion))
            return Reply(500, $"Version {patch} is outdated, {settings.MinVersion} or newer is required");

        string ticket = (string)body["ticketCode"] ?? "";
        if (int.TryParse(ticket, NumberStyles.Integer, CultureInfo.InvariantCulture, out int token))
        {
            if (!tokens.TryGetValue(token, out var held) || held.id != id || Expired(held.issued))
                return Reply(502, "Unknown or expired token, login again");
        }
        else if (!login)
        {
            return Reply(502, "Login required");
        }
        else if (ticket.Length == 0 || !ticket.All(Uri.IsHexDigit))
        {
            return Reply(400, "Missing or malformed ticketCode");
        }

        int platform = Array.IndexOf(new[] { "Steam", "Google" }, (string)body["type"]);
        if (!players.TryGetValue(id, out p))
            players[id] = p = NewPlayer(id, platform < 0 ? 2 : platform);
        return null;
    }

    bool Expired(DateTime issued) => (DateTime.UtcNow - issued).TotalMinutes > settings.TokenMinutes;

    static Player NewPlayer(string id, int platform) => new()
    {
        Id = id,
        Info = new JObject
        {
            { "playerID", id },
            { "playerName", "Unnamed" },
            { "playerIcon", 0 },
            { "playerBorder", 0 },
            { "playerPlatform", platform },
        },
    };

    static void TakeInfo(Player p, JToken source)
    {
        if (source?["playerInfo"] is not JObject info)
            return;
        foreach (string key in new[] { "playerName", "playerIcon", "playerBorder", "playerPlatform" })
            if (info[key] is { Type: not JTokenType.Null } value)
                p.Info[key] = value;
    }

    /// <summary>
    /// Keeps the runs not seen before (the game sends newest first and may send a run again),
    /// files them by bracket and counts them: wins per unranked rank, leaderboard for Ranked.
    /// </summary>
    void TakeRuns(Player p, JToken runs)
    {
        if (runs is not JArray list)
            return;
        foreach (JObject run in list.Reverse().OfType<JObject>())
        {
            if (!p.RunKeys.Add(run.ToString(Formatting.None)))
                continue;
            string rank = RankName(run["bracket"]);
            bool victory = (bool?)run["victory"] ?? true;
            List<JObject> kept = rank == "Ranked" ? p.Ranked : p.Unranked;
            kept.Add(run);
            if (kept.Count > settings.MaxRuns)
                kept.RemoveAt(0);
            Touch(rank == "Ranked" ? "ranked" : "bronze");

            if (rank != "Ranked")
            {
                if (victory)
                    p.Wins[rank] = p.Wins.GetValueOrDefault(rank) + 1;
                continue;
            }
            EnterBoard(p);
            if (victory)
            {
                p.AWins++;
                p.Points += settings.WinPoints;
                continue;
            }
            p.Points = Math.Max(0, p.Points - settings.LossPoints);
            if (players.TryGetValue((string)run["enemyID"] ?? "", out Player enemy) && enemy != p && enemy.OnBoard)
            {
                enemy.PWins++;
                enemy.Points += settings.PassiveWinPoints;
            }
        }
    }

    static string RankName(JToken bracket)
    {
        if (bracket?.Type == JTokenType.Integer)
            return rankNames[Math.Clamp((int)bracket, 0, rankNames.Length - 1)];
        return rankNames.FirstOrDefault(n => string.Equals(n, (string)bracket, StringComparison.OrdinalIgnoreCase)) ?? "Bronze";
    }

    void Seed(JObject card)
    {
        string id = (string)card["playerID"];
        if (string.IsNullOrEmpty(id))
            return;
        if (!players.TryGetValue(id, out Player p))
            players[id] = p = NewPlayer(id, 2);
        TakeInfo(p, new JObject { { "playerInfo", card } });
        TakeRuns(p, card["runs"] ?? (card["turns"] != null ? new JArray(new JObject { { "partyID", card["partyID"] ?? "" }, { "turns", card["turns"] } }) : null));
    }

    void EnterBoard(Player p)
    {
        if (p.OnBoard)
            return;
        p.OnBoard = true;
        p.Points = settings.StartPoints;
    }

    void Touch(string bracketKey)
    {
        versions[bracketKey]++;
        timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    string FileName(string bracketKey) => $"{bracketKey}-s{season}-v{versions[bracketKey]}.jsonl";

    JObject ShownInfo(Player p)
    {
        var info = (JObject)p.Info.DeepClone();
        if (settings.ReportLimit > 0 && reports.TryGetValue(p.Id, out HashSet<string> by) && by.Count >= settings.ReportLimit)
            info["playerName"] = "Unnamed";
        return info;
    }

    /// <summary>
    /// One line per player with runs in the bracket, in the PlayerCard shape DuelDatabase reads.
    /// </summary>
    string BracketText(string bracketKey)
    {
        var text = new StringBuilder();
        foreach (Player p in players.Values)
        {
            List<JObject> runs = bracketKey == "ranked" ? p.Ranked : p.Unranked;
            if (runs.Count == 0)
                continue;
            JObject line = ShownInfo(p);
            line["runs"] = new JArray(runs);
            text.Append(line.ToString(Formatting.None)).Append('\n');
        }
        return text.ToString();
    }

    JObject Entry(Player p) => new()
    {
        { "id", p.Id },
        { "aWins", p.AWins },
        { "pWins", p.PWins },
        { "points", p.Points },
        { "playerInfo", ShownInfo(p) },
    };

    /// <summary>
    /// The season board keyed by player id, highest points first.
    /// </summary>
    JObject Board()
    {
        var board = new JObject();
        foreach (Player p in players.Values.Where(x => x.OnBoard).OrderByDescending(x => x.Points))
            board[p.Id] = Entry(p);
        return board;
    }

    void AddBoard(JObject reply, Player p)
    {
        reply["currentLeaderboard"] = Board();
        if (p.OnBoard)
            reply["playerLeaderboard"] = Entry(p);
    }

    /// <summary>
    /// The game's own rule: major.minor.patch, then the text after '-' ("a" when none), ordinal.
    /// </summary>
    static bool IsOutdated(string version, string minimum)
    {
        var a = ParseVersion(version);
        var m = ParseVersion(minimum);
        int c = (a.major, a.minor, a.patch).CompareTo((m.major, m.minor, m.patch));
        return c != 0 ? c < 0 : string.CompareOrdinal(a.suffix, m.suffix) < 0;
    }

    static (int major, int minor, int patch, string suffix) ParseVersion(string version)
    {
        string[] parts = version.Split('-');
        int[] n = parts[0].Split('.', StringSplitOptions.RemoveEmptyEntries)
            .Select(x => int.TryParse(new string(x.TakeWhile(char.IsDigit).ToArray()), out int v) ? v : 0)
            .Concat(new[] { 0, 0, 0 }).Take(3).ToArray();
        return (n[0], n[1], n[2], parts.Length > 1 ? parts[1] : "a");
    }
}
