// Stand-in for Steamworks.NET's handle types and callback structs (Steamworks), with the fields the game reads.
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString() => m_SteamID.ToString();
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
    }

    /// <summary>
    /// This has no handle field, unlike the Steamworks.NET struct.
    /// </summary>
    public struct SteamLeaderboardEntries_t
    {
    }

    /// <summary>
    /// Only the global request exists here, while Steamworks also has around-user, friends and
    /// users requests.
    /// </summary>
    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
        public int m_cDetails;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct GetTicketForWebApiResponse_t
    {
        public int m_cubTicket;
        public byte[] m_rgubTicket;
    }

    public struct PersonaStateChange_t
    {
        public ulong m_ulSteamID;
    }

    public struct GameOverlayActivated_t
    {
    }
}
