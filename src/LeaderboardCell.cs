/*
 * Displays one leaderboard row: avatar, name, points, rank and background, highlighted when the
 * row belongs to the local Steam user. Each SetUp overload fills in the text at once, shows a
 * placeholder icon and "Loading...", and then starts LoadPlayerData, which waits on DuelServerComs
 * for the player's name and avatar. Nick and icon overrides taken from the entry's detail data
 * replace what the server returns. While enabled, the cell listens for point updates and, for the
 * local user, appends the gain that is not yet on the board.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using TMPro;

public class LeaderboardCell : MonoBehaviour
{
    [SerializeField]
    private RawImage playerIcon;
    [SerializeField]
    private TMP_Text playerName;
    [SerializeField]
    private TMP_Text playerPoints;
    [SerializeField]
    private TMP_Text playerRank;
    [SerializeField]
    private Image playerBackground;
    [SerializeField]
    private Texture kingFaceTexture;
    [SerializeField]
    private Sprite backgroundPlayer;
    [SerializeField]
    private Sprite backgroundEnemy;
    [SerializeField]
    private Color playerColor = Color.green;

    private string overrideNick = "";
    public int ActiveWins = 0;
    public int PassiveWins = 0;
    /// <summary>
    /// Sum of both win counts; the victories tooltip reads the two parts separately.
    /// </summary>
    public int TotalWins => ActiveWins + PassiveWins;

    private string steamID;
    private Coroutine nameIconCoroutine;
    private long savedPoints;
    private Texture overrideIcon;


    private void OnEnable() 
    {
        DuelServerComs.OnPointsUpdate += UpdatePoints;
    }

    private void OnDisable() 
    {
        DuelServerComs.OnPointsUpdate -= UpdatePoints;
    }

    /// <summary>
    /// Builds row data without touching the UI, so the controller can sort entries before assigning
    /// them to cells. A positive score from the details replaces the board score.
    /// </summary>
    public static LeaderboardCellInfo PrepareInfo(LeaderboardEntry_t data, int[] detailsArray)
    {
        LeaderboardCellDetailInfo detailInfo = new LeaderboardCellDetailInfo(data.m_cDetails, detailsArray);
        LeaderboardCellInfo info = new LeaderboardCellInfo()
        {
            SteamID = data.m_steamIDUser.ToString(),
            Points = detailInfo.OverrideScore > 0 ? detailInfo.OverrideScore : data.m_nScore,
            Rank = data.m_nGlobalRank,
            OverrideNick = detailInfo.OverrideNick,
            OverrideIcon = detailInfo.OverrideIcon,
            ActiveWins = detailInfo.ActiveWins,
            PassiveWins = detailInfo.PassiveWins,
        };
        return info;
    }

    /// <summary>
    /// Fills the cell from prepared info and, like the string overload, starts LoadPlayerData.
    /// </summary>
    public void SetUp(LeaderboardCellInfo cellInfo)
    {
        // The info is assigned directly, with Rank already set by the caller; the overrides are
        // stored before LoadPlayerData starts so that it can use them.
        steamID = cellInfo.SteamID;
        bool isPlayer = SteamUser.GetSteamID().ToString() == steamID;
        Color col = isPlayer ? playerColor : Color.white;

        // Shows the fallback texture until the avatar loads; SetIcon still prefers the override
        // icon.
        SetIcon(kingFaceTexture);
        playerName.text = "Loading...";
        playerName.color = col;
        savedPoints = cellInfo.Points;
        overrideIcon = cellInfo.OverrideIcon;

        overrideNick = cellInfo.OverrideNick;
        ActiveWins = cellInfo.ActiveWins;
        PassiveWins = cellInfo.PassiveWins;

        if (playerBackground)
        {
            playerBackground.sprite = isPlayer ? backgroundPlayer : backgroundEnemy;
        }
        if (playerPoints)
        {
            string points = cellInfo.Points.ToString();
            // For the local user, when the server total is above the board score, the difference
            // is shown after it in the highlight colour: a board score of 100 and a server total
            // of 130 give "100 +30".
            if (steamID == SteamUser.GetSteamID().ToString() && DuelServerComs.RankingPointsServer > cellInfo.Points)
            {
                points = $"{cellInfo.Points} {new ColoredText($"+{DuelServerComs.RankingPointsServer - cellInfo.Points}", playerColor)}";
            }
            playerPoints.text = points;
            playerPoints.color = Color.white;
        }
        if(playerRank)
        {
            playerRank.color = col;
            // A rank of 0 or below shows "-", as for the solo cell set up with rank -1.
            playerRank.text = cellInfo.Rank > 0 ? $"{cellInfo.Rank}" : "-";
        }
        // Stopping the previous load keeps an earlier, slower request from writing a stale name
        // into a reused cell.
        if (nameIconCoroutine != null)
        {
            StopCoroutine(nameIconCoroutine);
        }

        nameIconCoroutine = StartCoroutine(LoadPlayerData());
    }

    /// <summary>
    /// Decodes the details, stores the overrides and win counts, then hands the rest to the string
    /// overload.
    /// </summary>
    public void SetUp(LeaderboardEntry_t data, int[] detailsArray)
    {
        LeaderboardCellDetailInfo detailInfo = new LeaderboardCellDetailInfo(data.m_cDetails, detailsArray);

        overrideNick = detailInfo.OverrideNick;
        overrideIcon = detailInfo.OverrideIcon;

        ActiveWins = detailInfo.ActiveWins;
        PassiveWins = detailInfo.PassiveWins;

        long points = detailInfo.OverrideScore > 0 ? detailInfo.OverrideScore : data.m_nScore;

        SetUp(data.m_steamIDUser.ToString(), points, data.m_nGlobalRank);
    }

    public void SetUp(string steamID, long points, int rank)
    {
        this.steamID = steamID;
        bool isPlayer = SteamUser.GetSteamID().ToString() == steamID;
        Color col = isPlayer ? playerColor : Color.white;

        SetIcon(kingFaceTexture);
        playerName.text = "Loading...";
        playerName.color = col;
        savedPoints = points;

        if (playerBackground)
        {
            playerBackground.sprite = isPlayer ? backgroundPlayer : backgroundEnemy;
        }
        if (playerPoints)
        {
            string pointsStr = points.ToString();
            if (steamID == SteamUser.GetSteamID().ToString() && DuelServerComs.RankingPointsServer > points)
            {
                pointsStr = $"{points} {new ColoredText($"+{DuelServerComs.RankingPointsServer - points}", playerColor)}";
            }
            playerPoints.text = pointsStr;
            playerPoints.color = Color.white;
        }
        if(playerRank)
        {
            playerRank.color = col;
            playerRank.text = rank > 0 ? $"{rank}" : "-";
        }
        if (nameIconCoroutine != null)
        {
            StopCoroutine(nameIconCoroutine);
        }

        nameIconCoroutine = StartCoroutine(LoadPlayerData());
    }

    /// <summary>
    /// Waits for the fetch, then stops if no data is available for this id. The name is set once.
    /// The icon is polled every 0.2 seconds while the download flag is false and is replaced
    /// whenever a texture is returned.
    /// </summary>
    IEnumerator LoadPlayerData()
    {
        yield return DuelServerComs.Instance.FetchPlayerData(steamID);
        if (!DuelServerComs.Instance.TryGetPlayerData(steamID, out string nick, out Texture2D icon, out bool download))
        {
            yield break;
        }
        playerName.text = overrideNick == "" ? nick : overrideNick;
        if (icon != null)
        {
            SetIcon(icon);
        }
        while(!download)
        {
            yield return new WaitForSeconds(0.2f);
            if (!DuelServerComs.Instance.TryGetPlayerData(steamID, out nick, out icon, out download))
            {
                yield break;
            }
            if (icon)
            {
                SetIcon(icon);
            }
        }
    }

    private void SetIcon(Texture playerIconData)
    {
        // An override icon always wins over the passed texture.
        playerIcon.texture = overrideIcon == null ? playerIconData : overrideIcon;
    }

    /// <summary>
    /// Restarts the name and icon load for active cells. It then updates the gain text only for the
    /// local user and only when newPoints is above the stored score. The gain shown is
    /// RankingPointsServer minus the stored board score, not newPoints.
    /// </summary>
    private void UpdatePoints(int newPoints)
    {
        if(gameObject.activeSelf)
        {
            nameIconCoroutine = StartCoroutine(LoadPlayerData());
        }

        if (steamID != SteamUser.GetSteamID().ToString())
        {
            return;
        }
        if (newPoints <= savedPoints)
        {
            return;
        }

        if (playerPoints)
        {
            playerPoints.text = $"{savedPoints} {new ColoredText($"+{DuelServerComs.RankingPointsServer - savedPoints}", playerColor)}";
        }
    }
}
