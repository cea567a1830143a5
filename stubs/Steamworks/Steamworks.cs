// Stand-in for Steamworks.NET (Steamworks): a local client with one user; remote storage and stats under persistentDataPath/steam, empty leaderboards, callbacks delivered by SteamManager a frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        private Callback(Action<T> func)
        {
            SteamClient.Subscribe(typeof(T), value => func((T)value));
        }

        public static Callback<T> Create(Action<T> func) => new Callback<T>(func);
    }

    public sealed class CallResult<T> where T : struct
    {
        private Action<T, bool> func;

        public CallResult(Action<T, bool> func = null)
        {
            this.func = func;
        }

        // A new call replaces the one this result was waiting for.
        public void Set(SteamAPICall_t hAPICall, Action<T, bool> func = null)
        {
            if (func != null) this.func = func;
            // The IO-failure flag passed on is always false here, where Steamworks passes true
            // when the call failed.
            SteamClient.Await(this, hAPICall.m_SteamAPICall, value => this.func?.Invoke((T)value, false));
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => new CSteamID(SteamClient.UserId);

        // The ticket names the user and the identity it was asked for ("<steam id>:<identity>" in UTF-8).
        public static HAuthTicket GetAuthTicketForWebApi(string pchIdentity)
        {
            byte[] ticket = Encoding.UTF8.GetBytes(SteamClient.UserId + ":" + pchIdentity);
            SteamClient.Post(new GetTicketForWebApiResponse_t { m_cubTicket = ticket.Length, m_rgubTicket = ticket });
            // Every ticket gets handle 1, while Steam hands out a new handle for each request.
            return new HAuthTicket { m_HAuthTicket = 1 };
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamClient.PersonaName;

        public static string GetFriendPersonaName(CSteamID steamIDFriend) => steamIDFriend.m_SteamID == SteamClient.UserId ? SteamClient.PersonaName : "[unknown]";

        // Everything about every user is already known locally, so nothing is requested.
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly) => false;

        // 0: no avatar set.
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) => 0;

        public static int GetMediumFriendAvatar(CSteamID steamIDFriend) => 0;
    }

    public static class SteamUtils
    {
        /// <summary>
        /// This reads the local clock, not Steam's server time.
        /// </summary>
        public static uint GetServerRealTime() => (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // There are no avatar images, so no image handle is valid.
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) => false;
    }

    public static class SteamUserStats
    {
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            // Any name counts as a defined achievement and the call always succeeds, while Steam
            // returns false for names the app does not define.
            pbAchieved = SteamClient.User.Achievements.TryGetValue(pchName, out bool achieved) && achieved;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamClient.User.Achievements[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            SteamClient.User.Achievements.Remove(pchName);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            // Any stat name is accepted and kept as a double, while Steam rejects names the app
            // does not define.
            SteamClient.User.Stats[pchName] = nData;
            return true;
        }

        public static bool StoreStats()
        {
            // This writes user.json at once and posts no stored-stats callback, unlike Steam,
            // which stores asynchronously and reports back with UserStatsStored_t.
            SteamClient.SaveUser();
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            SteamClient.User.Stats.Clear();
            if (bAchievementsToo) SteamClient.User.Achievements.Clear();
            SteamClient.SaveUser();
            return true;
        }

        /// <summary>
        /// Any name is found, and a name not seen before becomes a new board, while Steam reports
        /// boards the app lacks as not found. Handles count up: the first name gets 1, the next
        /// gets 2, and a repeated name keeps its handle.
        /// </summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) =>
            SteamClient.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = SteamClient.Leaderboard(pchLeaderboardName), m_bLeaderboardFound = 1 });

        // Nothing uploads scores, so every download is empty.
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd) =>
            SteamClient.Call(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_cEntryCount = 0 });

        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers) =>
            SteamClient.Call(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_cEntryCount = 0 });

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default;
            return false;
        }
    }

    public static class SteamRemoteStorage
    {
        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            string path = SteamClient.RemotePath(pchFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, pvData.Take(cubData).ToArray());
            return true;
        }

        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!FileExists(pchFile)) return 0;
            byte[] data = File.ReadAllBytes(SteamClient.RemotePath(pchFile));
            int count = Math.Min(Math.Min(cubDataToRead, data.Length), pvData.Length);
            Array.Copy(data, pvData, count);
            return count;
        }

        public static bool FileExists(string pchFile) => File.Exists(SteamClient.RemotePath(pchFile));

        public static int GetFileSize(string pchFile) => FileExists(pchFile) ? (int)new FileInfo(SteamClient.RemotePath(pchFile)).Length : 0;

        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile)) return false;
            File.Delete(SteamClient.RemotePath(pchFile));
            return true;
        }

        public static int GetFileCount()
        {
            string root = SteamClient.RemotePath("");
            return Directory.Exists(root) ? Directory.GetFiles(root, "*", SearchOption.AllDirectories).Length : 0;
        }

        /// <summary>
        /// This is always true here, while Steam reflects the user's own cloud setting.
        /// </summary>
        public static bool IsCloudEnabledForAccount() => true;

        public static bool IsCloudEnabledForApp() => SteamClient.User.CloudEnabledForApp;

        /// <summary>
        /// The choice is saved to user.json, so it lasts across runs.
        /// </summary>
        public static void SetCloudEnabledForApp(bool bEnabled)
        {
            SteamClient.User.CloudEnabledForApp = bEnabled;
            SteamClient.SaveUser();
        }
    }

    // The local client: its one user, the state kept on disk and the queue of callbacks SteamManager delivers.
    internal static class SteamClient
    {
        internal const ulong UserId = 76561198000000001;
        internal const string PersonaName = "Player";

        private static readonly List<(Type type, Action<object> func)> subscribers = new List<(Type, Action<object>)>();
        private static readonly List<(int frame, object value)> posted = new List<(int, object)>();
        private static readonly List<(ulong call, int frame, object value)> calls = new List<(ulong, int, object)>();
        private static readonly Dictionary<object, (ulong call, Action<object> func)> waiting = new Dictionary<object, (ulong, Action<object>)>();
        private static readonly Dictionary<string, ulong> leaderboards = new Dictionary<string, ulong>();
        private static ulong nextCall;
        private static LocalUser user;
        private static string userFile;

        internal sealed class LocalUser
        {
            public Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
            public Dictionary<string, double> Stats = new Dictionary<string, double>();
            public bool CloudEnabledForApp = true;
        }

        private static string Root => Path.Combine(Application.persistentDataPath, "steam");

        internal static string RemotePath(string file) => Path.Combine(Root, "remote", file);

        // Read from steam/user.json, again whenever persistentDataPath moves.
        internal static LocalUser User
        {
            get
            {
                string file = Path.Combine(Root, "user.json");
                if (user != null && file == userFile) return user;
                userFile = file;
                user = File.Exists(file) ? JsonConvert.DeserializeObject<LocalUser>(File.ReadAllText(file)) ?? new LocalUser() : new LocalUser();
                return user;
            }
        }

        internal static void SaveUser()
        {
            LocalUser u = User;
            Directory.CreateDirectory(Root);
            File.WriteAllText(userFile, JsonConvert.SerializeObject(u, Formatting.Indented));
        }

        internal static SteamLeaderboard_t Leaderboard(string name)
        {
            if (!leaderboards.TryGetValue(name, out ulong handle)) leaderboards[name] = handle = (ulong)leaderboards.Count + 1;
            return new SteamLeaderboard_t { m_SteamLeaderboard = handle };
        }

        internal static void Subscribe(Type type, Action<object> func) => subscribers.Add((type, func));

        internal static void Post(object value)
        {
            SteamManager.EnsureInstance();
            posted.Add((Time.frameCount, value));
        }

        internal static SteamAPICall_t Call(object result)
        {
            SteamManager.EnsureInstance();
            calls.Add((++nextCall, Time.frameCount, result));
            return new SteamAPICall_t { m_SteamAPICall = nextCall };
        }

        internal static void Await(object callResult, ulong call, Action<object> func) => waiting[callResult] = (call, func);

        // What was posted or called in an earlier frame is delivered now.
        internal static void RunCallbacks()
        {
            foreach ((int frame, object value) in posted.Where(p => p.frame < Time.frameCount).ToArray())
            {
                posted.Remove((frame, value));
                foreach ((Type type, Action<object> func) in subscribers.ToArray())
                {
                    if (type == value.GetType()) Engine.Guard(() => func(value));
                }
            }
            foreach ((ulong call, int frame, object value) in calls.Where(c => c.frame < Time.frameCount).ToArray())
            {
                calls.Remove((call, frame, value));
                foreach (KeyValuePair<object, (ulong call, Action<object> func)> entry in waiting.Where(w => w.Value.call == call).ToArray())
                {
                    waiting.Remove(entry.Key);
                    Engine.Guard(() => entry.Value.func(value));
                }
            }
        }
    }
}
