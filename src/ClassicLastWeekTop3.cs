/*
 * Update and Refresh share two fields: nextRefresh limits the content check to once a second of
 * unscaled time, and shownSignature holds the hash of the list as last drawn. Refresh stores the
 * new hash first, then shows or hides each row from the matching list entry. OnEnable resets both
 * fields so a re-enabled display redraws at once.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// The top three of last week's duel leaderboard.
///
/// Reads `DuelLeaderboardManager.playerLastWeekTop3` into a display of its own.
/// The list is checked once a second and the rows rebuild when its contents
/// change; the box hides while the list is empty.
public class ClassicLastWeekTop3 : MonoBehaviour
{
    [Tooltip("What shows or hides with the data (the box itself)")]
    [SerializeField]
    private GameObject box;

    [SerializeField]
    private List<Row> rows = new List<Row>();

    [System.Serializable]
    public struct Row
    {
        public GameObject root;
        public Image icon;
        public TMP_Text name;
    }

    const float RefreshInterval = 1f;

    float nextRefresh;

    int shownSignature = -1;

    void OnEnable()
    {
        // Both are cleared so the first Update after enabling checks straight away rather than
        // waiting out an old interval.
        shownSignature = -1;
        nextRefresh = 0f;
        Refresh();
    }

    void Update()
    {
        if (Time.unscaledTime < nextRefresh)
        {
            return;
        }
        nextRefresh = Time.unscaledTime + RefreshInterval;

        if (Signature() != shownSignature)
        {
            Refresh();
        }
    }

    /// Contents rather than the reference.
    static int Signature()
    {
        List<LeaderboardPlayerCard> list = DuelLeaderboardManager.playerLastWeekTop3;
        if (list == null)
        {
            return 0;
        }

        // Count seeds the hash, so an empty list gives 17 while a null list gives 0; both draw an
        // empty box. unchecked lets the multiply wrap instead of throwing on overflow.
        int hash = 17 + list.Count;
        foreach (LeaderboardPlayerCard card in list)
        {
            unchecked
            {
                // ID is cast to object so the null-conditional works whatever type ID has.
                hash = hash * 31 + (((object)card?.ID)?.GetHashCode() ?? 0);
                hash = hash * 31 + (card?.PlayerInfo?.PlayerName?.GetHashCode() ?? 0);
            }
        }
        return hash;
    }

    void Refresh()
    {
        shownSignature = Signature();
        List<LeaderboardPlayerCard> list = DuelLeaderboardManager.playerLastWeekTop3;
        int count = list != null ? list.Count : 0;

        if (box)
        {
            box.SetActive(count > 0);
        }

        for (int i = 0; i < rows.Count; i++)
        {
            Row row = rows[i];
            // Rows past the list's end get null and hide; entries past the last row are not shown.
            LeaderboardPlayerCard card = i < count ? list[i] : null;

            if (row.root)
            {
                row.root.SetActive(card != null);
            }
            if (card == null)
            {
                continue;
            }

            if (row.icon)
            {
                row.icon.sprite = SkinManager.Instance && card.PlayerInfo != null
                    ? SkinManager.GetIcon(card.PlayerInfo.PlayerIcon)?.Image
                    : null;
                // The icon hides when no sprite was found, such as when there is no SkinManager
                // instance or no player info.
                row.icon.enabled = row.icon.sprite;
            }
            if (row.name)
            {
                row.name.text = card.PlayerInfo?.PlayerName ?? "";
            }
        }
    }
}
