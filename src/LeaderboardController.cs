/*
 * Fills a leaderboard panel from a Steam leaderboard. Start looks up the board every 60 seconds
 * for as long as the coroutine runs. The find callback then downloads the global top 10 and, for
 * the Current board only, the local user's own entry. Top entries are decoded, sorted by points
 * and shown in the cell list. The user's entry goes to the solo cell only when it would not
 * already appear in that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;

public class LeaderboardController : MonoBehaviour
{
    [SerializeField]
    private LeaderboardType leaderboardType;
    [SerializeField]
    private List<LeaderboardCell> cells = new List<LeaderboardCell>();
    [SerializeField]
    private LeaderboardCell playerSoloCell;

    /// <summary>
    /// Each kind of request has its own CallResult so the top-list download and the user download
    /// can be pending at the same time.
    /// </summary>
    private readonly CallResult<LeaderboardFindResult_t> m_findResult = new CallResult<LeaderboardFindResult_t>();
    private readonly CallResult<LeaderboardScoresDownloaded_t> m_downloadResult = new CallResult<LeaderboardScoresDownloaded_t>();
    private readonly CallResult<LeaderboardScoresDownloaded_t> m_userDownloadResult = new CallResult<LeaderboardScoresDownloaded_t>();

    private IEnumerator Start()
    {
        while(true)
        {
            var findResult = SteamUserStats.FindLeaderboard(GetLeaderboardName(leaderboardType));
            m_findResult.Set(findResult, LeaderboardFindCallbackHandler);
            yield return new WaitForSeconds(60);
        }
    }

    /// <summary>
    /// Runs one lookup immediately from the inspector context menu, outside the 60-second cycle.
    /// </summary>
    [ContextMenu("ForceReload")]
    private void ForceReload()
    {
        var findResult = SteamUserStats.FindLeaderboard(GetLeaderboardName(leaderboardType));
        m_findResult.Set(findResult, LeaderboardFindCallbackHandler);
    }

    private void LeaderboardFindCallbackHandler(LeaderboardFindResult_t pCallback, bool failure)
    {
        // m_bLeaderboardFound is 0 when no board has that name.
        if (failure || pCallback.m_bLeaderboardFound == 0)
        {
            print("Leaderboard not found");
            return;
        }

        var boardID = pCallback.m_hSteamLeaderboard;
        // Requests global ranks 1 to 10, so at most 10 entries arrive however many cells there
        // are.
        var downloadResult = SteamUserStats.DownloadLeaderboardEntries(boardID, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 10);
        m_downloadResult.Set(downloadResult, LeaderboardDownloadCallbackHandler);

        if (leaderboardType == LeaderboardType.Current)
        {
            var users = new CSteamID[]{SteamUser.GetSteamID()};
            var userDownloadResult = SteamUserStats.DownloadLeaderboardEntriesForUsers(boardID, users, 1);
            m_userDownloadResult.Set(userDownloadResult, LeaderboardUserDownloadCallbackHandler);
        }
    }

    private void LeaderboardDownloadCallbackHandler(LeaderboardScoresDownloaded_t pCallback, bool failure)
    {
        if (failure)
        {
            print("Failed to download leaderboard");
            return;
        }
        // Up to 40 detail ints are read per entry, matching the buffer size passed to Steam.
        int detailCap = 40;
        List<LeaderboardCellInfo> infoData = new List<LeaderboardCellInfo>();
        for (int i = 0; i < pCallback.m_cEntryCount; i++)
        {
            int[] detailsArray = new int[detailCap];
            var success = SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t data, detailsArray, detailCap);
            infoData.Add(LeaderboardCell.PrepareInfo(data, detailsArray));
        }
        // Sorting uses the points from PrepareInfo, where a score in the details replaces the
        // board score, so the order and the ranks set below can differ from Steam's global ranks.
        // Example: with board scores of 500 and 400, a detail score of 600 on the second entry
        // swaps their places.
        infoData = infoData.OrderByDescending(x => x.Points).ToList();
        for(int i = 0; i < cells.Count; i++)
        {
            if(i < infoData.Count)
            {
                infoData[i].Rank = i + 1;
                cells[i].gameObject.SetActive(true);
                // Cells beyond the downloaded entries are hidden.
                if(cells[i] != null && cells[i].gameObject.activeSelf)
                {
                    cells[i].SetUp(infoData[i]);
                }
            }
            else
            {
                cells[i].gameObject.SetActive(false);
            }
        }
    }

    private void LeaderboardUserDownloadCallbackHandler(LeaderboardScoresDownloaded_t pCallback, bool failure)
    {
        if (failure)
        {
            print("Failed to download user");
            return;
        }
        // With no board entry, the solo cell is hidden unless the server reports points; in that
        // case it shows the user with 0 points and no rank.
        if(pCallback.m_cEntryCount <= 0)
        {
            if(DuelServerComs.RankingPointsServer <= 0)
            {
                playerSoloCell.gameObject.SetActive(false);
                return;
            }
            playerSoloCell.gameObject.SetActive(true);
            playerSoloCell.SetUp(SteamUser.GetSteamID().ToString(), 0, -1);
            return;
        }

        int detailCap = 40;
        int[] detailsArray = new int[detailCap];
        var success = SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, 0, out var data, detailsArray, detailCap);

        // Compares Steam's global rank with the number of cells; a user ranked within that count
        // is treated as already shown in the list.
        if(data.m_nGlobalRank <= cells.Count)
        {
            playerSoloCell.gameObject.SetActive(false);
            return;
        }
        
        playerSoloCell.gameObject.SetActive(true);
        playerSoloCell.SetUp(data, detailsArray);
    }

    private string GetLeaderboardName(LeaderboardType type)
    {
        // Any other type throws, since it has no board name.
        return type switch
        {
            LeaderboardType.Current => "currentLeaderboard",
            LeaderboardType.Weekly => "weeklyLeaderboard",
            _ => throw new ArgumentOutOfRangeException(nameof(type)),
        };
    }
}
