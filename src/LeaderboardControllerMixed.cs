/*
 * Rebuilds the whole leaderboard each time the manager raises its update event while this object
 * is enabled. Old rows are destroyed, and one row per card is cloned from cellBase with positions
 * numbered from 1 in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardControllerMixed : MonoBehaviour
{
    [SerializeField] private GameObject cellBase, panel;

    [SerializeField] private List<LeaderboardCellMixed> cells = new List<LeaderboardCellMixed>();

    private void OnEnable()
    {
        DuelLeaderboardManager.OnLeaderboardUpdate += UpdateLeaderboard;
    }

    private void OnDisable()
    {
        DuelLeaderboardManager.OnLeaderboardUpdate -= UpdateLeaderboard;
    }

    public void UpdateLeaderboard()
    {
        foreach (var item in cells)
        {
            Destroy(item.gameObject);
        }
        cells.Clear();

        List<LeaderboardPlayerCard> lpc = DuelLeaderboardManager.Instance.GetFullLeaderboard();

        int pos = 1;

        // The template is activated only while cloning so the clones start active, then hidden
        // again so the template itself never shows.
        cellBase.SetActive(true);
        foreach (var item in lpc)
        {
            var newPl = Instantiate(cellBase, panel.transform).GetComponent<LeaderboardCellMixed>();
            newPl.SetCellData(item, pos++);
            cells.Add(newPl);
        }
        cellBase.SetActive(false);
    }
}
