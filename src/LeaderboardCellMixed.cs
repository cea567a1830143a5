/*
 * Fills one leaderboard row from a player card and its position. The rank icon is only hidden here
 * and never turned back on, so a row relies on being freshly created.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LeaderboardCellMixed : MonoBehaviour
{
    [SerializeField] private Image playerIcon;
    [SerializeField] private TMP_Text playerName, playerPoints, playerRank, playerWins;
    [SerializeField] private Image rankIcon, playerBackground;
    [SerializeField] private Sprite kingFaceSprite, backgroundPlayer, backgroundEnemy;

    [SerializeField] private Color playerColor = Color.green;

    /// <summary>
    /// These fields are not set by SetCellData; TotalWins sums them, not the card's wins.
    /// </summary>
    public int ActiveWins, PassiveWins;
    public int TotalWins => ActiveWins + PassiveWins;

    public void SetCellData(LeaderboardPlayerCard _card, int _position)
    {
        playerIcon.sprite = SkinManager.GetIcon(_card.PlayerInfo.PlayerIcon).Image;
        playerName.text = _card.PlayerInfo.PlayerName;
        playerPoints.text = _card.Points.ToString();

        // The rank icon is only shown for the first position
        if (_position != 1) { rankIcon.gameObject.SetActive(false); }
        playerRank.text = _position.ToString();

        // For example, a card with 3 active and 2 passive wins shows "5".
        playerWins.text = (_card.ActiveWins + _card.PassiveWins).ToString();
    }
}
