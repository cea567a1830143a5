/*
 * Fills a duel rank screen from DuelRankManager, AccountManager, SkinManager and
 * DuelLeaderboardManager each time it is enabled. When endScreenAnimation is set and the points
 * changed, it first shows the previous rank and points. It then waits one second in a coroutine,
 * after which Update eases the bar toward the target and, once close, snaps to the current values
 * and refreshes the rank name and banners. Every widget is null-checked, so screens may leave any
 * of them unassigned.
 */
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DuelRankUIController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI playerName;
    [SerializeField] private Image playerIcon;
    [SerializeField] private Image playerBorder;
    [SerializeField] private TextMeshProUGUI rankName;
    [SerializeField] private TextMeshProUGUI pointsExplained;
    [SerializeField] private Image expBarImage;
    [SerializeField] private TextMeshProUGUI expNumber;
    [SerializeField] private TextMeshProUGUI bronzeTrophy;
    [SerializeField] private TextMeshProUGUI silverTrophy;
    [SerializeField] private TextMeshProUGUI goldTrophy;
    [SerializeField] private List<Image> rankBanners = new();
    [SerializeField] private List<Sprite> rankBannersRef = new();
    [SerializeField] private List<Image> top3Icon = new();
    [SerializeField] private List<TMP_Text> top3Name = new();
    [SerializeField] private bool endScreenAnimation;
    [SerializeField] private GameObject boardDefaultRank;
    [SerializeField] private GameObject boardLeaderboard;
    /// <summary>
    /// When set, the leaderboard board is hidden and its refresh is skipped.
    /// </summary>
    [SerializeField] private bool forceRankDefault = false;

    private float prevPoints;
    private float targetPoints;
    private bool animateRank = false;

    private void OnEnable() => UpdateUI();

    private void Update()
    {
        if (!animateRank)
            return;

        // Each frame closes 10% of the remaining gap, so the speed depends on frame rate; going
        // from 40 to 60 gives 42, then 43.8, and so on.
        prevPoints = Mathf.Lerp(prevPoints, targetPoints, 0.1f);
        if (Mathf.Abs(prevPoints - targetPoints) > 0.1f)
        {
            if (expBarImage)
                expBarImage.fillAmount = prevPoints / DuelRankManager.PromotionPoints;

            if (expNumber)
                expNumber.text = $"{(int)prevPoints}";
        }
        else
        {
            // The final snap uses CurrentPoints rather than targetPoints, so a forced target of
            // 100 still ends on the real current value.
            animateRank = false;

            if (expBarImage)
                expBarImage.fillAmount = (float)DuelRankManager.CurrentPoints / (float)DuelRankManager.PromotionPoints;

            if (expNumber)
                expNumber.text = $"{DuelRankManager.CurrentPoints}";
            if (rankName)
                rankName.text = LeanLocalization.GetTranslationText($"rankName_{DuelRankManager.CurrentRank}") + " " + ToRomanNumber(DuelRankManager.CurrentBracket);

            SetUpBanners();
        }
    }

    private void UpdateUI()
    {
        bool duelRank = !forceRankDefault;

        // The default rank board is shown on every enable, whatever forceRankDefault says.
        if (boardDefaultRank != null)
            boardDefaultRank.SetActive(true);

        if (boardLeaderboard != null)
            boardLeaderboard.SetActive(duelRank);

        if (playerName)
            playerName.text = AccountManager.PlayerName;

        if (playerIcon)
            playerIcon.sprite = SkinManager.GetEquippedIcon().Image;

        if (playerBorder)
            playerBorder.sprite = SkinManager.GetEquippedBorder().Image;

        if (expBarImage)
            expBarImage.fillAmount = (float)DuelRankManager.CurrentPoints / (float)DuelRankManager.PromotionPoints;

        if (expNumber)
            expNumber.text = $"{DuelRankManager.CurrentPoints}";

        if (rankName)
            rankName.text = LeanLocalization.GetTranslationText($"rankName_{DuelRankManager.CurrentRank}") + " " + ToRomanNumber(DuelRankManager.CurrentBracket);

        if (pointsExplained)
            pointsExplained.text = LeanLocalization.GetTranslationText("rankScreenPoints");

        // The animation runs only when the points actually changed since the previous state.
        if (endScreenAnimation && DuelRankManager.PreviousPoints != DuelRankManager.CurrentPoints)
            SetUpEndScreenAnimation();

        SetUpBanners();
        SetUpTrophies();
        SetUpLastWeekTop3();

        if (duelRank && boardLeaderboard != null)
        {
            var leaderboard = boardLeaderboard.GetComponent<LeaderboardControllerMixed>();
            if (leaderboard)
                leaderboard.UpdateLeaderboard();
        }
    }

    private void SetUpEndScreenAnimation()
    {
        prevPoints = DuelRankManager.PreviousPoints;
        targetPoints = DuelRankManager.CurrentPoints;
        DuelRanks rank = DuelRankManager.PreviousRank;
        int bracket = DuelRankManager.PreviousBracket;

        // A PreviousPoints of -1 means there is no earlier state, so the animation starts at the
        // target and shows the current rank and bracket.
        if (DuelRankManager.PreviousPoints == -1)
        {
            prevPoints = targetPoints;
            rank = DuelRankManager.CurrentRank;
            bracket = DuelRankManager.CurrentBracket;
        }

        // After a rank change that lands on 0 points, the bar climbs to 100 first and then snaps
        // down to the current value.
        if (DuelRankManager.CurrentPoints == 0 && DuelRankManager.PreviousRank != DuelRankManager.CurrentRank)
            targetPoints = 100;

        if (expBarImage)
            expBarImage.fillAmount = prevPoints / DuelRankManager.PromotionPoints;

        if (expNumber)
            expNumber.text = $"{prevPoints}";
        if (rankName)
            rankName.text = LeanLocalization.GetTranslationText($"rankName_{rank}") + " " + ToRomanNumber(bracket);

        StartCoroutine(DelayToAnimate());
    }

    private void SetUpLastWeekTop3()
    {
        var last = DuelLeaderboardManager.playerLastWeekTop3;
        if (last == null) return;

        // Both loops stop at the shorter list, so fewer than three entries leave the extra slots
        // unchanged.
        for (int i = 0; i < top3Icon.Count && i < last.Count; i++)
        {
            if (top3Icon[i])
                top3Icon[i].sprite = SkinManager.GetIcon(last[i].PlayerInfo.PlayerIcon).Image;
        }

        for (int i = 0; i < top3Name.Count && i < last.Count; i++)
        {
            if (top3Name[i])
                top3Name[i].text = last[i].PlayerInfo.PlayerName;
        }
    }

    private System.Collections.IEnumerator DelayToAnimate()
    {
        yield return new WaitForSeconds(1f);
        animateRank = true;
    }

    private void SetUpBanners()
    {
        // Banner i shows rankBannersRef[index + i - 2], so the third banner is the player's own;
        // with index 0, the first two banners fall below zero and are hidden.
        int index = DuelRankManager.GetRankBracketNumber();
        for (int i = 0; i < rankBanners.Count; i++)
        {
            int selected = index + i - 2;
            if (selected < 0 || selected > rankBannersRef.Count - 1)
            {
                if (rankBanners[i])
                    rankBanners[i].enabled = false;
            }
            else
            {
                if (rankBanners[i])
                    rankBanners[i].enabled = true;

                if (rankBanners[i])
                    rankBanners[i].sprite = rankBannersRef.SafeIndex(selected);
            }
        }
    }

    private void SetUpTrophies()
    {
        if (bronzeTrophy)
            bronzeTrophy.text = DuelRankManager.Trophies.TryGetValue(DuelRanks.Bronze, out int b) ? b.ToString() : "0";

        if (silverTrophy)
            silverTrophy.text = DuelRankManager.Trophies.TryGetValue(DuelRanks.Silver, out int s) ? s.ToString() : "0";

        if (goldTrophy)
            goldTrophy.text = DuelRankManager.Trophies.TryGetValue(DuelRanks.Gold, out int g) ? g.ToString() : "0";
    }

    /// <summary>
    /// Brackets outside 1 to 5 fall back to "I".
    /// </summary>
    private string ToRomanNumber(int rank) => rank switch
    {
        1 => "I",
        2 => "II",
        3 => "III",
        4 => "IV",
        5 => "V",
        _ => "I"
    };
}
